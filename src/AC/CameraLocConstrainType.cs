namespace AC;

/// <summary>
/// Camera position constraint rules, six options from TargetX to TargetHeight.
/// </summary>
public enum CameraLocConstrainType
{
	TargetX,
	TargetZ,
	TargetAcrossScreen,
	TargetIntoScreen,
	SideScrolling,
	TargetHeight
}
