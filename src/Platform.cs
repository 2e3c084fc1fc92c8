/// <summary>
/// Six target platforms, with Undefined as the last value.
/// </summary>
public enum Platform
{
	Android,
	iOS,
	Kindle,
	UnityEditor,
	WebGL,
	Undefined
}
