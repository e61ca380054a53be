namespace AC;

/// <summary>
/// Game text sort order: none, by ID, or by description.
/// </summary>
public enum GameTextSorting
{
	None,
	ByID,
	ByDescription
}
