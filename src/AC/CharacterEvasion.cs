namespace AC;

/// <summary>
/// Which characters are evaded: none, only stationary ones, or all.
/// </summary>
public enum CharacterEvasion
{
	None,
	OnlyStationaryCharacters,
	AllCharacters
}
