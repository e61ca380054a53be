namespace AC;

/// <summary>
/// Animation methods: play custom, stop custom, or blend shape.
/// </summary>
public enum AnimMethod
{
	PlayCustom,
	StopCustom,
	BlendShape
}
