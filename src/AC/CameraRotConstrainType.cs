namespace AC;

/// <summary>
/// Camera rotation constraint rules, five options ending with LookAtTarget at four.
/// </summary>
public enum CameraRotConstrainType
{
	TargetX,
	TargetZ,
	TargetAcrossScreen,
	TargetIntoScreen,
	LookAtTarget
}
