namespace AC;

/// <summary>
/// Tells a save list whether it saves, loads or imports; Save is zero.
/// </summary>
public enum AC_SaveListType
{
	Save,
	Load,
	Import
}
