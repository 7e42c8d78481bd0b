using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Describes one downloadable bundle; the remote URL, cache path and download history name all
/// derive from assetLocation, so an empty location means the asset ships with the client and needs
/// no file.
/// </summary>
[Serializable]
public class AssetData {
	public string assetLocation; //can be a file path or a URL
	public int version = 1;
	public bool isLevel; //if this is a level asset (zip)
	
	/// <summary>
	/// Kept out of serialization and rebuilt on first access, so a deserialized AssetData still
	/// gets a RemoteFile from its current fields.
	/// </summary>
	[NonSerialized]
	RemoteFile _remoteFile;
	public RemoteFile remoteFile
	{
		get
		{
			if(_remoteFile == null)
			{
				_remoteFile = new RemoteFile(GetAssetBundleRemotePath(),
				                             GetAssetBundleCachePath(),
				                             GetAssetBundleDownloadHistoryFileName(),
				                             false);
			}
			return _remoteFile;
		}
	}



	public bool HaveCachedAssetBundle()
	{
		//handle edge-case for null asset-types (that are included in the client anyway, like weapons or cosmetics
		if(string.IsNullOrEmpty(assetLocation))
			return true;
		
		// A file on disk alone is not enough: a download that stopped midway leaves a partial file
		// that must not count as cached.
		return File.Exists(GetAssetBundleCachePath()) &&
			!remoteFile.IsDownloadedFilePartialFile();
	}
	public string GetAssetBundleRemotePath()
	{
		//handle edge-case for null asset-types (that are included in the client anyway, like weapons or cosmetics
		if(string.IsNullOrEmpty(assetLocation))
			return null;
		
		// The remote name carries the version (e.g. "forest", version 3, level gives
		// "forest_3.unity3d.zip") while the cache name does not, so a new version overwrites the
		// same cache slot.
		string fileName = assetLocation + "_" + version + ".unity3d" + (isLevel ? ".zip" : "");			
		return "https://assets.example/AssetBundle_Android/"+fileName;
	}
	public string GetAssetBundleCachePath(bool zipped = true)
	{
		//handle edge-case for null asset-types (that are included in the client anyway, like weapons or cosmetics
		if(string.IsNullOrEmpty(assetLocation))
			return null;
		
		string cacheDir = Application.persistentDataPath + "/AssetBundle";
		// Passing zipped false drops ".zip" for levels, giving the path the unzipped bundle is
		// written to.
		string fileName = assetLocation + ".unity3d" + (isLevel && zipped ? ".zip" : "");	
		
		//Directory not there, create it
		if(!Directory.Exists(cacheDir))
		{
			Directory.CreateDirectory(cacheDir);
		}
		
		return cacheDir+"/"+fileName;
	}
	public string GetAssetBundleDownloadHistoryFileName()
	{
		//handle edge-case for null asset-types (that are included in the client anyway, like weapons or cosmetics
		if(string.IsNullOrEmpty(assetLocation))
			return null;
		
		//Directory not there, create it
		if(!Directory.Exists(Application.persistentDataPath + "/AssetBundle"))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/AssetBundle");
		}
		
		// Relative to persistentDataPath, matching the directory created just above.
		return "AssetBundle/" + assetLocation + "DownloadHistory";
	}

	bool unzipping;
	float unzippingProgress;
	System.Threading.Thread unzipThread;

	private void UnZipFirstEntry(string SrcFile, string DstFile,
	                    Action<float /*progress*/, bool /*done*/> onProgress = null) {
		// Snapshot of the thread field; if a later unzip replaces unzipThread, this run stops
		// writing and stays silent, so only the newest run reports.
		System.Threading.Thread prevThread = unzipThread;
		//Using the callback on another thread (DLL thread) is not a great idea
		try
		{
			FileStream FSread2 = new FileStream(SrcFile, FileMode.Open, FileAccess.Read);
			ZipInputStream zipinputstreamp = new ZipInputStream(FSread2);
			ZipEntry ZpArchivo = zipinputstreamp.GetNextEntry();
			FileStream FSWritep = new FileStream (DstFile, FileMode.Create, FileAccess.Write);  
			//the bytes wrote in chunk of 4096
			int size = 0;
			byte[] data = new byte[1024*2*2];

			long totalSizeWritten = 0;
			do{
				//Cancelled processing
				if(this.unzipThread != prevThread)
				{
					break;
				}
				//read chunk
				size = zipinputstreamp.Read(data,0,data.Length);
				//write chunk
				FSWritep.Write(data, 0 , size);

				totalSizeWritten += size;
				if(onProgress != null)
					onProgress((float)((double)totalSizeWritten/(double)ZpArchivo.Size), false);
			}while(size>0); //once size equals 0 you reached the end of the file
			zipinputstreamp.Close();
			FSWritep.Close();
			FSread2.Close();
		}catch
		{
			if(this.unzipThread == prevThread)
			{
				//Decompression failed
				try { File.Delete(DstFile); } catch {}
				if(onProgress != null)
					onProgress(-1f, true);
			}
			return;
		}
		// Completion is reported only if no newer unzip has taken over.
		if(this.unzipThread == prevThread)
		{
			//Decompression succeeded
			if(onProgress != null)
				onProgress(0f, true);
		}
	}

	//when this function is done, the unzipped version of the asset bundle is available on disk
	public IEnumerator UnzipCachedLevel(
		Action<float /*progress between 0.0f..1.0f*/
		
		> onUnzipProgress = null)
	{

		if(assetLocation == null)
			yield break;
		
		var rf = this.remoteFile;
		if(rf == null)
			yield break;
		
		string zippedCachedFile = GetAssetBundleCachePath();
		
		// For non-level bundles the extension is stripped, so the unzip target differs from the
		// cached file and the two never collide.
		string unzippedCachedFile = Path.ChangeExtension(
			GetAssetBundleCachePath(false /*unzipped*/), null);
		
		// Levels keep ".unity3d", since their cached file ends in ".zip" and the plain name is
		// free.
		if(isLevel)
		{
			unzippedCachedFile = GetAssetBundleCachePath(false);
		}
		
		//Unzipped file doesn't exist, unzip it first
		if(!File.Exists(unzippedCachedFile)) 
		{
			this.unzipping = true;
			this.unzippingProgress = 0;
			// Unzipping runs off the main thread; the callback only sets fields, and Unity calls
			// happen in the coroutine loop below.
			this.unzipThread = new System.Threading.Thread(delegate() {
				UnZipFirstEntry(zippedCachedFile, 
				                unzippedCachedFile, 
				                delegate(float code, bool done) {
					if(done)
					{
						// Clearing unzipping ends the wait loop below on the next frame.
						this.unzippingProgress = code < 0 ? -1f : 1f;
						this.unzipThread = null;
						this.unzipping = false;
					}
					else
					{
						this.unzippingProgress = (float) code;
					}
				});
				});
			unzipThread.Start();
			// Polls once per frame and forwards the progress the worker stored.
			while(this.unzipping)
			{
				if(onUnzipProgress != null)
					onUnzipProgress(this.unzippingProgress);
				yield return null;
			}
			if(onUnzipProgress != null)
				onUnzipProgress(this.unzippingProgress);
		}
		yield return null;
	}
}
