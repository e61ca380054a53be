namespace AC;

/// <summary>
/// Facing applies to either the character's body or head.
/// </summary>
public enum CharFaceType
{
	Body,
	Head
}
