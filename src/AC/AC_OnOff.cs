/*
 * Two-state switch where On is zero and Off is one, so default means On.
 */
namespace AC;

public enum AC_OnOff
{
	On,
	Off
}
