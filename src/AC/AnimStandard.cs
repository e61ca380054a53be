namespace AC;

/// <summary>
/// Standard animations valued Idle zero, Walk one, Run two, Talk three.
/// </summary>
public enum AnimStandard
{
	Idle,
	Walk,
	Run,
	Talk
}
