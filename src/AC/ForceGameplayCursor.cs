namespace AC;

/// <summary>
/// Gameplay cursor forcing: none, keep locked, or keep unlocked.
/// </summary>
public enum ForceGameplayCursor
{
	None,
	KeepLocked,
	KeepUnlocked
}
