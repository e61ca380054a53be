namespace AC;

/// <summary>
/// When interactions are cancelled, from cursor leaving to script only.
/// </summary>
public enum CancelInteractions
{
	CursorLeavesMenuOrHotspot,
	CursorLeavesMenu,
	ClickOffMenu,
	ViaScriptOnly
}
