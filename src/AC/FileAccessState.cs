namespace AC;

/// <summary>
/// File access stage: before, after, or failed.
/// </summary>
public enum FileAccessState
{
	Before,
	After,
	Fail
}
