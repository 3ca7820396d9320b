/*
 * Turns server status codes and REST replies into events for the rest of the app.
 * OnSynchronizeFailure maps a negative code to a service error, a logout event, or both, depending
 * on the code and on whether Syncing is set. OnProductActivationResponse merges the product IDs
 * returned by the server into the shared CommonUtil._strProducts list and persists it. It then
 * either passes a leading negative code to OnSynchronizeFailure or goes on to download thumbnails.
 * OnResponseReceived wraps an event handler as an Action<dynamic> callback, and the tenant config
 * methods use that wrapper when they build their service URLs.
 */
using System;
using csecure.com.security;
using evranex.com.magic.config;
using evranex.com.magic.constants;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.magic.vo;
using evranex.com.utils;
using System.Linq;

namespace evranex.com.magic.model
{
    /// <summary>
    /// Class has methods and functions to communicate with server and get the appropriate response.
    /// </summary>
    public partial class ServiceManager
    {
        #region SYNCHRONIZE ERRORS

        /// <summary>
        /// For any exception which might generate while syncing, sending server a synchronize error.
        /// </summary>
        private void OnSynchronizeFailure(int iErrorCode)
        {
            // Copying the delegate to a local means the null check and the call use the same
            // handler, even if a listener unsubscribes between the two.
            var OnReauthenticationRequired = logOutHandler;
            // One args object is shared by every case. Each case sets Message itself, and an empty
            // Message means the error was already reported through SendServiceError.
            var reauthenticateArgs = new LogOutEventArgs();
            // Any code not listed here, including the 0 passed from the catch blocks, goes to the
            // default branch.
            switch (iErrorCode)
            {
                case -779:
                    // Both branches do the same thing: send error 4 with the COD779 prefix and
                    // raise logout with an empty message, whatever Syncing holds.
                    if (Syncing)
                    {
                        SendServiceError(4, "COD779: ", true);
                        reauthenticateArgs.Message = "";
                        if (OnReauthenticationRequired != null) OnReauthenticationRequired(this, reauthenticateArgs);
                    }
                    else {
                        SendServiceError(4, "COD779: ", true);
                        reauthenticateArgs.Message = "";
                        if (OnReauthenticationRequired != null) OnReauthenticationRequired(this, reauthenticateArgs);
                    }
                    break;
                case -780:
                    // While syncing, the error goes out through SendServiceError. Otherwise no
                    // service error is sent and the text from Errors.GetMessage rides in the
                    // logout args instead. Logout is raised in both cases.
                    if (Syncing)
                    {
                        SendServiceError(26, "COD780: ", true);
                        reauthenticateArgs.Message = "";
                    }
                    else reauthenticateArgs.Message = Errors.GetMessage(26, "COD780: ", _objUserType);
                    if (OnReauthenticationRequired != null) OnReauthenticationRequired(this, reauthenticateArgs);
                    break;
                case -781:
                    // Like -779, both branches send error 25 and raise logout, so Syncing makes no
                    // difference here.
                    if (Syncing)
                    {
                        SendServiceError(25, "COD781: ", true);
                        reauthenticateArgs.Message = "";
                        if (OnReauthenticationRequired != null) OnReauthenticationRequired(this, reauthenticateArgs);
                    }
                    else {
                        SendServiceError(25, "COD781: ", true);
                        reauthenticateArgs.Message = "";
                        if (OnReauthenticationRequired != null) OnReauthenticationRequired(this, reauthenticateArgs);
                    }
                    break;
                case -783:
                    if (Syncing)
                    {
                        SendServiceError(23, "COD783: ", true);
                        reauthenticateArgs.Message = "";
                        if (OnReauthenticationRequired != null) OnReauthenticationRequired(this, reauthenticateArgs);
                    }
                    else {
                        SendServiceError(23, "COD783: ", true);
                        reauthenticateArgs.Message = "";
                        if (OnReauthenticationRequired != null) OnReauthenticationRequired(this, reauthenticateArgs);
                    }
                    break;
                case -784:
                    // Uses the same split as -780: a service error while syncing, and a message in
                    // the logout args otherwise.
                    if (Syncing)
                    {
                        SendServiceError(28, "COD784: ", true);
                        reauthenticateArgs.Message = "";
                    }
                    else
                        reauthenticateArgs.Message = Errors.GetMessage(28, "COD784: ",
                            _objUserType);
                    if (OnReauthenticationRequired != null) OnReauthenticationRequired(this, reauthenticateArgs);
                    break;
                case -3005:
                    // Uses the same split as -780, with error 24.
                    if (Syncing)
                    {
                        SendServiceError(24, "COD3005: ", true);
                        reauthenticateArgs.Message = "";
                    }
                    else
                        reauthenticateArgs.Message = Errors.GetMessage(24, "COD3005: ",
                            _objUserType);
                    if (OnReauthenticationRequired != null) OnReauthenticationRequired(this, reauthenticateArgs);
                    break;
                case -1104:
                    // This code hides the login screen and sends error 27, whatever Syncing holds.
                    // No logout event is raised.
                    HideLogInScreen();
                    SendServiceError(27, "COD1104: ", true);
                    break;
                case -500:
                    // Only acts when not syncing; during a sync this code is dropped without any
                    // report or log.
                    if (!Syncing)
                    {
                        HideLogInScreen();
                        SendServiceError(12, "COD500: ", true);
                        HandleException.ExceptionLogging(Config.LogFile,
                            "FetchIdsFromServer() Service returned Error Code: -500", string.Empty, Config.WriteLog);
                    }
                    break;
                case -405:
                    // Handled like -500 but with the COD405 prefix. The log text still names
                    // FetchIdsFromServer.
                    if (!Syncing)
                    {
                        HideLogInScreen();
                        SendServiceError(12, "COD405: ", true);
                        HandleException.ExceptionLogging(Config.LogFile,
                            "FetchIdsFromServer() Service returned Error Code: -405", string.Empty, Config.WriteLog);
                    }
                    break;
                default:
                    // Every unlisted code gets the COD105 prefix, and the log says "Error Code: 0"
                    // whatever the real code was.
                    if (!Syncing)
                    {
                        HideLogInScreen();
                        SendServiceError(12, "COD105: ", true);
                        HandleException.ExceptionLogging(Config.LogFile,
                            "FetchIdsFromServer() Service returned Error Code: 0", string.Empty, Config.WriteLog);
                    }
                    break;
            }
        }
        
