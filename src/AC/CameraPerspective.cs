namespace AC;

/// <summary>
/// Camera perspective, TwoD zero, TwoPointFiveD one, ThreeD two.
/// </summary>
public enum CameraPerspective
{
	TwoD,
	TwoPointFiveD,
	ThreeD
}
