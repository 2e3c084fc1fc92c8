using UnityEngine;

/// <summary>
/// Sprite look-ups shared by the UI: avatar heads from the "avatarhead" asset bundle and other
/// sprites from Resources.
/// </summary>
public static class ResourceHelper
{
	/// <summary>
	/// The head of an avatar ("&lt;id&gt;_2_SpriteSheet" in the avatarhead bundle); null while the
	/// bundle is not loaded or for an unknown or empty id, so callers keep their current image.
	/// </summary>
	public static Sprite getAvatarHead(string avatarId)
	{
		if (string.IsNullOrEmpty(avatarId))
		{
			return null;
		}
		return DomClient.i().assetManager.GetAssetFromBundle<Sprite>("avatarhead", avatarId + "_2_SpriteSheet");
	}

	public static Sprite getSprite(string path)
	{
		return Resources.Load<Sprite>(path);
	}
}
