/*
 * Handles the progress and completion callbacks of asynchronous file downloads for product
 * thumbnails, the profile image and thumbnail updates. Progress events copy byte counts into the
 * DownloadParams user token. Completion handlers unhook from the client, drop it from
 * _objWebClients, find the product whose key matches ExtraInfo, and treat the file as failed when
 * the received bytes differ from the total or the total is zero. Successful product downloads
 * write filters and the product through DatabaseManager on the UI dispatcher, then feed the shared
 * counter in OnProductThumbnailsDownload, which starts the next packet or ends the sync.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Threading;

using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.magic.vo;

using utils = evranex.com.utils;

namespace evranex.com.magic.model {
    public partial class ServiceManager {

        #region Event Handlers.
        #region Download.

        /// <summary>
        /// Both the Download and Update completion handlers later compare the two byte counts
        /// stored here to decide whether the file arrived whole.
        /// </summary>
        void DownloadProgressChanged(object sender, FileDownloadProgressChangedEventArgs e) {
            try {
                // The as-cast gives null for a token of another type, so the assignments below
                // throw and the error is only logged.
                DownloadParams param = e.userToken as DownloadParams;
                param.TotalByte = e.TotalBytesToReceive;
                param.ReceivedByte = e.BytesReceived;
            }
            catch (Exception ex) {
                utils.HandleException.ExceptionLogging(Config.LogFile, "DownloadProgressChanged() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        void DownloadCompleted(object sender, FileDownloadCompletedEventArgs e) {
            KeyValuePair<string, Product> objProductInfo = new KeyValuePair<string, Product>();
            DownloadParams param = e.userToken as DownloadParams;
            try {
                DownloadFileAsyncExtended objWebClient = sender as DownloadFileAsyncExtended;
                // Unhooking lets the finished client be dropped without firing again into this
                // manager.
                objWebClient.DownloadProgressChanged -= DownloadProgressChanged;
                objWebClient.DownloadCompleted -= DownloadCompleted;

                if (_objWebClients.IndexOf(objWebClient) > -1) {
                    _objWebClients.Remove(objWebClient);
                }

                // Takes the first entry whose key equals ExtraInfo; with no match objProductInfo
                // keeps its default null Value, so nothing is stored, but the counter still
                // advances below.
                foreach (KeyValuePair<string, Product> objThumb in _lstProducts) {
                    if (objThumb.Key == param.ExtraInfo) {
                        objProductInfo = objThumb;
                        break;
                    }
                }

                // For example, 2048 of 4096 bytes, or a total of 0, counts as a failure. A product
                // thumbnail still advances the counter; the profile image event fires only if some
                // bytes arrived.
                if (param.ReceivedByte != param.TotalByte || param.TotalByte == 0) {
                    if (!param.ExtraInfo.Equals("ProfileImage")) {
                        OnProductThumbnailsDownload();
                    }
                    else {
                        if (param.ReceivedByte != 0) {
                            OnProfileImageDownloadComplete();
                        }
                    }
                    return;
                }

                if (objProductInfo.Value != null && !param.ExtraInfo.Equals("ProfileImage")) {

                    objProductInfo.Value.ModifiedDate = utils.CommonUtil.GetCurrentDateTime();

                    // Invoke blocks this callback until the database writes and the product-added
                    // event finish on the UI thread.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                        string strValue = string.Empty;
                        if (objProductInfo.Value.ListProductFilters != null) {
                            foreach (ProductFilters objFilterInfo in objProductInfo.Value.ListProductFilters) {
                                if (!string.IsNullOrEmpty(objFilterInfo.Range)) {
                                    // Each filter with a non-empty Range adds one escaped tuple
                                    // like ('id', 'name', 'range'), with a trailing comma.
                                    strValue += "('" + EscapeSqlValue(objProductInfo.Value.ID) + "', '" + EscapeSqlValue(objFilterInfo.Name) + "', '" + EscapeSqlValue(objFilterInfo.Range) + "'),";
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(strValue)) {
                            // Drops the last trailing comma so the tuples form one list.
                            DatabaseManager.Instance.InsertProductFilterInfo(strValue.Substring(0, strValue.Length - 1));
                        }

                        DatabaseManager.Instance.Add(objProductInfo.Value);

                        OnProductDataRetrieved(objProductInfo.Value);
                    }));
                }

                // Reached both after a stored product and when no product matched the key.
                if (!param.ExtraInfo.Equals("ProfileImage")) {
                    OnProductThumbnailsDownload();
                }
                else {
                    OnProfileImageDownloadComplete();
                }
            }
            catch (Exception ex) {
                // A failed handler still reports completion, so the batch counter or the profile
                // image listener is not left waiting.
                if (!param.ExtraInfo.Equals("ProfileImage")) {
                    OnProductThumbnailsDownload();
                }
                else {
                    OnProfileImageDownloadComplete();
                }
                utils.HandleException.ExceptionLogging(Config.LogFile, "DownloadCompleted() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        #endregion

        #region Update.

        void UpdateCompleted(object sender, FileDownloadCompletedEventArgs e) {
            KeyValuePair<string, Product> objProductInfo = new KeyValuePair<string, Product>();
            DownloadParams param = e.userToken as DownloadParams;
            try {
                DownloadFileAsyncExtended objWebClient = sender as DownloadFileAsyncExtended;
                objWebClient.DownloadProgressChanged -= DownloadProgressChanged;
                objWebClient.DownloadCompleted -= UpdateCompleted;

                if (_objWebClients.IndexOf(objWebClient) > -1) {
                    _objWebClients.Remove(objWebClient);
                }

                // Removing inside the foreach is followed at once by break, so the enumerator is
                // never advanced after the list changes.
                foreach (KeyValuePair<string, Product> objThumb in _lstThumbnailUpdate) {
                    if (objThumb.Key == param.ExtraInfo) {
                        objProductInfo = objThumb;
                        _lstThumbnailUpdate.Remove(objProductInfo);
                        break;
                    }
                }

                // A failed update logs the URI, or the reported error when there is one, and
                // counts toward the batch; this return skips the delayed synchronize event at the
                // end.
                if (param.ReceivedByte != param.TotalByte || param.TotalByte == 0) {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                        if (e.ErrorMessage == null) {
                            utils.HandleException.ExceptionLogging(Config.LogFile, "Error in downloading thumbnail from: " + param.Uri, string.Empty, Config.WriteLog);
                        }
                        else {
                            utils.HandleException.ExceptionLogging(Config.LogFile, "ServiceManager: DownloadCompleted() :: "+e.ErrorMessage.Message, e.ErrorMessage.StackTrace, Config.WriteLog);
                        }
                    }));
                    OnProductThumbnailsDownload();
                    return;
                }

                if (objProductInfo.Value != null) {
                    // The freshly downloaded key.png in the content folder replaces the file of
                    // the same name in the grid thumbnail folder.
                    var oldThumbnail = Config.EvraNexContent + "\\" + objProductInfo.Key + utils.CommonUtil.ConcatenateString(".", "png");
                    var newThumbnail = Config.GridThumbnailPath + objProductInfo.Key + utils.CommonUtil.ConcatenateString(".", "png");
                    try {
                        // Forces a collection and runs pending finalizers before the delete and
                        // move.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        File.Delete(newThumbnail);
                        File.Move(oldThumbnail, newThumbnail);

                        objProductInfo.Value.ModifiedDate = utils.CommonUtil.GetCurrentDateTime();

                        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => DatabaseManager.Instance.UpdateThumbnailVersion(objProductInfo.Value.ID, objProductInfo.Value.ThumbnailVersion)));
                    }
                    catch (Exception) {
                    }
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => OnProductDataRetrieved(objProductInfo.Value)));
                }
            }
            catch (Exception ex) {
                OnProductThumbnailsDownload();
                utils.HandleException.ExceptionLogging(Config.LogFile, "DownloadCompleted() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }

            // Reached after a successful update and after a caught exception; the 500 ms timer
            // delays the synchronize-complete event.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                var timer = new DispatcherTimer();
                timer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                timer.Tick += new EventHandler(SynchronizeTimerTick);
                timer.Start();
            }));
        }

        /// <summary>
        /// The timer is one-shot: its first tick unhooks and stops it, then sends the
        /// synchronize-complete event.
        /// </summary>
        void SynchronizeTimerTick(object sender, EventArgs e) {
            DispatcherTimer timer = (DispatcherTimer)sender;
            if (timer != null) {
                timer.Tick -= new EventHandler(SynchronizeTimerTick);
                timer.Stop();
            }
            SendSynchronizeCompleteEvent();
        }

        #endregion
        #endregion

        #region Private Helper Methods.

        /// <summary>
        /// For example, with 25 products and a packet target of 10, reaching 10 starts the next
        /// packet, and reaching 25 clears state and ends the sync. Offline, reaching the packet
        /// target ends the download and, unless Syncing, reports service error 12.
        /// </summary>
        void OnProductThumbnailsDownload() {
            ++_iTotalDownloadedThumbnails;
            if (utils.Network.IsAvailable) {
                if (_iTotalDownloadedThumbnails == _iTotalThumbnailsToDownload && _iTotalDownloadedThumbnails < _lstProducts.Count) {
                    DownloadProductsInPackets();
                }
                else if (_iTotalDownloadedThumbnails == _lstProducts.Count) {
                    ClearLists();
                    OnThumbnailsDownloadComplete();
                }
            }
            else {
                if (_iTotalDownloadedThumbnails == _iTotalThumbnailsToDownload) {
                    _arrThumbnailsToDownload = null;
                    OnThumbnailsDownloadComplete();
                    if (!Syncing) {
                        SendServiceError(12, "COD500: ", false);
                    }
                }
            }
        }

        /// <summary>
        /// Forgets all tracked clients and the pending thumbnail array once every product is done.
        /// </summary>
        void ClearLists() {
            _objWebClients.Clear();
            _arrThumbnailsToDownload = null;
        }

        void OnProductDataRetrieved(Product objProduct) {
            // Copying the delegate to a local first keeps the null check and the call on the same
            // handler, even if a subscriber detaches in between.
            EventHandler<ProductAddedEventArgs> handler = productAddedHandler;
            if (handler != null) {
                ProductAddedEventArgs e = new ProductAddedEventArgs() {
                    Data = objProduct
                };
                handler(this, e);
            }
        }

        void OnThumbnailsDownloadComplete() {
            // Aborts the download thread before raising the synchronize-complete event on the UI
            // thread.
            _thrdStartDownload.Abort();
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                SendSynchronizeCompleteEvent();
            }));
        }

        void OnProfileImageDownloadComplete() {
            // Raises profileImageDownloadCompleteHandler on the UI thread, whether the image
            // arrived or failed.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => {
                EventHandler handler = profileImageDownloadCompleteHandler;
                if (handler != null) {
                    handler(this, new EventArgs());
                }
            }));
        }

        #endregion
    }
}
