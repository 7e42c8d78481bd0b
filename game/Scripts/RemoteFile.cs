/*
 * Downloads one remote file in resumable chunks over HTTP with BestHTTP. A HEAD request first
 * fetches Last-Modified and Content-Length. The Download coroutine, which requires that metadata,
 * then appends ranged chunks to the local file. After each chunk it records the remote size, the
 * modified string and the bytes saved in an ES2 history file under keys prefixed by the remote
 * URL. GetPartialBytesDownloaded checks that record against the current metadata and the local
 * file length to find the resume offset, where 0 means starting over. The mDownloadIsRunning and
 * mGettingMetadata flags reject overlapping calls. StopDownload only clears them, and the
 * coroutine and callbacks notice on their next check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using BestHTTP;
using UnityEngine;

public class RemoteFile
{
    /// <summary>
    /// Set by Download, cleared when it finishes, by StopDownload, or by the chunk callback on
    /// failure; the coroutine polls it every frame to know when to stop.
    /// </summary>
    protected bool                       mDownloadIsRunning;
    /// <summary>
    /// True between DownloadMetaData and its callback; once cleared, a late HEAD response is
    /// ignored.
    /// </summary>
    protected bool                       mGettingMetadata;
    protected HTTPRequest                mDownloadReq; // check if not null to get download progress
    /// <summary>
    /// Running count of bytes appended to the local file; it starts at the resume offset.
    /// </summary>
    protected long                       mTotalBytesDownloaded; // in bytes
    protected string                     mRemoteFile;
    protected string                     mLocalFile;
    /// <summary>
    /// The ES2 file holding the per-URL download record used to resume.
    /// </summary>
    protected string                     mLocalDownloadHistoryFile;
    protected DateTime                   mRemoteLastModified;
    protected DateTime                   mLocalLastModified;
    /// <summary>
    /// Kept as the raw header text so it can be compared exactly with the string stored in the
    /// download history.
    /// </summary>
    protected string                     mRemoteLastModifiedStr;
    /// <summary>
    /// Parsed from Content-Length; when the header is missing it stays 0 and the Download loop
    /// never runs.
    /// </summary>
    protected long                       mRemoteFileSize; // in bytes
    protected bool                       mHadError; // Reset each time you call Reconfigure
    protected bool                       mMetaDataRecieved;
    /// <summary>
    /// One-shot callback, cleared right after it is invoked.
    /// </summary>
    protected System.Action<bool>        onMetaDataRecieveCompleteDelegate;
    protected System.Action<float>       onDownloadProgressDelegate;
    /// <summary>
    /// True while a single chunk request is outstanding; the chunk callback clears it so the
    /// Download loop can issue the next range.
    /// </summary>
    bool                                 HTTPReqIsRunning;


    /// <summary>
    /// With the default autoRetrieveMetaData, construction immediately starts the HEAD request.
    /// </summary>
    public RemoteFile(string remoteFile, string localFile, string downloadHistoryFileName, bool autoRetrieveMetaData = true)
    {
        Reconfigure(remoteFile, localFile, downloadHistoryFileName, autoRetrieveMetaData);
    }

    public bool IsMetadataReady
    {
        get
        {
            return (mMetaDataRecieved && !mHadError);
        }
    }

    /// <summary>
    /// A missing local file always counts as outdated. Otherwise the resumable byte count must
    /// equal the remote size. For example, with a remote size of 1000, a history of 1000 bytes and
    /// a 1000-byte file, the file is not outdated.
    /// </summary>
    public bool IsOutdated
    {
        get
        {
            if (File.Exists(mLocalFile))
            {
                if (!IsMetadataReady)
                {
                    return false; // must be done to validate the actual remote file is the one we have
                }
                return (GetPartialBytesDownloaded() != mRemoteFileSize);
            }

            return true;
        }
    }

    // Returns: If the repurposing was successful. False if it did nothing because of a requirement that was not met
    public bool Reconfigure(string remoteFile, string localFile, string downloadHistoryFileName, bool autoRetrieveMetaData = true)
    {
        // While a download or HEAD request is in flight, nothing is changed and false is returned.
        if (mDownloadIsRunning || mGettingMetadata)
        {
            return false;
        }

        mDownloadIsRunning = false;
        mGettingMetadata = false;
        mDownloadReq = null;
        mTotalBytesDownloaded = 0;
        mRemoteLastModifiedStr = null;
        mRemoteFileSize = 0;
        mHadError = false;
        mMetaDataRecieved = false;
        onMetaDataRecieveCompleteDelegate = null;
        onDownloadProgressDelegate = null;
        mRemoteFile = remoteFile;
        mLocalFile = localFile;
        mLocalDownloadHistoryFile = downloadHistoryFileName;
        // When the local file does not exist, mLocalLastModified keeps whatever value it had
        // before.
        if (File.Exists(mLocalFile))
        {
            mLocalLastModified = File.GetLastWriteTime(mLocalFile);
        }

        if (autoRetrieveMetaData)
        {
            DownloadMetaData(null);
        }
        return true;
    }

    /// <summary>
    /// Handles the HEAD response and records size and modification time, or marks an error; either
    /// way the completion callback is fired once.
    /// </summary>
    void OnMetaDataRecieved(HTTPRequest arg1, HTTPResponse arg2)
    {
        // A response arriving after StopDownload cleared the flag is dropped, and the completion
        // callback is not invoked.
        if (!mGettingMetadata)
        {
            return;
        }

        mGettingMetadata = false;

        // A null response means no reply arrived at all and is treated as an error.
        if (arg2 == null)
        {
            mHadError = true;
            mMetaDataRecieved = false;
        }
        else if (arg2.IsSuccess)
        {
            string remoteLastModified = arg2.HasHeader("Last-Modified") ? arg2.GetHeaderValues("last-modified")[0]     : string.Empty;
            string remoteLength       = arg2.HasHeader("Content-Length") ? arg2.GetHeaderValues("content-length")[0] : string.Empty;

            mRemoteLastModifiedStr = remoteLastModified;
            // When a header is absent its string is empty, so the TryParse calls leave
            // DateTime.MinValue and 0.
            DateTime.TryParse(remoteLastModified, out mRemoteLastModified);
            long.TryParse(remoteLength, out mRemoteFileSize);
            mMetaDataRecieved = true;
            mHadError = false;
        }
        else
        {
            mHadError = true;
            mMetaDataRecieved = false;
        }

        if (onMetaDataRecieveCompleteDelegate != null)
        {
            onMetaDataRecieveCompleteDelegate.Invoke(mMetaDataRecieved);
            onMetaDataRecieveCompleteDelegate = null;
        }
    }

    /// <summary>
    /// A call made while a HEAD request is pending returns at once, and its onComplete is not
    /// registered, so only the first caller is notified.
    /// </summary>
    public void DownloadMetaData(System.Action<bool> onComplete)
    {
        if (mGettingMetadata)
        {
            return; // multiple calls, ignore
        }

        mGettingMetadata = true;
        onMetaDataRecieveCompleteDelegate = onComplete;
        try
        {
            HTTPRequest req = new HTTPRequest(
                              new System.Uri(mRemoteFile),
                              HTTPMethods.Head,
                              OnMetaDataRecieved);

            req.Send();
        }
        catch (System.Exception)
        {
            mMetaDataRecieved = false;
            mHadError = true;
        }
    }

    public bool IsDownloading()
    {
        return mDownloadIsRunning;
    }

    /// <summary>
    /// Only clears the flags and aborts no request; the Download coroutine exits on its next frame
    /// check, and pending callbacks are ignored.
    /// </summary>
    public void StopDownload()
    {
        if (mGettingMetadata)
        {
            mGettingMetadata = false;
        }
        if (mDownloadIsRunning)
        {
            mDownloadIsRunning = false;
        }
    }

    public float GetPartialDownloadProgress()
    {
        // This is float division, so when mRemoteFileSize is 0 and no bytes are counted the result
        // is NaN rather than an exception.
        return (float)GetPartialBytesDownloaded() / (float)mRemoteFileSize;
    }

    // if this returns true, you probably don't want to display completion status
    public bool IsDownloadedFilePartialFile()
    {
        ES2Settings downloadHistorySettings = new ES2Settings();
        downloadHistorySettings.saveLocation = ES2Settings.SaveLocation.File;
        if (ES2.Exists(mLocalDownloadHistoryFile, downloadHistorySettings))
        {
            bool result = false;
            ES2Reader reader = ES2Reader.Create(@mLocalDownloadHistoryFile, downloadHistorySettings);

            long bytesSaved = -1;
            if (reader.TagExists(mRemoteFile + "_bytesSaved"))
            {
                bytesSaved = reader.Read<long>(mRemoteFile + "_bytesSaved");

            }
            else
            {
                result = true;
            }

            long rfsize = -1;
            if (reader.TagExists(mRemoteFile + "_mRemoteFileSize"))
            {
                rfsize = reader.Read<long>(mRemoteFile + "_mRemoteFileSize");
            }
            else
            {
                result = true;
            }

            // -1 is used when the file is missing so it can never match a recorded size.
            long actualBytesPresentInFile = File.Exists(mLocalFile) ? new FileInfo(mLocalFile).Length : -1;

            if (!File.Exists(mLocalFile) ||
                actualBytesPresentInFile != rfsize ||
                bytesSaved != rfsize)
            {
                result = true;
            }

            reader.Dispose();

            return result;
        }

        return true;
    }

    /// <summary>
    /// Returns the offset to resume from. It is the recorded bytes saved, but only when the
    /// recorded size and date both match the current metadata and the local file is exactly that
    /// long. For example, 524288 recorded bytes with a 524288-byte file resume there, while a
    /// 524000-byte file returns 0 and the download restarts.
    /// </summary>
    public long GetPartialBytesDownloaded()
    {
        if (!IsMetadataReady)
        {
            return 0;
        }

        ES2Settings downloadHistorySettings = new ES2Settings();
        downloadHistorySettings.saveLocation = ES2Settings.SaveLocation.File;
        if (ES2.Exists(mLocalDownloadHistoryFile, downloadHistorySettings))
        {
            
            ES2Reader reader = ES2Reader.Create(@mLocalDownloadHistoryFile, downloadHistorySettings);


            // check remote file size
            bool bfileMatchOk = true;
            long fsize = 0;
            if (reader.TagExists(mRemoteFile + "_mRemoteFileSize"))
            {
                long rfsize = reader.Read<long>(mRemoteFile + "_mRemoteFileSize");
                if (rfsize != this.mRemoteFileSize)
                {
                    bfileMatchOk = false;
                }
            }
            else
            {
                bfileMatchOk = false;
            }

            // check remote date
            if (reader.TagExists(mRemoteFile + "_mRemoteFileDate"))
            {
                string rdate = reader.Read<string>(mRemoteFile + "_mRemoteFileDate");
                if (rdate != this.mRemoteLastModifiedStr)
                {
                    bfileMatchOk = false;
                }
            }
            else
            {
                bfileMatchOk = false;
            }

            // ammount of bytes we downloaded is out tally
            if (bfileMatchOk)
            {
                // Read only after both checks passed, so a record for a different remote version
                // is never resumed.
                fsize = reader.Read<long>(mRemoteFile + "_bytesSaved");
            }

            // now lets check byte size on file...
            if (File.Exists(mLocalFile))
            {
                long realBytes = new FileInfo(mLocalFile).Length;
                // A local file whose length disagrees with the record, for example one changed
                // elsewhere, forces a full restart.
                if (realBytes != fsize)
                {
                    fsize = 0;
                }
            }
            else
            {
                fsize = 0;
            }


            reader.Dispose();

            return fsize;
        }

        return 0;
        
    }
    /// <summary>
    /// A coroutine that returns without doing anything when metadata is not ready or a download is
    /// already running. It reports progress 1 immediately when the local copy is already current.
    /// </summary>
    public IEnumerator Download(System.Action<float> onDownloadProgress = null)
    {
        if (!IsMetadataReady)
        {
            yield break;
        }

        if (mDownloadIsRunning) // multiple calls, ignore
        {
            yield break;
        }

        if (!IsOutdated) // local file is up to date
        {
            if (onDownloadProgress != null)
            {
                onDownloadProgress.Invoke(1);
            }
            yield break;
        }
        mDownloadIsRunning = true;

        long rangeHeaderStart = GetPartialBytesDownloaded();

        // An offset of 0 means a fresh start, so any existing local file is removed before
        // appending begins.
        if (rangeHeaderStart == 0)
        {
            // Download from the start, Delete current local file.
            try
            {
                if (File.Exists(mLocalFile))
                {
                    File.Delete(mLocalFile);
                }
            }
            catch (System.Exception exc)
            {
                Debug.LogWarning("<color=red>Could not delete local file</color>");
                Debug.LogError(exc);
            }
            // Waits frame by frame until the file is gone, giving up if the download is stopped
            // meanwhile.
            while (File.Exists(mLocalFile))
            {
                if (!mDownloadIsRunning)
                {
                    yield break;
                }
                yield return null;
            }
        }

        mTotalBytesDownloaded = rangeHeaderStart;
        ES2Settings downloadHistorySettings = new ES2Settings();
        downloadHistorySettings.saveLocation = ES2Settings.SaveLocation.File;
        // The record is written before the first request, so an interruption before any chunk
        // still leaves a consistent record with zero bytes saved.
        ES2Writer downloadHistory = ES2Writer.Create(@mLocalDownloadHistoryFile, downloadHistorySettings);
        downloadHistory.Write<long>(mRemoteFileSize,         mRemoteFile + "_mRemoteFileSize");
        downloadHistory.Write<string>(mRemoteLastModifiedStr,mRemoteFile + "_mRemoteFileDate");
        downloadHistory.Write<long>(mTotalBytesDownloaded,   mRemoteFile + "_bytesSaved");
        downloadHistory.Save();
        downloadHistory.Dispose();

        onDownloadProgressDelegate = onDownloadProgress;

        // Each iteration requests one range and waits for its callback, which appends the data and
        // advances mTotalBytesDownloaded. A failed chunk clears mDownloadIsRunning and the wait
        // loop exits.
        while (mTotalBytesDownloaded < mRemoteFileSize)
        {
            HTTPReqIsRunning = true;
            // Create request with callback
            mDownloadReq = new HTTPRequest(
                            new System.Uri(mRemoteFile),
                            OnFileChunkDownloaded); // Action<HTTPRequest, HTTPResponse>

            mDownloadReq.UseStreaming = true;
            mDownloadReq.StreamFragmentSize = 1024 * 512; // write every 512KB

            mDownloadReq.DisableCache = true;
            // Requests the range from the current offset up to the offset plus one fragment size.
            mDownloadReq.SetRangeHeader((int)mTotalBytesDownloaded , (int)mTotalBytesDownloaded + mDownloadReq.StreamFragmentSize);

            mDownloadReq.Send();


            // Polls once per frame until OnFileChunkDownloaded clears HTTPReqIsRunning.
            while (HTTPReqIsRunning)
            {
                yield return null;
                // Stopped mid-chunk: clears per-request state and exits; the history already holds
                // the bytes written so far, so a later Download can resume.
                if (!mDownloadIsRunning)
                {
                    mLocalLastModified = mRemoteLastModified;
                    mDownloadReq = null;
                    HTTPReqIsRunning = false;
                    onDownloadProgressDelegate = null;
                    yield break;
                }
            }
        }
        // Normal completion clears all download state and the running flag so another download can
        // start.
        mLocalLastModified = mRemoteLastModified;
        mDownloadReq = null;
        HTTPReqIsRunning = false;
        onDownloadProgressDelegate = null;
        mDownloadIsRunning = false;

    }

    void OnFileChunkDownloaded(HTTPRequest req, HTTPResponse resp)
    {
        // mDownloadReq is set to null when the coroutine stops, so callbacks from abandoned
        // requests no longer match and are ignored.
        if (req != mDownloadReq)
        {
            return;
        }

        HTTPReqIsRunning = false;

        // Once bytes exist locally, only a 206 partial response is accepted, because a full
        // response would restart from byte 0 and appending it would duplicate data. On the first
        // chunk a plain success is also allowed.
        if (resp == null || !resp.IsSuccess || (resp.StatusCode != 206 && mTotalBytesDownloaded > 0))
        {
            mDownloadIsRunning = false;
            return;
        }

        // Fragments are appended in the order received; FileMode.Append creates the file if it
        // does not exist yet.
        List<byte[]> frags = resp.GetStreamedFragments();

        // Write out the downloaded data to a file:
        using (FileStream fs = new FileStream(mLocalFile, FileMode.Append))
        {
            foreach (byte[] data in frags)
            {
                mTotalBytesDownloaded += data.Length;
                fs.Write(data, 0, data.Length);
            }    
        }

        if (onDownloadProgressDelegate != null)
        {
            float progress = (float)((float)mTotalBytesDownloaded / (float)mRemoteFileSize);

            // Forces exactly 1.0 when the byte counts match, so completion never reports slightly
            // below 1 through float rounding.
            if (mTotalBytesDownloaded == mRemoteFileSize)
            {
                progress = 1.0f;
            }
            Debug.Log("Progress. Total downloaded so far: " + mTotalBytesDownloaded + " total Size: " + mRemoteFileSize + " percent : " + progress);

            onDownloadProgressDelegate.Invoke(progress);
        }

        // The record is rewritten after every chunk so bytesSaved always matches the local file
        // length for resuming.
        ES2Settings downloadHistorySettings = new ES2Settings();
        downloadHistorySettings.saveLocation = ES2Settings.SaveLocation.File;
        ES2Writer downloadHistory = ES2Writer.Create(@mLocalDownloadHistoryFile, downloadHistorySettings);
        downloadHistory.Write<long>(mRemoteFileSize, mRemoteFile + "_mRemoteFileSize");
        downloadHistory.Write<string>(mRemoteLastModifiedStr, mRemoteFile + "_mRemoteFileDate");
        downloadHistory.Write<long>(mTotalBytesDownloaded, mRemoteFile + "_bytesSaved");
        downloadHistory.Save();
        downloadHistory.Dispose();
    }
}
