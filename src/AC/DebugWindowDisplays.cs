namespace AC;

/// <summary>
/// Debug window shows never, in editor only, or in editor and build.
/// </summary>
public enum DebugWindowDisplays
{
	Never,
	EditorOnly,
	EditorAndBuild
}
