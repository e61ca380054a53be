namespace AC;

/// <summary>
/// Arrow prompts respond to keys only, clicks only, or both.
/// </summary>
public enum ArrowPromptType
{
	KeyOnly,
	ClickOnly,
	KeyAndClick
}
