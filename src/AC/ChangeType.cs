namespace AC;

/// <summary>
/// Enable is zero and Disable is one, so a default value means Enable.
/// </summary>
public enum ChangeType
{
	Enable,
	Disable
}
