namespace AC;

/// <summary>
/// Animated camera either plays when active or syncs with target movement.
/// </summary>
public enum AnimatedCameraType
{
	PlayWhenActive,
	SyncWithTargetMovement
}