        #endregion
        
        #region SERVICE RESPONSE HANDLERS

        /// <summary>
        /// OnProductActivationResponse <see cref="OnProductActivationResponse"/>
        /// </summary>
        /// <param name="strUserName">User Name</param>
        /// <returns>Action of dynamic type</returns>
        private Action<dynamic> OnTeacherProductActivationResponse(String strUserName)
        {
            // The closure captures strUserName, so the single-argument REST callback can still
            // pass the user on to OnProductActivationResponse.
            return dynObj => OnProductActivationResponse(dynObj, strUserName);
        }

        /// <summary>
        /// Function to handle the response received for product activation call from server.
        /// </summary> 
        /// <param name="dynObj"> Server response</param>
        /// <param name="strUserName">User Name</param>
        private void OnProductActivationResponse(dynamic dynObj, String strUserName)
        {
            try
            {
                String strProductIDs = String.Empty;
                // A null or empty response skips parsing, so strProductIDs stays empty and the
                // cached list is used further down.
                if (!String.IsNullOrEmpty(Convert.ToString(dynObj)))
                {
                    strProductIDs = ParseProductActivationResponse(dynObj);
                }

                if (!String.IsNullOrEmpty(strProductIDs))
                {
                    if (String.IsNullOrEmpty(CommonUtil._strProducts))
                    {
                        CommonUtil._strProducts = strProductIDs;
                    }
                    else
                    {
                        // New IDs go in front of the cached list. For example, cache "12,34" plus
                        // response "56" gives "56,12,34". Duplicates are kept, and strProductIDs
                        // now carries the full merged list forward.
                        CommonUtil._strProducts = strProductIDs + "," + CommonUtil._strProducts;
                        strProductIDs = CommonUtil._strProducts;
                    }
                    // _strProducts was just set to a non-empty value, so this check passes at this
                    // point.
                    if (!String.IsNullOrEmpty(CommonUtil._strUserDetails) ||
                        !String.IsNullOrEmpty(CommonUtil._strProducts) ||
                        !String.IsNullOrEmpty(CommonUtil._strNotificationsResponse))
                    {
                        // Raises the save-persistent-login-data event with null sender and args.
                        EventHandler Handle = savePersistentLogInDataHandler;
                        if (Handle != null)
                        {
                            Handle(null, null);
                        }
                    }
                }
                else
                {
                    // With no new IDs, the cached list from earlier calls still drives the status
                    // check and the download.
                    strProductIDs = CommonUtil._strProducts;
                }

                if (!String.IsNullOrEmpty(strProductIDs))
                {
                    // The server signals an error by putting a number first in the list. For
                    // example, "-780" parses to -780, which is negative, so
                    // OnSynchronizeFailure(-780) runs. "12,34" parses to 12 and goes on to
                    // download, and a non-numeric first entry also goes on to download.
                    String strStatusCd = strProductIDs.Split(',').ToList().FirstOrDefault();
                    int iStatusCd;
                    if (int.TryParse(strStatusCd, out iStatusCd) && iStatusCd < 0)
                    {
                        //means error code has returned.
                        OnSynchronizeFailure(iStatusCd);
                        // Listeners get a completion event even after a failure, so they never
                        // wait on a sync that has stopped.
                        SendSynchronizeCompleteEvent();
                    }
                    else
                    {
                        // proceed with fetching image and temp id's for download.
                        GetThumbnailIdsToDownload(strProductIDs, strUserName);
                    }
                }
                else
                {
                    // Nothing to download: the login screen is closed and the sync is reported
                    // complete.
                    HideLogInScreen();
                    SendSynchronizeCompleteEvent();
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "OnProductActivationResponse() " + ex.Message,
                    ex.StackTrace, Config.WriteLog);
                // Completion is raised before the failure here. Passing 0 sends control to the
                // default branch, which reports COD105 when not syncing.
                SendSynchronizeCompleteEvent();
                OnSynchronizeFailure(0);
            }
        }

