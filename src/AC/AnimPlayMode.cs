namespace AC;

/// <summary>
/// Play mode: once, once and clamp, or loop; PlayOnce is zero.
/// </summary>
public enum AnimPlayMode
{
	PlayOnce,
	PlayOnceAndClamp,
	Loop
}
