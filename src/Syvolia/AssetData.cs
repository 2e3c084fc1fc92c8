using UnityEngine;

namespace Syvolia{
	/// <summary>
	/// One asset bundle of the AssetManager: its path (bundle name without extension), the download
	/// while it runs, the loaded bundle and how many timed-out attempts came before this one.
	/// </summary>
	public class AssetData {

		public string path;
		public WWW www;
		public AssetBundle bundle;
		public int countTimeOuts = 0;

		public AssetData(string path)
		{
			this.path = path;
		}

		/// <summary>
		/// A sprite of a sprite pack in this bundle; the pack's sprites are stored in the bundle
		/// under their own names. Null while the bundle is not loaded or has no such sprite.
		/// </summary>
		public Sprite GetSpritePack(string packName, string spriteName)
		{
			if(bundle == null || string.IsNullOrEmpty(spriteName)) return null;

			return bundle.LoadAsset<Sprite>(spriteName);
		}
	}
}
