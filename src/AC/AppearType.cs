namespace AC;

/// <summary>
/// Chooses when a menu appears: fourteen conditions, Manual zero through
/// DuringGameplayAndConversations thirteen.
/// </summary>
public enum AppearType
{
	Manual,
	MouseOver,
	DuringConversation,
	OnInputKey,
	OnInteraction,
	OnHotspot,
	WhenSpeechPlays,
	DuringGameplay,
	OnContainer,
	WhileLoading,
	DuringCutscene,
	WhileInventorySelected,
	ExceptWhenPaused,
	DuringGameplayAndConversations
}
