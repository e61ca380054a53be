/*
 * Chooses whether an element shows an icon, text, or both; IconOnly is zero.
 */
namespace AC;

public enum AC_DisplayType
{
	IconOnly,
	TextOnly,
	IconAndText
}