        /// <summary>
        /// Function used in scanario of getting data from getProductsForUserJSON.json (manual SignIn mechanism)
        /// - to include my res ids in product activation list
        /// </summary>
        private void AddMyResourceInProductActivationList()
        {
            // Does nothing unless myResourcesDict holds at least one entry. Its keys are treated
            // as product IDs.
            if (myResourcesDict != null && myResourcesDict.Count > 0)
            {
                string myResIDs = CommonUtil._strProducts;
                // Splitting an empty string gives one empty element, so the Contains check still
                // works on a blank list.
                string[] prodArray = myResIDs.Split(',');
                foreach (var item in myResourcesDict)
                {
                    // Appends only the keys that are missing, by exact string match. For example,
                    // products "12,34" with keys "34" and "56" become "12,34,56".
                    if (!prodArray.Contains(item.Key))
                    {
                        if (String.IsNullOrEmpty(myResIDs))
                        {
                            myResIDs = item.Key;
                        }
                        else
                        {
                            myResIDs = myResIDs + ',' + item.Key;
                        }
                    }
                }
                // The list is written back even when no key was added.
                CommonUtil._strProducts = myResIDs;

                if (!String.IsNullOrEmpty(myResIDs))
                {
                    if (!String.IsNullOrEmpty(CommonUtil._strUserDetails) ||
                        !String.IsNullOrEmpty(CommonUtil._strProducts) ||
                        !String.IsNullOrEmpty(CommonUtil._strNotificationsResponse))
                    {
                        EventHandler Handle = savePersistentLogInDataHandler;
                        if (Handle != null)
                        {
                            Handle(null, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// OnResponseReceived <see cref="OnResponseReceived(EventHandler{RestServiceResponseEventArgs}, Delegate)"/>
        /// </summary>
        /// <param name="handle">EventHandler</param>
        /// <returns>Action of dynamic type</returns>
        private Action<dynamic> OnResponseReceived(EventHandler<RestServiceResponseEventArgs> handle)
        {
            // Used when the caller has no completion handler, so e.OnCompleteHandler ends up null.
            return OnResponseReceived(handle, null);
        }

        /// <summary>
        /// Handles response from server.
        /// </summary> 
        /// <param name="handle">Event Handler</param>
        /// <param name="OnCompleteHandler">Event Handler</param>
        /// <returns>Action of dynamic type</returns>
        private Action<dynamic> OnResponseReceived(
            EventHandler<RestServiceResponseEventArgs> handle, Delegate OnCompleteHandler)
        {
            // The lambda is the callback that GetResponseFromRESTServices runs with the parsed
            // reply.
            return dynObj =>
            {
                try
                {
                    // A reply with a null Length that holds an "object" entry is unwrapped, so the
                    // listener gets the inner value.
                    if (dynObj.Length == null && dynObj["object"] != null)
                    {
                        dynObj = dynObj["object"];
                    }
                }
                catch (Exception)
                {
                    // If this probe throws, for example because the runtime type has no such
                    // member, the response becomes an empty string.
                    dynObj = string.Empty;
                }
                finally
                {
                    // Running this in finally means the handler is called every time, with an
                    // empty string instead of nothing when the probe failed.
                    if (handle != null)
                    {
                        RestServiceResponseEventArgs e = new RestServiceResponseEventArgs();
                        e.Response = dynObj;
                        // The completion delegate is passed through unchanged for the listener to
                        // call.
                        e.OnCompleteHandler = OnCompleteHandler;
                        handle(this, e);
                    }
                }
            };
        }
        
        #endregion
        
        #region SERVER DATE
        /// <summary>
        /// Function will get server time and return it.
        /// </summary>
        /// <returns>String</returns>
        public String GetServerDate()
        {
            // Returns the stored _strSysDate and does not contact the server itself.
            return _strSysDate;
        }
        #endregion
        
        #region GETTERS AND SETTERS
        
        /// <summary>
        /// Function to pass content secure object to service manager.
        /// </summary> 
        /// <param name="objContentSecurer">Security Manager</param>
        public void SetContentSecurer(SecurityManager objContentSecurer)
        {
            // Keeps the security manager for later service calls.
            _objContentSecurer = objContentSecurer;
        }
        
        /// <summary>
        /// Function to pass user type to service manager.
        /// </summary> 
        /// <param name="objUserType">User Type</param>
        public void SetUserType(UserType objUserType)
        {
            // OnSynchronizeFailure passes _objUserType to Errors.GetMessage, so set it before
            // failures can be handled.
            _objUserType = objUserType;
        }
        
        #endregion
        
        #region SERVER CALL (TENANT CONFIG)

        /// <summary>
        /// Call server for getting Tenant configuration
        /// </summary>
        /// <param name="strCompanyName">Get Tenant configuration</param>
        public void GetTenantDomainConfigInfo(String strCompanyName)
        {
            String strServiceURL;
            // With no company name, the config is looked up by appId. Otherwise it is looked up by
            // device type and company name.
            if (String.IsNullOrEmpty(strCompanyName))
            {
                strServiceURL = Config.DomainURL +
                                "services/configuration/getDeviceConfigInfo.json?appId=" + Config.AppID;
            }
            else
            {
                strServiceURL = Config.DomainURL +
                                "services/configuration/getDeviceConfigInfo.json?deviceType=" + Config.DeviceType + "&companyName=" + strCompanyName;
            }

            // The reply goes through OnResponseReceived, which unwraps it before raising
            // tenantDomainConfigInfoHandler.
            GetResponseFromRESTServices(strServiceURL, OnResponseReceived(tenantDomainConfigInfoHandler));
        }

        /// <summary>
        /// Gets the Tenant module configuration information.
        /// </summary>
        public void GetTenantModuleConfigInfo()
        {
            // Every "[APP_ID]" in the configured URL is replaced with Config.AppID, and the reply
            // is routed to tenantModuleConfigInfoHandler.
            GetResponseFromRESTServices(
                Config.TenantConfigURL.Replace("[APP_ID]", Config.AppID),
                OnResponseReceived(tenantModuleConfigInfoHandler));
        }
        
        #endregion
        
    }
}
