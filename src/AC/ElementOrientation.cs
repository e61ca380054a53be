namespace AC;

/// <summary>
/// Element layout is horizontal, vertical, or a grid.
/// </summary>
public enum ElementOrientation
{
	Horizontal,
	Vertical,
	Grid
}
