/// <summary>
/// Ranking scope is Self, valued zero, or Team, valued one.
/// </summary>
public enum PKRankType
{
	Self,
	Team
}
