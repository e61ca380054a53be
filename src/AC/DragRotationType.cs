namespace AC;

/// <summary>
/// Rotation while dragging: none, roll, or screw.
/// </summary>
public enum DragRotationType
{
	None,
	Roll,
	Screw
}
