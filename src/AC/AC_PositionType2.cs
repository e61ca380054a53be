/*
 * Second position rule: aligned, absolute pixels, or relative to menu size.
 */
namespace AC;

public enum AC_PositionType2
{
	Aligned,
	AbsolutePixels,
	RelativeToMenuSize
}
