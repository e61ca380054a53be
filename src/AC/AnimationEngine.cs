namespace AC;

/// <summary>
/// Selects the animation engine from six, Legacy zero through Custom five.
/// </summary>
public enum AnimationEngine
{
	Legacy,
	Sprites2DToolkit,
	SpritesUnity,
	Mecanim,
	SpritesUnityComplex,
	Custom
}
