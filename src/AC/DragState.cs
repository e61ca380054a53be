namespace AC;

/// <summary>
/// What is being dragged; eight states with None zero as default.
/// </summary>
public enum DragState
{
	None,
	Player,
	Inventory,
	PreInventory,
	Menu,
	ScreenArrows,
	Moveable,
	_Camera
}
