/*
 * Selects what a menu button click does, from seven click behaviours.
 */
namespace AC;

public enum AC_ButtonClickType
{
	TurnOffMenu,
	Crossfade,
	OffsetElementSlot,
	RunActionList,
	CustomScript,
	OffsetJournal,
	SimulateInput
}
