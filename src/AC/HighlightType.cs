namespace AC;

/// <summary>
/// Highlight commands: enable, disable, pulse once, or pulse continually.
/// </summary>
public enum HighlightType
{
	Enable,
	Disable,
	PulseOnce,
	PulseContinually
}
