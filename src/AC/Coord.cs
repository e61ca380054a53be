namespace AC;

/// <summary>
/// Coordinate selector ordered W, X, Y, Z, so W is zero.
/// </summary>
public enum Coord
{
	W,
	X,
	Y,
	Z
}
