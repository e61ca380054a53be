namespace AC;

/// <summary>
/// Scenes are chosen either by number or by name.
/// </summary>
public enum ChooseSceneBy
{
	Number,
	Name
}
