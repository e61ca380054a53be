namespace AC;

/// <summary>
/// Speech line filter field, Type zero through All six.
/// </summary>
public enum FilterSpeechLine
{
	Type,
	Text,
	Scene,
	Speaker,
	Description,
	ID,
	All
}
