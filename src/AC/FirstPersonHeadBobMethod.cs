namespace AC;

/// <summary>
/// Head bob comes from built-in code, custom animation, or custom script.
/// </summary>
public enum FirstPersonHeadBobMethod
{
	BuiltIn,
	CustomAnimation,
	CustomScript
}
