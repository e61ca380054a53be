/// <summary>
/// Exam timing: Custom zero, BeforeTest one, AfterTest two.
/// </summary>
public enum CustomExamType
{
	Custom,
	BeforeTest,
	AfterTest
}
