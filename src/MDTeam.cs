/// <summary>
/// Blue is zero and Red one, the opposite order to TeamType.
/// </summary>
public enum MDTeam
{
	Blue,
	Red
}
