namespace AC;

/// <summary>
/// Tells whether an action list lives in the scene or in an asset file.
/// </summary>
public enum ActionListSource
{
	InScene,
	AssetFile
}
