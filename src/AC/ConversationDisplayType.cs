namespace AC;

/// <summary>
/// Order differs from AC_DisplayType: here TextOnly is zero and IconOnly one.
/// </summary>
public enum ConversationDisplayType
{
	TextOnly,
	IconOnly,
	IconAndText
}
