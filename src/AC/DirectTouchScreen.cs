namespace AC;

/// <summary>
/// Touch-screen direct control is drag based or custom input.
/// </summary>
public enum DirectTouchScreen
{
	DragBased,
	CustomInput
}
