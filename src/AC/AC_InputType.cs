/*
 * Limits which characters an input accepts, in three levels valued zero to two.
 */
namespace AC;

public enum AC_InputType
{
	AlphaNumeric,
	NumbericOnly,
	AllowSpecialCharacters
}
