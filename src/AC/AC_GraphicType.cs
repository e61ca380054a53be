/*
 * Picks between a normal graphic and a dialogue portrait graphic.
 */
namespace AC;

public enum AC_GraphicType
{
	Normal,
	DialoguePortrait
}
