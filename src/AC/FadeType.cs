namespace AC;

/// <summary>
/// Fade direction, fadeIn zero and fadeOut one, named in lowercase.
/// </summary>
public enum FadeType
{
	fadeIn,
	fadeOut
}
