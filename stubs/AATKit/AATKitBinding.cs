// Stand-in for the AATKit ad service (AATKitBinding plug-in): there is no ad network here, so init and
// placement set-up do nothing, no ad is ever loaded, and showing a placement shows nothing (false).
// No ad callbacks (OnHaveAd, OnPauseForAd, ...) are ever sent.
public static class AATKitBinding
{
	public enum PlacementSize
	{
		Fullscreen
	}

	public static string GetVersion()
	{
		return "none (no ad service)";
	}

	public static void Init(string objectName)
	{
	}

	public static void InitWithTestMode(string objectName, int testId)
	{
	}

	public static void SetDebugEnabled()
	{
	}

	public static void CreatePlacement(string placementName, PlacementSize size)
	{
	}

	// Reloading would ask the ad network for an ad; there is none, so no ad ever arrives.
	public static void StartPlacementAutoReload(string placementName)
	{
	}

	public static void ReloadPlacement(string placementName)
	{
	}

	public static bool ShowPlacement(string placementName)
	{
		return false;
	}
}
