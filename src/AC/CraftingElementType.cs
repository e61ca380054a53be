namespace AC;

/// <summary>
/// A crafting element shows either ingredients or output.
/// </summary>
public enum CraftingElementType
{
	Ingredients,
	Output
}
