namespace AC;

/// <summary>
/// Where a value comes from: entered directly, global, or local variable.
/// </summary>
public enum GetVarMethod
{
	EnteredValue,
	GlobalVariable,
	LocalVariable
}
