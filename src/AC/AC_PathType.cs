/*
 * Chooses how a path is traversed: looping, ping-pong, forward only, or random.
 */
namespace AC;

public enum AC_PathType
{
	Loop,
	PingPong,
	ForwardOnly,
	IsRandom
}
