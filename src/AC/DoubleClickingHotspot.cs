namespace AC;

/// <summary>
/// Double-clicking a hotspot makes the player run, triggers instantly, or does nothing.
/// </summary>
public enum DoubleClickingHotspot
{
	MakesPlayerRun,
	TriggersInteractionInstantly,
	DoesNothing
}
