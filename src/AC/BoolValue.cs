namespace AC;

/// <summary>
/// Maps True to 1 and False to 0, so a default value is False.
/// </summary>
public enum BoolValue
{
	True = 1,
	False = 0
}
