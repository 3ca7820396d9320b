using System;
using System.IO;
using System.Net;
using System.Threading;
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.utils;

namespace evranex.com.magic.model
{
    /// <summary>
    /// Downloads a file on a worker thread, reporting progress and completion. Completions of all downloads
    /// are raised one at a time, never on the caller's thread.
    /// </summary>
    public class DownloadFileAsyncExtended
    {
        private const int BUFFER_SIZE = 8192;
        private static readonly object _objCompletionLock = new object();
        private HttpWebRequest _objRequest;
        private bool _bCancelled;

        public event EventHandler<FileDownloadProgressChangedEventArgs> DownloadProgressChanged;
        public event EventHandler<FileDownloadCompletedEventArgs> DownloadCompleted;

        /// <summary>
        /// Starts downloading strURL to strPath. bResume appends to a partly downloaded file the rest
        /// that the server sends for its range (a whole file sent instead replaces it);
        /// else bOverwrite replaces an existing file, and without it an existing file is an error.
        /// </summary>
        public void DowloadFileAsync(string strURL, string strPath, object objUserToken, bool bResume, bool bOverwrite)
        {
            _bCancelled = false;
            ThreadPool.QueueUserWorkItem(state =>
            {
                Exception objError = null;
                try
                {
                    Download(strURL, strPath, objUserToken, bResume, bOverwrite);
                }
                catch (Exception e)
                {
                    objError = e;
                    HandleException.ExceptionLogging(Config.LogFile, "DownloadFileAsyncExtended :: DowloadFileAsync() " + e.Message, e.StackTrace, Config.WriteLog);
                }
                lock (_objCompletionLock)
                {
                    EventHandler<FileDownloadCompletedEventArgs> handler = DownloadCompleted;
                    if (handler != null)
                    {
                        handler(this, new FileDownloadCompletedEventArgs { userToken = objUserToken, ErrorMessage = objError });
                    }
                }
            });
        }

        public void CancelAsync()
        {
            _bCancelled = true;
            HttpWebRequest objRequest = _objRequest;
            if (objRequest != null)
            {
                objRequest.Abort();
            }
        }

        private void Download(string strURL, string strPath, object objUserToken, bool bResume, bool bOverwrite)
        {
            long lExisting = bResume && File.Exists(strPath) ? new FileInfo(strPath).Length : 0;
            _objRequest = (HttpWebRequest)WebRequest.Create(strURL);
            if (lExisting > 0)
            {
                _objRequest.AddRange(lExisting);
            }
            using (WebResponse objResponse = _objRequest.GetResponse())
            {
                if (((HttpWebResponse)objResponse).StatusCode != HttpStatusCode.PartialContent)
                {
                    // the server ignored the range and sends the whole file, which replaces the part
                    lExisting = 0;
                }
                using (Stream objInput = objResponse.GetResponseStream())
                using (FileStream objOutput = new FileStream(strPath, lExisting > 0 ? FileMode.Append : (bResume || bOverwrite ? FileMode.Create : FileMode.CreateNew)))
                {
                    long lTotal = lExisting + objResponse.ContentLength;
                    long lReceived = lExisting;
                    byte[] arrBuffer = new byte[BUFFER_SIZE];
                    int iRead;
                    while (!_bCancelled && (iRead = objInput.Read(arrBuffer, 0, arrBuffer.Length)) > 0)
                    {
                        objOutput.Write(arrBuffer, 0, iRead);
                        lReceived += iRead;
                        EventHandler<FileDownloadProgressChangedEventArgs> handler = DownloadProgressChanged;
                        if (handler != null)
                        {
                            handler(this, new FileDownloadProgressChangedEventArgs { userToken = objUserToken, TotalBytesToReceive = lTotal, BytesReceived = lReceived });
                        }
                    }
                }
            }
            if (_bCancelled)
            {
                throw new OperationCanceledException("Download cancelled: " + strURL);
            }
        }
    }
}
