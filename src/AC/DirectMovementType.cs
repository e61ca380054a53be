namespace AC;

/// <summary>
/// Direct movement is relative to camera or uses tank controls.
/// </summary>
public enum DirectMovementType
{
	RelativeToCamera,
	TankControls
}
