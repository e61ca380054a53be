namespace AC;

/// <summary>
/// Kinds of game text, eleven in all, Speech zero through Character ten.
/// </summary>
public enum AC_TextType
{
	Speech,
	Hotspot,
	DialogueOption,
	InventoryItem,
	CursorIcon,
	MenuElement,
	HotspotPrefix,
	JournalEntry,
	InventoryItemProperty,
	Variable,
	Character
}
