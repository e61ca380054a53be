/// <summary>
/// Four links valued Prep zero through Evaluation three.
/// </summary>
public enum KeyLink
{
	Prep,
	Speak,
	Learn,
	Evaluation
}
