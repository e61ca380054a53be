/// <summary>
/// Reading, Listening, Speaking are zero to two, then Total three.
/// </summary>
public enum GameType
{
	Reading,
	Listening,
	Speaking,
	Total
}
