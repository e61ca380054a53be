namespace AC;

/// <summary>
/// Which save profile to delete: active, slot index, slot from variable, or ID.
/// </summary>
public enum DeleteProfileType
{
	ActiveProfile,
	SetSlotIndex,
	SlotIndexFromVariable,
	SetProfileID
}
