namespace AC;

/// <summary>
/// Sets how a size is found: automatic, manual, or absolute pixels.
/// </summary>
public enum AC_SizeType
{
	Automatic,
	Manual,
	AbsolutePixels
}
