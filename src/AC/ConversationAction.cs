namespace AC;

/// <summary>
/// After a conversation action: return to it, stop, or run another.
/// </summary>
public enum ConversationAction
{
	ReturnToConversation,
	Stop,
	RunOtherConversation
}
