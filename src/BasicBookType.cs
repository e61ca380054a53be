/// <summary>
/// The scored parts of a basic book unit, as the server numbers them: part 2 the recitation, part 3
/// the unit exam.
/// </summary>
public static class BasicBookType
{
    public const int Recite = 2;
    public const int Exam = 3;
}
