namespace AC;

/// <summary>
/// Boolean comparison: EqualTo is zero, NotEqualTo is one.
/// </summary>
public enum BoolCondition
{
	EqualTo,
	NotEqualTo
}
