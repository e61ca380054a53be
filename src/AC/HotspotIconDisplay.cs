namespace AC;

/// <summary>
/// When hotspot icons display, five rules from Never to ViaScriptOnly.
/// </summary>
public enum HotspotIconDisplay
{
	Never,
	Always,
	OnlyWhenHighlighting,
	OnlyWhenFlashing,
	ViaScriptOnly
}
