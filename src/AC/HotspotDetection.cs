namespace AC;

/// <summary>
/// Hotspot detection by mouse over, player vicinity, or custom script.
/// </summary>
public enum HotspotDetection
{
	MouseOver,
	PlayerVicinity,
	CustomScript
}
