/// <summary>
/// Three task tags with Chinese identifiers, valued zero to two.
/// </summary>
public enum TaskTag
{
	教材掌握,
	课程,
	模拟考场
}
