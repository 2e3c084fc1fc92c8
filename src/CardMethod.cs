/// <summary>
/// Two-value enum that separates gaining from thrashing as card methods.
/// </summary>
public enum CardMethod
{
	Gaining,
	Thrashing
}
