namespace AC;

/// <summary>
/// Double-click movement makes the player run, is required to walk, or is disabled.
/// </summary>
public enum DoubleClickMovement
{
	MakesPlayerRun,
	RequiredToWalk,
	Disabled
}
