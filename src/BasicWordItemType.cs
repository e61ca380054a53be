/// <summary>
/// Two item directions, UP valued zero and DOWN valued one.
/// </summary>
public enum BasicWordItemType
{
	UP,
	DOWN
}
