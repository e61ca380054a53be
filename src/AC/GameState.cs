namespace AC;

/// <summary>
/// Overall game state: normal, cutscene, dialog options, or paused.
/// </summary>
public enum GameState
{
	Normal,
	Cutscene,
	DialogOptions,
	Paused
}
