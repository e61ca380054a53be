namespace AC;

/// <summary>
/// Character states valued Idle 0, Custom 1, Move 2, Decelerate 3.
/// </summary>
public enum CharState
{
	Idle,
	Custom,
	Move,
	Decelerate
}
