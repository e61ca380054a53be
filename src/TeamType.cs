/// <summary>
/// Teams red zero, blue one, netural two; order differs from MDTeam.
/// </summary>
public enum TeamType
{
	red,
	blue,
	netural
}
