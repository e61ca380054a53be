/// <summary>
/// Book panel shows Book, Cyclopedia, or Mistakes, valued zero to two.
/// </summary>
public enum BookPanelType
{
	Book,
	Cyclopedia,
	Mistakes
}
