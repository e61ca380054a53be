namespace AC;

/// <summary>
/// Drag behaviour: lock to track, rotate only, or move along plane.
/// </summary>
public enum DragMode
{
	LockToTrack,
	RotateOnly,
	MoveAlongPlane
}
