/// <summary>
/// NULL is zero and the default, followed by DOWN, DELETE, UPDATE.
/// </summary>
public enum BookType
{
	NULL,
	DOWN,
	DELETE,
	UPDATE
}
