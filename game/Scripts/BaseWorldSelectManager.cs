/*
 * Prepares a selected stage's level data for play by fetching, extracting and loading it as an
 * AssetBundle. DownloadLevel fetches remote metadata and, only when that metadata reports the
 * level outdated, downloads the zipped file. A worker thread then extracts the first zip entry
 * next to the cached file while the coroutine copies its progress to the bar each frame.
 * LoadCachedLevel is the synchronous path and returns mustUnzip when extraction is still needed,
 * which UnzipCachedLevel then performs. The unzipping flag, unzippingProgress and unzipThread are
 * shared between the worker thread and the coroutines, and clearing unzipThread cancels a running
 * extraction. A failed bundle load deletes the cached files and cancels; a successful one calls
 * OnDataPreparationFinished.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Threading;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

public class BaseWorldSelectManager : MonoBehaviour {
    public UIPanel			        levelDownloadPanel;
    public UIButton			        levelDownloadButton;
    public SpriteText		        levelDownloadLabel;
    public UIProgressBar	        levelDownloadProgressBar;
	
	/// <summary>
	/// Holds the remote file only while its download runs, so ConfirmedCancelDownload can stop it.
	/// </summary>
	private RemoteFile 				levelDownloader;
	
	protected StageData				selectedStage = null;
	protected bool					selectedStageAsWorld = false;
	
	public RunForMoneyDialogBox		dialogBox;
	
	private bool 					unzipping = false;
	private float 					unzippingProgress = 0;
	/// <summary>
	/// Works as a cancellation token: UnZipFirstEntry compares it with its own captured copy, so
	/// setting it to null or to a new thread makes the old worker stop, delete its partial output
	/// and skip its done callback.
	/// </summary>
	private Thread 					unzipThread = null;
	/// <summary>
	/// Copies the first zip entry into DstFile in reads of up to 4096 bytes and reports
	/// tmpsize/ze.Size after each read; a 10000-byte entry reports 0.4096, 0.8192, 1.0, then 1.0
	/// again for the final zero-length read. An exception reports (-1, true) and normal completion
	/// reports (0, true).
	/// </summary>
	void UnZipFirstEntry(string SrcFile, string DstFile, Action<float, bool> onProgress = null)
	{
		var cachedUnzipThread = unzipThread;
		try {
	        FileStream fs = new FileStream(SrcFile, FileMode.Open, FileAccess.Read);
	        ZipInputStream zipStream = new ZipInputStream(fs);
			ZipEntry ze = zipStream.GetNextEntry();
	        FileStream streamWriter = new FileStream(DstFile, FileMode.Create, FileAccess.Write);
	
	        int size = 2048;
	        byte[] data = new byte[4096];
			long tmpsize = 0;
	        do
	        {
				//cancel
				if (unzipThread != cachedUnzipThread)
				{
					// The streams are closed first so the partial destination file can be deleted.
					zipStream.Close();
					streamWriter.Close();
					fs.Close();
					File.Delete(DstFile);
					return;
				}
					
				size = zipStream.Read(data, 0, data.Length);
	            streamWriter.Write(data, 0, size);
				tmpsize += size;
				
				if (onProgress != null)
					onProgress((float)((double)tmpsize/(double)ze.Size), false);
	        } while (size > 0);
	
		    zipStream.Close();
		    streamWriter.Close();
			fs.Close();
		}
		catch {
			// The done flag makes the coroutines' callbacks clear unzipping even on error, so
			// their wait loops end and they go on to try loading whatever file exists.
			if (unzipThread == cachedUnzipThread)
			if (onProgress != null)
				onProgress(-1, true);
			
			return;
		}
		
		if (unzipThread == cachedUnzipThread)
		if (onProgress != null)
			onProgress(0, true);
	}
	
	/// <summary>
	/// badInput means nothing can be attempted: an unzip is running, or the stage, level data or
	/// remote manager is missing. mustUnzip means the extracted file is absent or would not load,
	/// and OK means the bundle is loaded.
	/// </summary>
	protected enum LoadCachedLevelResult
	{
		badInput		= 0,
		mustUnzip		= 1,
		OK				= 2,
	}
	
	protected LoadCachedLevelResult LoadCachedLevel()
	{
		if (unzipping)
			return LoadCachedLevelResult.badInput;
		
		if (selectedStage == null)
		    return LoadCachedLevelResult.badInput;
		
		UnityLevelData lvldata = StagesDatabase.Instance.GetLevelData(selectedStage);
		if (lvldata == null)
		    return LoadCachedLevelResult.badInput;

		var rf = lvldata.GetRemoteFileManager();
		if (rf == null)
			return LoadCachedLevelResult.badInput;
		
	    // ChangeExtension with null strips the last extension, so "a/stage.bin" becomes "a/stage".
	    var unzippedCachedFile = Path.ChangeExtension(lvldata.GetCachePath(), null);
	    if (!File.Exists(unzippedCachedFile))
		{
			return LoadCachedLevelResult.mustUnzip;
		}
		
		if (lvldata.assetBundle != null)
		{
			lvldata.UnloadAssetbundle();
		}
        lvldata.SetAssetBundleRef(AssetBundle.CreateFromFile(unzippedCachedFile), true);
    	// The bundle failed to load, so metadata is requested again and the extracted file, zipped
    	// cache and history are deleted. Each delete is tried separately so that one failure does
    	// not skip the rest.
    	if (lvldata.assetBundle == null)
		{
			rf.DownloadMetaData(null);
			try {
				File.Delete(unzippedCachedFile);
			}
			catch {}
			try {
				File.Delete(lvldata.GetCachePath());
			}
			catch {}
			try {
				File.Delete(lvldata.GetCacheHistoryPath());
			}
			catch {}
	    	return LoadCachedLevelResult.mustUnzip;
		}
		
		return LoadCachedLevelResult.OK;
	}
	
	/// <summary>
	/// Handles the mustUnzip case with the same guards as LoadCachedLevel, then extracts if needed
	/// and loads the bundle. It ends in ConfirmedCancelDownload on failure or
	/// OnDataPreparationFinished on success.
	/// </summary>
	protected IEnumerator UnzipCachedLevel()
	{
		if (unzipping)
			yield break;
		
		if (selectedStage == null)
		    yield break;
		
		UnityLevelData lvldata = StagesDatabase.Instance.GetLevelData(selectedStage);
		if (lvldata == null)
		    yield break;

		var rf = lvldata.GetRemoteFileManager();
		if (rf == null)
			yield break;
		
		// display. show loading bar
		levelDownloadProgressBar.Value 	= 0;
        levelDownloadProgressBar.Text = "0%";
		levelDownloadLabel.Text = string.Format(Language.Get("DownloadedDataLoadingLabel", "SelectStageUI"), selectedStageAsWorld ? selectedStage.GetLocalizedWorldName() : selectedStage.GetLocalizedStageName());		
		
		
	    var zippedCachedFile = lvldata.GetCachePath();
	    var unzippedCachedFile = Path.ChangeExtension(lvldata.GetCachePath(), null);
	    if (!File.Exists(unzippedCachedFile))
		{
			// start unzip thread
			unzipping = true;
			unzippingProgress = 0.0f;
			// The callback runs on the worker thread and only writes the two fields that the loop
			// below polls each frame.
			unzipThread = new Thread(() => UnZipFirstEntry(zippedCachedFile, unzippedCachedFile, (float code, bool done) => {
			                         if (done)
			                         {
			                             unzipThread = null;
			                             unzipping = false;
			                         }
			                         else
			                             unzippingProgress = code;
			                         }));
			unzipThread.Start();

			// wait unzip thread
			while(unzipping) {
				// A progress of 0.4096 shows as "41%".
				levelDownloadProgressBar.Value 	= unzippingProgress;
            	levelDownloadProgressBar.Text 	= (Mathf.RoundToInt(levelDownloadProgressBar.Value*100)).ToString() + "%";
				yield return null;
			}

		}
		
		yield return null;
				
		levelDownloadProgressBar.Value 	= 1;
		levelDownloadProgressBar.Text 	= "100%";

		if (lvldata.assetBundle != null)
		{
			lvldata.UnloadAssetbundle();
		}
        lvldata.SetAssetBundleRef(AssetBundle.CreateFromFile(unzippedCachedFile), true);
    	if (lvldata.assetBundle == null)
		{
			try {
				File.Delete(unzippedCachedFile);
			}
			catch {}
			try {
				File.Delete(lvldata.GetCachePath());
			}
			catch {}
			try {
				File.Delete(lvldata.GetCacheHistoryPath());
			}
			catch {}
			ConfirmedCancelDownload();
		}
		else if (lvldata.assetBundle != null)
		{
			OnDataPreparationFinished(selectedStage, selectedStageAsWorld);
		}
	}
	
    /// <summary>
    /// Decides whether a download is needed. Ready metadata that is outdated means download.
    /// Unavailable metadata falls back to an existing cache, or ends with an error if there is
    /// none. Up-to-date metadata means the existing zipped cache is used.
    /// </summary>
    protected IEnumerator DownloadLevel()
	{
		if (selectedStage == null)
			yield break;
		

		
		bool willDownloadActualFile = true;

		UnityLevelData lvldata = StagesDatabase.Instance.GetLevelData(selectedStage);
		if (lvldata == null)
		    yield break;

		var rf = lvldata.GetRemoteFileManager();
		if (rf == null)
			yield break;

		if (!rf.IsMetadataReady)
		{
			// -- wait downloading metadata
			bool wait = true;
			// The success flag is ignored; IsMetadataReady is rechecked after the wait instead.
			rf.DownloadMetaData((bool iSuccess) => {
				wait = false;
			});
			while(wait) yield return new WaitForEndOfFrame();
			if (!rf.IsMetadataReady)
			{
				if (lvldata.LevelCacheIsAvailable())
				{
					willDownloadActualFile = false;
				}
				else
				{
					DownloadLevelError("No cache found and unable to download.");
					yield break;
				}
			}
		}
		
		if (rf.IsMetadataReady && !rf.IsOutdated)
		{
			willDownloadActualFile = false;
		}

		// Rechecked because ConfirmedCancelDownload may have cleared selectedStage while metadata
		// was awaited.
		if (selectedStage == null)
			yield break;
		
		if (willDownloadActualFile)
		{
			levelDownloader = rf;
		    yield return StartCoroutine(rf.Download((obj) =>
			{
				levelDownloadProgressBar.Value = obj;
            	levelDownloadProgressBar.Text = (Mathf.RoundToInt(levelDownloadProgressBar.Value*100)).ToString() + "%";
			}));
			levelDownloader = null;
		}
		
		// display. show loading bar
		levelDownloadProgressBar.Value 	= 0;
        levelDownloadProgressBar.Text = "0%";
		levelDownloadLabel.Text = string.Format(Language.Get("DownloadedDataLoadingLabel", "SelectStageUI"),  selectedStageAsWorld ? selectedStage.GetLocalizedWorldName() : selectedStage.GetLocalizedStageName());		
		
		
	    var zippedCachedFile = lvldata.GetCachePath();
	    var unzippedCachedFile = Path.ChangeExtension(lvldata.GetCachePath(), null);
		// A fresh download is always re-extracted, and FileMode.Create overwrites the previous
		// extracted file.
		if (willDownloadActualFile || !File.Exists(unzippedCachedFile))
		{
			// start unzip thread
			unzipping = true;
			unzippingProgress = 0.0f;
			unzipThread = new Thread(() => UnZipFirstEntry(zippedCachedFile, unzippedCachedFile, (float code, bool done) => {
			                         if (done)
			                         {
			                             unzipThread = null;
			                             unzipping = false;
			                         }
			                         else
			                             unzippingProgress = code;
			                         }));
			unzipThread.Start();

			// wait unzip thread
			while(unzipping) {
				levelDownloadProgressBar.Value 	= unzippingProgress;
            	levelDownloadProgressBar.Text 	= (Mathf.RoundToInt(levelDownloadProgressBar.Value*100)).ToString() + "%";
				yield return null;
			}

		}
		
		yield return null;
				
		levelDownloadProgressBar.Value 	= 1;
		levelDownloadProgressBar.Text 	= "100%";

		if (lvldata.assetBundle != null)
		{
			lvldata.UnloadAssetbundle();
		}
        lvldata.SetAssetBundleRef(AssetBundle.CreateFromFile(unzippedCachedFile), true);
    	if (lvldata.assetBundle == null)
		{
			try {
				File.Delete(unzippedCachedFile);
			}
			catch {}
			try {
				File.Delete(lvldata.GetCachePath());
			}
			catch {}
			try {
				File.Delete(lvldata.GetCacheHistoryPath());
			}
			catch {}
			ConfirmedCancelDownload();
		}
		else if (lvldata.assetBundle != null)
		{
			OnDataPreparationFinished(selectedStage, selectedStageAsWorld);
		}
	}
	
	/// <summary>
	/// Re-enables the download button so the player can retry.
	/// </summary>
	protected void DownloadLevelError(string errorMsg)
	{
	    Debug.LogError(errorMsg);
	    levelDownloadLabel.Text = errorMsg;
	    levelDownloadProgressBar.Value = 0;
	    levelDownloadProgressBar.Text = "0%";
	    levelDownloadButton.gameObject.SetActive(true);
	}
		
	public void DownloadWorld(System.Object sender)
	{
        levelDownloadButton.gameObject.SetActive(false);
        levelDownloadLabel.Text = string.Format(Language.Get("DownloadInProgressLabel", "SelectStageUI"), selectedStageAsWorld ? selectedStage.GetLocalizedWorldName() : selectedStage.GetLocalizedStageName());		
		// Started by name so that StopCoroutine("DownloadLevel") in ConfirmedCancelDownload can
		// stop it; Unity only stops coroutines by name if they were started by name.
		StartCoroutine("DownloadLevel");
	}

	public void CancelDownloadWorld(System.Object sender)
	{
        StartCoroutine(dialogBox.DoDialog(0.0f, Language.Get("ReallyCancelDlgTitle", "SelectStageUI"), Language.Get("ReallyCancelDlgMsg", "SelectStageUI"),
                                          new string[] { Language.Get("No", "CommonStrings"), Language.Get("Yes", "CommonStrings") }, (obj) =>
                                          {
			// Index 1 is the "Yes" button in the texts array above.
			if (obj == 1)
			{
				ConfirmedCancelDownload();
				MyPageManager.instance.SwitchLifeProgressBarOnPanel( false, 0.0f );
			}
                                          }, SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350, 525));
	}
	
	/// <summary>
	/// Also called as failure cleanup by the load paths. Clearing unzipThread makes a running
	/// worker abandon its extraction, and all asset bundles are unloaded.
	/// </summary>
	protected virtual void ConfirmedCancelDownload()
	{
		// called when player press yes cancel download
		if (unzipping)
		{
			unzipThread = null;
			unzipping = false;
		}
		
		selectedStage = null;
		
	    if (levelDownloader != null)
	    {
	        levelDownloader.StopDownload();
	        levelDownloader = null;
	    }
		
	    StopCoroutine("DownloadLevel");

	    StagesDatabase.Instance.UnloadAllAssetBundles();
	}
	
	protected virtual void OnDisplayDownloadWorldPanel()
	{
		// called when levelDownloadPanel on display
		
		if (selectedStage == null)
			return;
		
		UnityLevelData lvldata = StagesDatabase.Instance.GetLevelData(selectedStage);
		if (lvldata == null)
		    return;
		
		var rf = lvldata.GetRemoteFileManager();
		if (rf == null)
			return;
		
	 	// display partial download progress
		levelDownloadProgressBar.Value = rf.GetPartialDownloadProgress();
	    levelDownloadProgressBar.Text = (Mathf.RoundToInt(levelDownloadProgressBar.Value*100)).ToString() + "%";
	}
	
	/// <summary>
	/// Empty hook for subclasses, called once the bundle is loaded.
	/// </summary>
	public virtual void OnDataPreparationFinished(StageData stageData, bool asWorldDownload)
	{
	}
}
