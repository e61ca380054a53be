namespace AC;

/// <summary>
/// Values are not the counts: Four is 0, Eight is 1, Sixteen is 2.
/// </summary>
public enum CharacterEvasionPoints
{
	Four,
	Eight,
	Sixteen
}
