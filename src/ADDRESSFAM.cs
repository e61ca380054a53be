/// <summary>
/// Address family choice, IPv4 valued zero and IPv6 valued one.
/// </summary>
public enum ADDRESSFAM
{
	IPv4,
	IPv6
}
