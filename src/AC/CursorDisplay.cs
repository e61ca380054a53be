namespace AC;

/// <summary>
/// When the cursor shows: always, only when paused, or never.
/// </summary>
public enum CursorDisplay
{
	Always,
	OnlyWhenPaused,
	Never
}
