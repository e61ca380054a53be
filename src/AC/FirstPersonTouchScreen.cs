namespace AC;

/// <summary>
/// First-person touch control schemes, four options ending with custom input.
/// </summary>
public enum FirstPersonTouchScreen
{
	TouchControlsTurningOnly,
	OneTouchToMoveAndTurn,
	OneTouchToTurnAndTwoTouchesToMove,
	CustomInput
}
