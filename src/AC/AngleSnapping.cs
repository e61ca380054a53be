namespace AC;

/// <summary>
/// Angle snapping step: none, ninety degrees, or forty-five degrees.
/// </summary>
public enum AngleSnapping
{
	None,
	NinetyDegrees,
	FortyFiveDegrees
}
