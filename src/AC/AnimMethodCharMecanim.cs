namespace AC;

/// <summary>
/// Character Mecanim methods: change a parameter, set standard, or play custom.
/// </summary>
public enum AnimMethodCharMecanim
{
	ChangeParameterValue,
	SetStandard,
	PlayCustom
}
