using UnityEngine;

/// <summary>
/// UI helpers.
/// </summary>
public static class UIUtils
{
	/// <summary>
	/// Sets the scale of root and of everything under it back to one, so scales a prefab carries
	/// (or a re-parent left behind) do not multiply the scale the caller applies next.
	/// </summary>
	public static void resetScales(Transform root)
	{
		root.localScale = Vector3.one;
		foreach (Transform child in root)
		{
			resetScales(child);
		}
	}
}
