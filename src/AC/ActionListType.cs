namespace AC;

/// <summary>
/// Chooses whether an action list pauses gameplay or runs in the background.
/// </summary>
public enum ActionListType
{
	PauseGameplay,
	RunInBackground
}
