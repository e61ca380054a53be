namespace AC;

/// <summary>
/// A cycle UI element is based on a button or a dropdown.
/// </summary>
public enum CycleUIBasis
{
	Button,
	Dropdown
}
