/// <summary>
/// Exam mode is WRITE, valued zero, or SPOKEN, valued one.
/// </summary>
public enum ExamType
{
	WRITE,
	SPOKEN
}
