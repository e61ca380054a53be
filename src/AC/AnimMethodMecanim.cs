namespace AC;

/// <summary>
/// Mecanim methods: change a parameter value, play custom, or blend shape.
/// </summary>
public enum AnimMethodMecanim
{
	ChangeParameterValue,
	PlayCustom,
	BlendShape
}
