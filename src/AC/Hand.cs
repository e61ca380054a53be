namespace AC;

/// <summary>
/// Chooses a hand, Left zero and Right one.
/// </summary>
public enum Hand
{
	Left,
	Right
}
