namespace AC;

/// <summary>
/// Head facing target: none, a hotspot, or manual.
/// </summary>
public enum HeadFacing
{
	None,
	Hotspot,
	Manual
}
