/// <summary>
/// Element kinds Word through Problem, with Normal last at five.
/// </summary>
public enum ElementType
{
	Word,
	Sentence,
	Dialogue,
	Paragraph,
	Problem,
	Normal
}
