using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Fetches the common asset bundles at boot (Title's start button), keeps them in the AssetBundle
/// cache folder, and serves assets from them; an asset no bundle holds comes from Resources.
/// The bundles are the AssetData entries set on the scene object (none means nothing to fetch).
/// </summary>
public class AssetBundleLoader : MonoBehaviour
{
	private static AssetBundleLoader _instance;

	public static AssetBundleLoader Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(AssetBundleLoader)) as AssetBundleLoader;
				if (_instance == null)
				{
					_instance = new GameObject("AssetBundleLoader").AddComponent<AssetBundleLoader>();
				}
			}
			return _instance;
		}
	}

	public AssetData[] assetBundles;

	/// <summary>
	/// Shows the error when a download fails; RunForMoneyDialogBox.instance when not set.
	/// </summary>
	public RunForMoneyDialogBox dialogBox;

	private List<AssetBundle> _loadedBundles = new List<AssetBundle>();
	private List<string> _loadedLocations = new List<string>();
	private bool _loading;

	void Awake()
	{
		if (_instance == null || _instance == this)
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// Makes sure every bundle is downloaded and loaded, then calls done(false). On a failure the
	/// error dialog is shown and done(true) is called once it is closed.
	/// </summary>
	public void LoadAll(Action<bool> done)
	{
		StartCoroutine(DoLoadAll(done));
	}

	private IEnumerator DoLoadAll(Action<bool> done)
	{
		while (_loading)
		{
			yield return null;
		}
		_loading = true;
		bool failed = false;

		if (assetBundles != null)
		{
			foreach (AssetData data in assetBundles)
			{
				if (data == null || string.IsNullOrEmpty(data.assetLocation) || IsLoaded(data))
				{
					continue;
				}

				RemoteFile rf = data.remoteFile;
				if (!rf.IsMetadataReady)
				{
					bool metadataDone = false;
					bool metadataOk = false;
					rf.DownloadMetaData(delegate(bool ok) { metadataOk = ok; metadataDone = true; });
					while (!metadataDone)
					{
						yield return null;
					}
					if (!metadataOk && !data.HaveCachedAssetBundle())
					{
						failed = true;
						break;
					}
				}

				if (rf.IsMetadataReady && rf.IsOutdated)
				{
					yield return StartCoroutine(rf.Download());
				}

				if (!data.HaveCachedAssetBundle())
				{
					failed = true;
					break;
				}

				AssetBundle bundle = AssetBundle.CreateFromFile(data.GetAssetBundleCachePath());
				if (bundle == null)
				{
					failed = true;
					break;
				}
				_loadedBundles.Add(bundle);
				_loadedLocations.Add(data.assetLocation);
			}
		}

		_loading = false;

		if (!failed)
		{
			done(false);
			yield break;
		}

		Debug.LogError("AssetBundleLoader: downloading the asset bundles failed");
		RunForMoneyDialogBox box = dialogBox != null ? dialogBox : RunForMoneyDialogBox.instance;
		if (box != null)
		{
			yield return StartCoroutine(box.DoDialog(0f,
				Language.Get("Error", "CommonStrings"),
				Language.Get("SyncFailed", "RoarMessages"),
				new string[] { Language.Get("Ok", "CommonStrings") }));
		}
		done(true);
	}

	private bool IsLoaded(AssetData data)
	{
		return _loadedLocations.Contains(data.assetLocation);
	}

	/// <summary>
	/// The asset at path from the loaded bundles, else from Resources; null if neither has it.
	/// </summary>
	public T Load<T>(string path) where T : UnityEngine.Object
	{
		foreach (AssetBundle bundle in _loadedBundles)
		{
			T asset = bundle.Load(path, typeof(T)) as T;
			if (asset != null)
			{
				return asset;
			}
		}
		return Resources.Load(path, typeof(T)) as T;
	}

	/// <summary>
	/// Unloads the bundles and deletes the downloaded copies, so the next LoadAll fetches them again.
	/// </summary>
	public void DeleteAllCache()
	{
		foreach (AssetBundle bundle in _loadedBundles)
		{
			bundle.Unload(true);
		}
		_loadedBundles.Clear();
		_loadedLocations.Clear();
		ExtensionMethods.DeleteDirectory(Application.persistentDataPath + "/AssetBundle");
	}
}
