namespace AC;

/// <summary>
/// Chooses what a slider drives: Speech, Music, SFX, custom script, or float variable.
/// </summary>
public enum AC_SliderType
{
	Speech,
	Music,
	SFX,
	CustomScript,
	FloatVariable
}
