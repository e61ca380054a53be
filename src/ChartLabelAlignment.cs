/// <summary>
/// Chart label alignment at Top, zero, or Base, one.
/// </summary>
public enum ChartLabelAlignment
{
	Top,
	Base
}
