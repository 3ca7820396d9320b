/*
 * Builds request URLs for analytics, app-version, configuration, resource and tool endpoints, then
 * hands each one to GetResponseFromRESTServices, or to GetResponseFromRESTServicesWithPostData for
 * POST bodies, together with a callback that receives the reply. Several methods check
 * Network.IsAvailable first and do nothing when it is false, so their callback is never invoked.
 * Every method wraps its work in a try/catch that logs the message and stack trace to
 * Config.LogFile through HandleException and does not rethrow. Callbacks are either supplied by
 * the caller or built by factories such as OnResponseReceived and OnMyResourcesResponseReceived.
 */
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.utils;
using System;
using System.Windows;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        /// <summary>
        /// The caller supplies the full URL, and there is no connectivity check here. The callback
        /// is obtained by passing the analyticsBookReadStatusHandler field through
        /// OnResponseReceived.
        /// </summary>
        public void GetAnalyticsBookReadStatusFromServer(string strURL)
        {
            try
            {
                GetResponseFromRESTServices(strURL, OnResponseReceived(analyticsBookReadStatusHandler));
            }
            catch (Exception e)
            {
                // The method-name prefix identifies which request failed in the log. Because the
                // exception is swallowed, the caller cannot tell that the request was never
                // issued.
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetAnalyticsBookReadStatusFromServer() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }
        public void GetAnalyticsDetailsFromServer(string strURL)
        {
            try
            {
                GetResponseFromRESTServices(strURL, OnResponseReceived(analyticsDetailsHandler));
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetAnalyticsDetailsFromServer() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// The request is only sent when the network is available. Otherwise the method returns
        /// silently and OnResponseReceived is never called, so callers must not wait on it
        /// unconditionally.
        /// </summary>
        public void ValidateLatestAppVersionFromServer(string strVersion, Action<Object> OnResponseReceived)
        {
            try
            {
                if (Network.IsAvailable)
                {
                    string strURL = Config.AppUpgradeURL;
                    // string.Replace swaps every occurrence of the placeholder and leaves the
                    // template unchanged if the token is absent. A null strVersion removes the
                    // [VERSION] token rather than throwing.
                    strURL = strURL.Replace("[APPID]", Config.AppID);
                    strURL = strURL.Replace("[VERSION]", strVersion);
                    GetResponseFromRESTServices(strURL, OnResponseReceived);
                }
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ValidateLatestAppVersionFromServer() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Uses Config.NucleiInfoURL unchanged, with no substitutions. When offline, nothing is
        /// sent and the callback never fires.
        /// </summary>
        public void GetNucleiInfoFromServer(Action<Object> OnResponseReceived)
        {
            try
            {
                if (Network.IsAvailable)
                {
                    GetResponseFromRESTServices(Config.NucleiInfoURL, OnResponseReceived);
                }
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetNucleiInfoFromServer() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }
        
        public void FetchReaderConfigJSON(String strToken, Action<Object> OnResponseReceived)
        {
            
            try
            {
                if (Network.IsAvailable)
                {
                    String strURL = Config.ReaderConfigURL;
                    // Both placeholders are filled before the request is sent. [DEVICE_TYPE] comes
                    // from configuration and [TOKEN] from the caller, and any unfilled token stays
                    // literally in the URL.
                    strURL = strURL.Replace("[DEVICE_TYPE]", Config.DeviceType);
                    strURL = strURL.Replace("[TOKEN]", strToken);
                    GetResponseFromRESTServices(strURL, OnResponseReceived);
                }
                
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: FetchReaderConfigJSON() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        public void FetchNucleiConfigJSON(String strUsername, Action<Object> OnResponseReceived)
        {
            try
            {
                if (Network.IsAvailable)
                {
                    // The username is appended directly as the userName query parameter after
                    // Config.DomainURL and the fixed path.
                    String strURL = Config.DomainURL + "/services/configuration/getSchoolConfig.json?userName=" + strUsername;
                    GetResponseFromRESTServices(strURL, OnResponseReceived);
                }
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: FetchNucleiConfigJSON() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        public void FetchLRSDetailsJSON(String strUserToken, Action<Object> OnResponseReceived)
        {
            try
            {
                if (Network.IsAvailable)
                {
                    // The caller's token becomes the userToken query parameter on the fixed path
                    // under Config.DomainURL.
                    String strURL = Config.DomainURL + "/api/admin/scrom/getLRSDetails.json?userToken=" + strUserToken;
                    GetResponseFromRESTServices(strURL, OnResponseReceived);
                }
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: FetchLRSDetailsJSON() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Sends strJSON as the POST body to the caller's URL. Unlike the fetch methods, there is
        /// no network check, so connectivity failures surface through the request layer or the
        /// catch below.
        /// </summary>
        public void SavePssUserNamePassword(string strURL, string strJSON, Action<Object> OnResponseReceived)
        {
            try
            {
                GetResponseFromRESTServicesWithPostData(strURL, strJSON, OnResponseReceived);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: SavePssUserNamePassword() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        public void GetuserProviderInfo(string strURL, Action<Object> OnUserProviderInfoReceived)
        {
            try
            {
                GetResponseFromRESTServices(strURL, OnUserProviderInfoReceived);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetuserProviderInfo() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        public void ValidatePssToolID(string strURL,Action<Object> OnResponseReceived)
        {
            try
            {
                GetResponseFromRESTServices(strURL, OnResponseReceived);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: ValidatePssToolID() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Sends the POST and ignores the reply. The empty callback exists because the request
        /// methods take a callback, and the caller receives no result or completion signal.
        /// </summary>
        public void UpdateServerOnDownloadComplete(string strURL, string strPostData)
        {
            try
            {
                Action<Object> OnUpdateServerOnDownload = (dynObj) =>
                {
                    //DO nothing.
                };
                GetResponseFromRESTServicesWithPostData(strURL, strPostData, OnUpdateServerOnDownload);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: UpdateServerOnDownloadComplete() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        #region My Resource REST response handler
        /// <summary>
        /// Only [TOKEN] is substituted into Config.MyResourceURL. postData and strUserName are not
        /// sent with this GET; they are carried to the response handler through the closure.
        /// </summary>
        public void GetMyResourceData(string strToken, string postData, string strUserName)
        {
            try
            {
                if (Network.IsAvailable)
                {
                    String strURL = Config.MyResourceURL;
                    strURL = strURL.Replace("[TOKEN]", strToken);
                    GetResponseFromRESTServices(strURL, OnMyResourcesResponseReceived(strToken, postData, strUserName));
                }
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetMyResourceData() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Returns a closure that captures the token, post data and username, so
        /// OnMyResourcesResponse receives them together with the parsed response.
        /// Action&lt;dynamic&gt; is the same runtime type as Action&lt;object&gt;, which lets it be
        /// returned directly.
        /// </summary>
        private Action<Object> OnMyResourcesResponseReceived(string strToken, string postData, string strUserName)
        {
            Action<dynamic> OnResponseReceived = (dynObj) =>
            {
                OnMyResourcesResponse(dynObj, strToken, postData, strUserName);
                // After the handler finishes, the thread that invoked the callback is held for
                // 5000 ms before the callback returns, so whatever delivers responses on that
                // thread is delayed by five seconds.
                System.Threading.Thread.Sleep(5000);
                return;
            };
            return OnResponseReceived;
        }
        #endregion
    }
}
