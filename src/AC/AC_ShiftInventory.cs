namespace AC;

/// <summary>
/// Direction to shift inventory: ShiftPrevious is zero, ShiftNext is one.
/// </summary>
public enum AC_ShiftInventory
{
	ShiftPrevious,
	ShiftNext
}
