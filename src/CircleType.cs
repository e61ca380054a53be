/// <summary>
/// Ten circle types, START valued zero through BOOK valued nine.
/// </summary>
public enum CircleType
{
	START,
	MAIN,
	COURSE,
	COURSEBOOK,
	SET,
	UNIT,
	CYCOPEDIA,
	ME,
	TASK,
	BOOK
}
