/*
 * Downloads Unity asset bundles from a server and hands out assets from them. Init must run first,
 * then SetBundlesExtension before SetServerURL, since the URL embeds the platform and extension.
 * Queued bundles load one at a time: LoadNextAsset pops the last entry, its coroutine queues the
 * bundle's dependencies from the manifest and downloads it, and each completion, retry or final
 * failure calls LoadNextAsset again until the queue is empty and the end-of-load callback runs.
 * Nothing in the queue loads before the manifest arrives, since it supplies hashes and
 * dependencies.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


namespace Syvolia{
	public class AssetManager : MonoBehaviour {

		string[] _bundleVariants;
		string _serverURL;
		string _platform;
		AssetBundleManifest _manifest; 
		bool _startedLoadManifest;
		/// <summary>
		/// Bundles whose download is in flight, read by GetProgress for partial progress.
		/// </summary>
		List<AssetData> _assetsLoading;
		List<AssetData> _assetsToLoad;
		/// <summary>
		/// Loaded bundles keyed by path without the bundle extension.
		/// </summary>
		Dictionary<string, AssetData > _assetsLoaded;
		Action _notifyOnEndLoad;
		string _extensionsBundles = string.Empty;

		int _start_count_asets_to_load, _start_count_assets_loaded;
		int _max_timeout_retries = 3;
		
		//------------------------------------------------
		// Properties
		//------------------------------------------------
		public string[] bundleVariants
		{
			get 
			{
				return _bundleVariants;
			}
			set 
			{
				_bundleVariants = value;
			}
		}

		public bool IsReady
		{
			get{ return _manifest != null;}
		}

		//------------------------------------------------
		// Public Functions
		//------------------------------------------------
		
		public void AddNotifyEndLoadFunc(Action fCall)
		{
			_notifyOnEndLoad = fCall;
		}
		
		public AssetData AddAssetToLoad(string path)
		{
			// Both checks report false until the manifest is loaded, so duplicates can be queued
			// then; LoadAsset and LoadBundleCoroutine skip a path already loaded. A null return
			// means nothing was queued.
			if(IsLoadedAsset(path) || IsToLoadedAsset(path)) return null;
			
			AssetData newAsset = new AssetData(path);
			_assetsToLoad.Add(newAsset);
			return newAsset;
		}
		
		public void StartLoadAsset(Action notifyOnFinishF = null, int offsetToLoad = 0)
		{	
			// offsetToLoad adds entries to the progress total beyond those queued now.
			_start_count_asets_to_load = _assetsToLoad.Count + offsetToLoad;
			_start_count_assets_loaded = _assetsLoaded.Count;
			
			if(notifyOnFinishF != null)
				AddNotifyEndLoadFunc(notifyOnFinishF);
				
			if(IsReady)
			{
				LoadNextAsset();	
			}
			else if(!_startedLoadManifest)
			{
				StartCoroutine(LoadManifest());
			}
		}

		public void LoadAndNotify(string bundleName, OnFinishLoadingAssetBundle finishFunc)
		{
			StartCoroutine(DownloadAndNotify(bundleName, finishFunc));
		}

		IEnumerator DownloadAndNotify(string bundleName, OnFinishLoadingAssetBundle finishFunc)
		{
			// This only waits; the manifest load itself is started by StartLoadAsset. The bundle
			// bypasses the queue and the progress counts.
			while (!IsReady)
				yield return null;

			// The file name carries the extension, but the bundle is stored under its plain name, as
			// the queue stores it.
			string bundleFile = bundleName + _extensionsBundles;
			string url = _serverURL + bundleFile;
			using (WWW www = WWW.LoadFromCacheOrDownload(url, _manifest.GetAssetBundleHash(bundleFile)))
			{
				yield return www;
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogError("Error while downloading " + bundleName + ": " + www.error);
					// The caller still hears of the end, with no bundle loaded.
					if (finishFunc != null)
						finishFunc(new AssetData(bundleName));
				}
				else
				{
					AssetData newLoadedAsset = new AssetData(bundleName);
					newLoadedAsset.bundle = www.assetBundle;
					_assetsLoaded.Add(newLoadedAsset.path, newLoadedAsset);
					if (finishFunc != null)
						finishFunc(newLoadedAsset);
				}
			}
		}
		


		//-------------------------------------------------
		// Private/Protected Functions
		//-------------------------------------------------
		
		void LoadNextAsset()
		{
			if(_assetsToLoad.Count > 0)
			{
				// The queue is taken from its end, last in first out.
				AssetData assetToLoad = _assetsToLoad[_assetsToLoad.Count - 1];
				_assetsToLoad.RemoveAt(_assetsToLoad.Count - 1);
				LoadAsset(assetToLoad);
			}
			else
			{
				FinisheLoadingAssets();
			}
		}
		
		void FinisheLoadingAssets()
		{
			// The callback is not cleared, so it runs again whenever the queue next runs empty.
			if(_notifyOnEndLoad != null)
			{
				_notifyOnEndLoad();
			}
		}
		

		/// <summary>
		/// Returns true when the path was already loaded and skipped, false when a download was
		/// started.
		/// </summary>
		bool LoadAsset(AssetData assetData)
		{
			if(IsLoadedAsset(assetData.path))
			{
				// A second queued copy of a loaded path moves on to the next one.
				LoadNextAsset();
				return true;	
			}
			StartCoroutine (LoadBundleCoroutine(assetData));
			return false;
		}

		public float GetProgress()
		{
			// Worked: 4 bundles at the start, 1 loaded since and one in flight at half done give
			// (1 + 0.5) / 4 = 0.375.
			if(_start_count_asets_to_load == 0) return 0;

			int loadedSinceStart = _assetsLoaded.Count - _start_count_assets_loaded;
			float progress = (float)loadedSinceStart / _start_count_asets_to_load;

			foreach(AssetData asset in _assetsLoading)
			{
				progress += asset.www.progress/_start_count_asets_to_load;
			}
			
			return progress;
		}


		IEnumerator LoadBundleCoroutine(AssetData assetData)
		{
			if(IsLoadedAsset(assetData.path)) // it can be loaded while enumarate
			{
				LoadNextAsset();
				yield break;
			}
			
			string[] dependencies = _manifest.GetAllDependencies(assetData.path + _extensionsBundles);
			for(int i = 0; i< dependencies.Length; ++i)
			{
				string dependency = dependencies[i];
				if( _extensionsBundles != string.Empty)
				{
					// Manifest names carry the extension; stripped, they match the queue's plain
					// paths.
					dependency = dependency.Replace(_extensionsBundles, string.Empty);
				}
				// Dependencies go onto the end of the queue, and LoadNextAsset takes from the end,
				// so they load before the remaining earlier entries. Each one queued adds to the
				// total that GetProgress divides by.
				if(AddAssetToLoad(dependency) != null)
					_start_count_asets_to_load++;
			}

			string bundleName = assetData.path + _extensionsBundles;
			string url = _serverURL + bundleName;

			using (WWW www = WWW.LoadFromCacheOrDownload(url, _manifest.GetAssetBundleHash(bundleName)))
			{
				assetData.www = www;
				_assetsLoading.Add(assetData);
        		yield return www;
				_assetsLoading.Remove(assetData);
				if(!string.IsNullOrEmpty(www.error)) 
				{
					StartCoroutine(OnErrorLoadingAsset(assetData, www, url));
				}
				else
				{
					assetData.bundle = www.assetBundle;
					// The WWW is disposed when the using block ends, so only the bundle is kept.
					assetData.www = null;
					_assetsLoaded.Add(assetData.path, assetData);
					LoadNextAsset();
				}
			}
		}

		IEnumerator OnErrorLoadingAsset(AssetData assetData, WWW www, string url)
		{
			// Each retry carries the count up by one, so a bundle gets its first attempt plus
			// three retries, two seconds apart, before it is given up.
			if(assetData.countTimeOuts < _max_timeout_retries)
			{
				yield return new WaitForSeconds(2.0f);
				AssetData assetToRetry = AddAssetToLoad(assetData.path);
				assetToRetry.countTimeOuts = assetData.countTimeOuts+1;
				LoadNextAsset();
			}
			else
			{
				Debug.LogError(www.error + " Could not Load asset:" + url);
				// After the final failure the queue goes on without it, so the rest loads and the
				// end-of-load callback still fires.
				LoadNextAsset();
			}

		}

		IEnumerator LoadManifest()
		{
			if(_startedLoadManifest) yield break;
			_startedLoadManifest = true;

			// With SetServerURL given base B, platform Android and an empty extension, this is
			// B/Android/Android.
			string urlToLoad = _serverURL + _platform + _extensionsBundles;

			using (WWW www = new WWW(urlToLoad))
			{
				// Wait for download to complete
				yield return www;
				
				if(!string.IsNullOrEmpty(www.error)) 
				{
					Debug.LogError("Could not Load manifset at " + urlToLoad);
					// Tried again two seconds later, as a failed bundle is, so the queue and
					// DownloadAndNotify do not wait forever.
					yield return new WaitForSeconds(2.0f);
					_startedLoadManifest = false;
					StartCoroutine(LoadManifest());
				}
				else
				{
					// Only the manifest object is needed; Unload(false) frees the bundle while
					// keeping that loaded object.
					_manifest = (AssetBundleManifest) www.assetBundle.LoadAsset("AssetBundleManifest", typeof(AssetBundleManifest));
					yield return null;
					www.assetBundle.Unload(false);
					if(!IsReady)
					{
						Debug.LogError("Not ready manifset" + urlToLoad);	
					}
					else
					{
						LoadNextAsset();	
					}
				}
			}
		}
		
		public bool IsLoadedAsset(string path)
		{			
			if(!IsReady) return false;
			
			return _assetsLoaded.ContainsKey(path);
		}
		
		public bool IsToLoadedAsset(string path)
		{
			if(!IsReady) return false;
			
			foreach (AssetData assetTL in _assetsToLoad)
			{
				if(assetTL.path == path)
				{
					return true;
				}
			}
			
			return false;
		}
		
		public AssetBundle GetBundle(string bundleName)
		{
			// The dictionary indexer throws for a name that is not loaded, so callers check
			// IsLoadedAsset first.
			return _assetsLoaded[bundleName].bundle;
		}
		
		public T GetAssetFromBundle<T>(string bundleName, string assetName) where T : UnityEngine.Object
		{
			if(assetName == string.Empty) return null;
			if(!IsReady) return null;

			// An unloaded name is retried with its last path segment dropped: ui/icons/small, then
			// ui/icons, then ui, then null once no slash is left.
			if(_assetsLoaded.ContainsKey(bundleName))
			{
				return _assetsLoaded[bundleName].bundle.LoadAsset<T>(assetName);
			}
			else
			{
				int indexLast = bundleName.LastIndexOf("/");
				if(indexLast == -1) return null;

				string bundleNameTotest = bundleName.Substring(0, indexLast);

				return GetAssetFromBundle<T>(bundleNameTotest, assetName);
			}

		}

		public T GetAsset<T>(string path) where T : UnityEngine.Object
		{
			//look in Resources folder
			T asset = Resources.Load<T>(path);
			if(asset == null)
			{
				// Otherwise the path is split at its last slash into bundle and asset name, so
				// ui/icons/star asks bundle ui/icons for star; a path with no slash gives null.
				int indexLast = path.LastIndexOf("/");
				if(indexLast == -1) return null;
				string bundlePath = path.Substring(0, indexLast);
				string resourcePath = path.Substring(indexLast + 1, path.Length - indexLast - 1);

				return GetAssetFromBundle<T>(bundlePath, resourcePath);
			}

			return asset;
		}
		
		public Sprite GetSpriteFromPack(string bundlePath, string namePack, string nameSprite)
		{
			if(!_assetsLoaded.ContainsKey(bundlePath))
			{
				return null;
			}
			
			
			AssetData ad = _assetsLoaded[bundlePath];
			return ad.GetSpritePack(namePack, nameSprite);
		}
		
		public void UnloadBundle(string path, bool force = true)
		{
			if(_assetsLoaded.ContainsKey(path))
			{
				AssetData ad = _assetsLoaded[path];
				// With force true, Unity also unloads objects already loaded from the bundle.
				ad.bundle.Unload(force);
				_assetsLoaded.Remove(path);
			}
		}
		
		public void UnloadAllBundles()
		{
			foreach(KeyValuePair<string, AssetData> item in _assetsLoaded)
			{
				// Unload(false) keeps objects already loaded from each bundle and frees only the
				// bundles.
				item.Value.bundle.Unload(false);
			}
			
			_assetsLoaded.Clear();
		}
		
		public void SetServerURL(string urlAssest)
		{
			_serverURL = urlAssest + "/" + _platform + _extensionsBundles + "/";
		}
		
		public void SetBundlesExtension(string ext)
		{
			_extensionsBundles = ext;
		}
		
		public void Init()
		{
			// The platform is fixed here and goes into both the server URL and the manifest name;
			// the collections must exist before any queue call.
			_platform = "Android";
			_assetsLoaded = new Dictionary<string, AssetData>();
			_assetsToLoad = new List<AssetData>();
			_assetsLoading = new List<AssetData>();
		}

		public delegate void OnFinishLoadingAssetBundle(AssetData data);
	}
		
		
}
