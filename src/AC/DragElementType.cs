namespace AC;

/// <summary>
/// Dragging moves either the entire menu or a single element.
/// </summary>
public enum DragElementType
{
	EntireMenu,
	SingleElement
}
