/// <summary>
/// Eight two-letter codes, VI valued zero through SC valued seven.
/// </summary>
public enum ExplainType
{
	VI,
	MC,
	ME,
	MP,
	MB,
	SF,
	SS,
	SC
}
