/*
 * Sets where a menu is placed on screen, eight rules from Centred to AbovePlayer.
 */
namespace AC;

public enum AC_PositionType
{
	Centred,
	Aligned,
	Manual,
	FollowCursor,
	AppearAtCursorAndFreeze,
	OnHotspot,
	AboveSpeakingCharacter,
	AbovePlayer
}
