namespace AC;

/// <summary>
/// Highlight states, None zero then Normal, Flash, Pulse, On.
/// </summary>
public enum HighlightState
{
	None,
	Normal,
	Flash,
	Pulse,
	On
}
