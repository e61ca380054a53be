namespace AC;

/// <summary>
/// Actions in the editor are arranged horizontally or vertically.
/// </summary>
public enum DisplayActionsInEditor
{
	ArrangedHorizontally,
	ArrangedVertically
}
