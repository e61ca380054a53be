namespace AC;

/// <summary>
/// Starts at one, so PlayOnceAndClamp is 1, Loop is 2, and a default 0 names no member.
/// </summary>
public enum AnimPlayModeBase
{
	PlayOnceAndClamp = 1,
	Loop
}
