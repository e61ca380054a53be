/*
 * Five directions, with None first, so a default value means no direction.
 */
namespace AC;

public enum AC_Direction
{
	None,
	Up,
	Down,
	Left,
	Right
}
