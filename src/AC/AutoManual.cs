namespace AC;

/// <summary>
/// Choice between automatic and manual, with Automatic the default zero.
/// </summary>
public enum AutoManual
{
	Automatic,
	Manual
}
