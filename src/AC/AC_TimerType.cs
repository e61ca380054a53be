namespace AC;

/// <summary>
/// Chooses what a timer tracks; LoadingProgress is last at three.
/// </summary>
public enum AC_TimerType
{
	Conversation,
	QuickTimeEventProgress,
	QuickTimeEventRemaining,
	LoadingProgress
}
