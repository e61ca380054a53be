/*
 * Chooses the source of a label's text, seven options from Normal to InventoryProperty.
 */
namespace AC;

public enum AC_LabelType
{
	Normal,
	Hotspot,
	DialogueLine,
	DialogueSpeaker,
	GlobalVariable,
	ActiveSaveProfile,
	InventoryProperty
}
