namespace AC;

/// <summary>
/// Sets whether the scroll wheel pans or zooms the action list editor window.
/// </summary>
public enum ActionListEditorScrollWheel
{
	PansWindow,
	ZoomsWindow
}
