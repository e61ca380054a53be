/// <summary>
/// Five pointer events; PointerDown comes last at four, after PointerExit.
/// </summary>
public enum UIEventType
{
	PointerEnter,
	PointerClick,
	PointerUp,
	PointerExit,
	PointerDown
}
