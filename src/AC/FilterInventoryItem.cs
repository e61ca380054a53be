namespace AC;

/// <summary>
/// Inventory items are filtered by name or by category.
/// </summary>
public enum FilterInventoryItem
{
	Name,
	Category
}
