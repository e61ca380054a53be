/*
 * Selects what a cycle element cycles through: language, custom script or variable.
 */
namespace AC;

public enum AC_CycleType
{
	Language,
	CustomScript,
	Variable
}
