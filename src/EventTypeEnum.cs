/// <summary>
/// Selection events: OnSelect is zero, Deselect is one.
/// </summary>
public enum EventTypeEnum
{
	OnSelect,
	Deselect
}
