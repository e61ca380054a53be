/*
 * Chooses how 2D animation frames are mirrored; None is zero and the default.
 */
namespace AC;

public enum AC_2DFrameFlipping
{
	None,
	LeftMirrorsRight,
	RightMirrorsLeft
}
