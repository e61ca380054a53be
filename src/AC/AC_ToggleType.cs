namespace AC;

/// <summary>
/// Chooses what a toggle switches: subtitles, a custom script, or a variable.
/// </summary>
public enum AC_ToggleType
{
	Subtitles,
	CustomScript,
	Variable
}
