namespace AC;

/// <summary>
/// Cursor drawn in software or hardware; Software is the default zero.
/// </summary>
public enum CursorRendering
{
	Software,
	Hardware
}
