/// <summary>
/// Three lowercase types, audio zero, image one, text two.
/// </summary>
public enum Anstype
{
	audio,
	image,
	text
}
