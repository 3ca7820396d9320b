/*
 * ServiceManager is a single process-wide instance that forwards event subscriptions to its
 * handler delegates and reacts when the network comes back by raising a content-theme check 40
 * seconds later. It sorts a comma-separated list of product IDs against the local database and
 * thumbnail files, then downloads grid thumbnails for products that are not yet stored. Below the
 * packet size it starts every download at once; above it, it starts one download per call and
 * finishes by clearing the lists and raising completion. Every web client it starts is tracked so
 * that a global timeout can cancel them all. Errors reach subscribers on the UI dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;

using evranex.com.magic.vo;
using evranex.com.utils;
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.magic.constants;
using System.Data;
using Newtonsoft.Json;
using evranex.com.magic.enums;
using System.Net.NetworkInformation;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        private string _strSysDate = string.Empty;
        /// <summary>
        /// Download queue keyed by product ID: StartDownload and DownloadProductsInPackets walk it
        /// by index, and DownloadGridThumbnailImage looks up each product's GridImagePath by key.
        /// </summary>
        private List<KeyValuePair<string, Product>> _lstProducts = new List<KeyValuePair<string, Product>>();
        /// <summary>
        /// While this list holds any entry, SendSynchronizeCompleteEvent returns without raising
        /// the completion event.
        /// </summary>
        private List<KeyValuePair<string, Product>> _lstThumbnailUpdate = new List<KeyValuePair<string, Product>>();
        /// <summary>
        /// StartAsynchronousDownload adds every client it creates here, and onGlobalTimeout cancels
        /// and clears them.
        /// </summary>
        private List<DownloadFileAsyncExtended> _objWebClients = new List<DownloadFileAsyncExtended>();

#region EVENTS

        /// <summary>
        /// Each event below uses custom add/remove accessors that combine into a delegate field, so
        /// code that raises an event invokes that field directly.
        /// </summary>
        public event EventHandler<RestServiceResponseEventArgs> GetAssessmentAssignmentCountResponseReceived
        {
            add { assessmentAssignmentCountHandler += value; }
            remove { assessmentAssignmentCountHandler -= value; }
        }

        public event EventHandler<RestServiceResponseEventArgs> ForgetPasswordResponseReceived
        {
            add { forgetPasswordHandler += value; }
            remove { forgetPasswordHandler -= value; }
        }

        public event EventHandler<RestServiceResponseEventArgs> OnProductResourcesInfoReceived
        {
            add { productResourcesHandler += value; }
            remove { productResourcesHandler -= value; }
        }

        public event EventHandler<RestServiceResponseEventArgs> OnProductResourcesSubmitToTeacherInfoReceived
        {
            add { productResourcesSubmitToTeacherHandler += value; }
            remove { productResourcesSubmitToTeacherHandler -= value; }
        }

        public event EventHandler<RestServiceResponseEventArgs> OnProducteResoureceDelete
        {
            add { deleteProductResourceHandler += value; }
            remove { deleteProductResourceHandler -= value; }
        }

        public event EventHandler<RestServiceResponseEventArgs> OnFilterInfoFetched
        {
            add { filterInfoFetchedHandler += value; }
            remove { filterInfoFetchedHandler -= value; }
        }

        public event EventHandler<RestServiceResponseEventArgs> OnValidateTokenResponseReceived
        {
            add { validateTokenHandler += value; }
            remove { validateTokenHandler -= value; }
        }

        public event EventHandler<RestServiceResponseEventArgs> OnExternalLinkResponseReceived
        {
            add { externalLinkHandler += value; }
            remove { externalLinkHandler -= value; }
        }

        public event EventHandler<RestServiceResponseEventArgs> OnAnalyticsBookReadStatusReceived
        {
            add { analyticsBookReadStatusHandler += value; }
            remove { analyticsBookReadStatusHandler -= value; }
        }

        public event EventHandler<RestServiceResponseEventArgs> OnAnalyticsDetailsReceived
        {
            add { analyticsDetailsHandler += value; }
            remove { analyticsDetailsHandler -= value; }
        }


        public event EventHandler<RestServiceResponseEventArgs> OnTenantDomainConfigInfoReceived
        {
            add { tenantDomainConfigInfoHandler += value; }
            remove { tenantDomainConfigInfoHandler -= value; }
        }

        public event EventHandler<RestServiceResponseEventArgs> OnTenantModuleConfigInfoReceived
        {
            add { tenantModuleConfigInfoHandler += value; }
            remove { tenantModuleConfigInfoHandler -= value; }
        }
        /// <summary>
        /// CheckNow raises this event with a null sender and null EventArgs, so subscribers must
        /// not dereference either argument.
        /// </summary>
        public event EventHandler CheckForContentThemeDownload
        {
            add { contentThemeDownloadHandler += value; }
            remove { contentThemeDownloadHandler -= value; }
        }

        #endregion
#region Constructor

        /// <summary>
        /// The constructor throws if an instance already exists, so the NetworkAvailabilityChanged
        /// subscription is made only once per instance.
        /// </summary>
        private ServiceManager()
        {
            if (_objInstance != null)
            {
                throw new InvalidOperationException("ServiceManager can only be instantiated once");
            }
            _objInstance = this;
            NetworkChange.NetworkAvailabilityChanged += new NetworkAvailabilityChangedEventHandler(NetworkChange_NetworkAvailabilityChanged);
        }

       #endregion
#region Public Methods

        /// <summary>
        /// Creates the instance lazily on first access; the constructor itself assigns
        /// _objInstance, so the getter's assignment stores the same reference.
        /// </summary>
        public static ServiceManager Instance
        {
            get
            {
                if (_objInstance == null)
                {
                    _objInstance = new ServiceManager();
                }
                return _objInstance;
            }
        }

        public bool Syncing { get; set; }

        /// <summary>
        /// To Cancle All kind of request 
        /// </summary>
        void onGlobalTimeout(object sender, EventArgs e)
        {
            // Cancels every tracked download and skips null entries, then empties the list so the
            // next timeout does not cancel the same clients again.
            foreach (DownloadFileAsyncExtended objWeb in _objWebClients)
            {
                if (objWeb != null)
                {
                    objWeb.CancelAsync();
                }
            }
            _objWebClients.Clear();
        }

#endregion
#region Private Methods

        /// <summary>
        /// Network availability changed event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            try
            {
                // The availability flag is updated on every change, but only a change to available
                // schedules the delayed content-theme check.
                evranex.com.utils.Network.IsAvailable = e.IsAvailable;
                if (evranex.com.utils.Network.IsAvailable)
                {
                    InvokeEventNow();
                }
            }
            catch (Exception exc)
            {
                // Failures are logged with a method prefix and swallowed, so a handler error
                // cannot escape onto the network event's thread.
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager ==> NetworkChange_NetworkAvailabilityChanged() " + exc.Message, exc.StackTrace, Config.WriteLog);
            }
        }

        private void InvokeEventNow()
        {   
            // The DispatcherTimer is created inside Dispatcher.Invoke so it belongs to the UI
            // thread and its Tick runs there; each call makes a new timer, so two availability
            // events within 40 seconds give two raises.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                var dt = new DispatcherTimer();
                dt.Tick += CheckNow;
                dt.Interval = new TimeSpan(0,0,40);
                dt.Start();
            }));
        }

        private void CheckNow(object sender, EventArgs e)
        {
            // The timer is stopped and unhooked on its first tick, which makes it one-shot.
            var objTimer = (DispatcherTimer)sender;
            objTimer.Stop();
            objTimer.Tick -= CheckNow;
            contentThemeDownloadHandler?.Invoke(null, null);
        }

        /// <summary>
        /// Remove duplicated data from comma separated string.
        /// </summary>
        /// <param name="strIDs"></param>
        private void FilterOutDownloadedProducts(string strIDs)
        {
            // Splits the IDs into found and not found: an ID counts as found only if it has a
            // product row and its PNG thumbnail exists. For example, with "3,7,9", rows for 3 and
            // 7, and no file for 7, 3 is appended to _strDownloadedProducts and
            // _strUndownloadedProducts becomes "7,9". Only the undownloaded list is reset here, so
            // the downloaded list keeps growing across calls.
            _strUndownloadedProducts = string.Empty;
            DataSet dsProducts = DatabaseManager.Instance.FetchAllProducts();
            int[] iProductIdArr = new int[dsProducts.Tables["products"].Rows.Count];
            bool bProductFound = false;
            int i, j;
            // The IDs are not trimmed, so " 7" does not match a row "7"; an empty input gives one
            // empty ID.
            string[] strIDArray = strIDs.Split(',');
            DataTable dtProducts = dsProducts.Tables["products"];
            DataRowCollection drcProducts = dtProducts.Rows;
            for (j = 0; j < strIDArray.Length; j++)
            {
                bProductFound = false;
                for (i = 0; i < drcProducts.Count; i++)
                {
                    // This is an exact ordinal string match against the row's productId, and the
                    // first matching row wins.
                    string strProductID = drcProducts[i]["productId"].ToString();
                    if (strProductID.Equals(strIDArray[j]))
                    {
                        iProductIdArr[i] = Convert.ToInt32(strProductID);
                        bProductFound = true;
                        break;
                    }
                }
                // The expected thumbnail file is GridThumbnailPath + ID + ".png".
                string path = Config.GridThumbnailPath + strIDArray[j] + CommonUtil.ConcatenateString(".", "png");
                if (!File.Exists(path))
                {
                    try
                    {
                        // With no thumbnail on disk, the product row is deleted so the product is
                        // fetched again; a non-numeric ID makes Parse throw, the empty catch
                        // swallows that, and the ID is still marked as not found.
                        DatabaseManager.Instance.DeleteProduct(Int32.Parse(strIDArray[j]));
                    }
                    catch
                    {
                    }
                    bProductFound = false;
                }
                // Builds a comma-joined list: the first ID stands alone, and later ones get a
                // leading comma.
                if (bProductFound && string.IsNullOrEmpty(_strDownloadedProducts))
                {
                    _strDownloadedProducts = strIDArray[j];
                }
                else if (bProductFound && !string.IsNullOrEmpty(_strDownloadedProducts))
                {
                    _strDownloadedProducts = _strDownloadedProducts + "," + strIDArray[j];
                }
                if (bProductFound == false)
                {
                    if (_strUndownloadedProducts == string.Empty)
                    {
                        _strUndownloadedProducts = strIDArray[j];
                    }
                    else if (_strUndownloadedProducts != string.Empty)
                    {
                        _strUndownloadedProducts = _strUndownloadedProducts + "," + strIDArray[j];
                    }
                }
            }
        }

        private void SendServiceError(int iServiceErrorCode)
        {
            // The overloads fill in defaults: a numeric code alone shows a popup and passes an
            // empty string error code.
            SendServiceError(iServiceErrorCode, true);
        }

        private void SendServiceError(int iServiceErrorCode, bool bDisplayPopup)
        {
            SendServiceError(iServiceErrorCode, string.Empty, bDisplayPopup);
        }

        /// <summary>
        /// To Show Alert.
        /// </summary>
        /// <param name="iServiceErrorCode"></param>
        /// <param name="strErrorCode"></param>
        /// <param name="bDisplayPopup"></param>
        private void SendServiceError(int iServiceErrorCode, string strErrorCode, bool bDisplayPopup)
        {
            try
            {
                // Dispatcher.Invoke runs the handler on the UI thread and blocks until it returns.
                // The message is built from the numeric code, the string code and the current user
                // type. Any exception, including one thrown by a subscriber, is swallowed.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    EventHandler<SynchronizeErrorEventArgs> handler = synchronizeErrorHandler;
                    if (handler != null)
                    {
                        SynchronizeErrorEventArgs objEventArgs = new SynchronizeErrorEventArgs();
                        objEventArgs.Message = Errors.GetMessage(iServiceErrorCode, strErrorCode, _objUserType);
                        objEventArgs.DisplayPopup = bDisplayPopup;
                        handler(this, objEventArgs);
                    }
                }));
            }
            catch
            {

            }
        }

        /// <summary>
        /// Removed duplicated data from comma separated strings and call to function to Download thumbnail images.
        /// </summary>
        /// <param name="strIDs"></param>
        /// <param name="strUserName"></param>
        private void GetThumbnailIdsToDownload(string strIDs, string strUserName)
        {
            // FilterOutDownloadedProducts runs outside the try, so exceptions from it reach the
            // caller rather than the log.
            HideLogInScreen();
            FilterOutDownloadedProducts(strIDs);
            try
            {
                // The array is reset first, so it stays null when every ID was found.
                _arrThumbnailsToDownload = null;
                if (_strUndownloadedProducts != string.Empty)
                {
                    _arrThumbnailsToDownload = _strUndownloadedProducts.Split(',');
                }
                if (_arrThumbnailsToDownload != null)
                {
                    // Removes repeated IDs, so "5,5,8" becomes ["5","8"].
                    _arrThumbnailsToDownload = _arrThumbnailsToDownload.Distinct().ToArray();
                }
                // ProcessProductIDs receives the full original ID string, not the filtered array.
                ProcessProductIDs(strIDs, strUserName, 0);
            }
            catch (Exception exc)
            {
                HandleException.ExceptionLogging(Config.LogFile, "GetThumbnailIdsToDownload() " + exc.Message, exc.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// To download thumbnail images package by package or one by one based of the packet size
        /// </summary>
        private void StartDownload()
        {
            // Example: with a packet size of 10, 25 products take the sequential path, while 10
            // products start ten concurrent downloads.
            if (_lstProducts.Count > Config.ImageDownloadPacketSize)
            {
                DownloadProductsInPackets();
            }
            else
            {
                for (int iCount = 0; iCount < _lstProducts.Count; iCount++)
                {
                    DownloadGridThumbnailImage(_lstProducts[iCount].Key);
                }
            }
        }

        /// <summary>
        /// To send the synchronized complete event after thumbnail update is complete.
        /// </summary>
        private void SendSynchronizeCompleteEvent()
        {
            // Important don't move below two lines to top.
            if (_lstThumbnailUpdate.Count > 0)
            {
                // Any pending thumbnail update suppresses the event; it is not queued, so another
                // call is needed once the update list is empty.
                return;
            }
            
            // Copying the delegate to a local first keeps an unsubscribe between the null check
            // and the call from turning the invocation into a null reference.
            EventHandler handler = synchronizeCompleteHandler;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        /// <summary>
        /// Download thumbnail images package by package. Download only package at a time.
        /// </summary>
        private void DownloadProductsInPackets()
        {
            try
            {
                // Each call starts at most one download, the one right after the count already
                // downloaded. Example: with 4 done and 25 queued, index 4 is fetched; with 25
                // done, 26 exceeds 25, so the lists are cleared and completion is raised.
                _iTotalThumbnailsToDownload = _iTotalDownloadedThumbnails + 1;
                if (_iTotalThumbnailsToDownload <= _lstProducts.Count)
                {
                    DownloadGridThumbnailImage(_lstProducts[_iTotalThumbnailsToDownload - 1].Key);
                }
                else
                {
                    ClearLists();
                    OnThumbnailsDownloadComplete();
                }
            }
            catch (Exception exc)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: DownloadProductsInPackets() " + exc.Message, exc.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Downloads a particular thumbnail having product id as strProductID.
        /// </summary>
        /// <param name="strProductID"></param>
        private void DownloadGridThumbnailImage(string strProductID)
        {
            try
            {
                // A download happens only when the product has no row in the "Products" table. A
                // product that is already stored is passed to OnProductThumbnailsDownload on the
                // UI thread without any network request.
                DataSet ds = DatabaseManager.Instance.FetchProductInfo(strProductID);
                if (ds.Tables["Products"].Rows.Count <= 0)
                {
                    
                    string strFileOut = Config.GridThumbnailPath + strProductID + CommonUtil.ConcatenateString(".", "png");
                    string strThumbnailpath = string.Empty;
                    // Drops the trailing separator to give a directory path, so
                    // "C:\data\ThumbNails\" becomes "C:\data\ThumbNails"; Replace changes every
                    // occurrence, not only the last one.
                    string strfile = Config.GridThumbnailPath.Replace("\\ThumbNails\\", "\\ThumbNails");
                    if (CommonUtil.createDirectory(strfile))
                    {
                        // List.Find on a list of KeyValuePair structs returns
                        // default(KeyValuePair) when nothing matches, and its Value is null, hence
                        // the check.
                        KeyValuePair<string, Product> objthumbnailproduct = _lstProducts.Find(objKV => objKV.Key == strProductID);
                        if (objthumbnailproduct.Value != null)
                        {
                            strThumbnailpath = objthumbnailproduct.Value.GridImagePath;
                        }
                        if (!string.IsNullOrEmpty(strThumbnailpath))
                        {
                            // A stale file is deleted before the download; if the delete fails,
                            // the error is swallowed and the download still starts.
                            if (File.Exists(strFileOut))
                            {
                                try
                                {
                                    File.Delete(strFileOut);
                                }
                                catch{}
                            }
                            StartAsynchronousDownload(strThumbnailpath, strFileOut, strProductID);
                        }
                        else
                        {
                            // With no image URL, the product is still reported through
                            // OnProductThumbnailsDownload, so the flow goes on without a download.
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                            {
                                OnProductThumbnailsDownload();
                            }));
                        }
                    }
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        OnProductThumbnailsDownload();
                    }));
                }
            }
            catch (Exception exc)
            {
                // Any exception here, including a failed database lookup, is only logged and no
                // per-product callback is raised.
                HandleException.ExceptionLogging(Config.LogFile, "DownloadThumbnailImage() " + exc.Message, exc.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Download the Files asynchronously.
        /// </summary>
        /// <param name="strURL">URL of the file</param>
        /// <param name="strLocation">Location to save</param>
        /// <param name="strProductID">Product ID</param>
        /// <param name="bUpdate">Whether it is updated.</param>
        private void StartAsynchronousDownload(string strURL, string strLocation, string strProductID, bool bUpdate = false)
        {
            // bUpdate chooses the completion handler, UpdateCompleted for updates and
            // DownloadCompleted otherwise; both paths share the progress handler.
            DownloadFileAsyncExtended objWebClient = new DownloadFileAsyncExtended();
            objWebClient.DownloadProgressChanged += DownloadProgressChanged;
            if (bUpdate)
            {
                objWebClient.DownloadCompleted += UpdateCompleted;
            }
            else
            {
                objWebClient.DownloadCompleted += DownloadCompleted;
            }
            DownloadParams objDownloadParams = new DownloadParams();
            // new Uri throws UriFormatException for a relative or malformed URL, and this happens
            // before the client is tracked or started.
            objDownloadParams.Uri = new Uri(strURL);
            objDownloadParams.Path = strLocation;
            // ExtraInfo carries the product ID, so a completion handler can tell which product
            // finished.
            objDownloadParams.ExtraInfo = strProductID;

            // The client is registered before the download starts, so a global timeout that fires
            // right away can still cancel it.
            _objWebClients.Add(objWebClient);
            objWebClient.DowloadFileAsync(strURL, strLocation, objDownloadParams, false, true);
        }
        #endregion
    }
}
