/*
 * Builds and sends this client's server requests: sign-in tokens, token checks, product
 * activation, notifications, annotation sync, profile images, reader downloads, the master key and
 * product resources. Each public method fills a Config URL template by replacing bracketed
 * placeholders, or concatenates a JSON body, then passes it to GetResponseFromRESTServices or
 * GetResponseFromRESTServicesWithPostData. Along with it goes a callback, usually one that
 * OnResponseReceived builds from a handler field, so results arrive through those handlers rather
 * than as return values. Many methods return early when Network.IsAvailable is false. Exceptions
 * are logged through HandleException, and some methods also raise SendServiceError.
 */
using System;
using System.Text;
using System.Reflection;
using evranex.com.magic.vo;

using evranex.com.utils;
using evranex.com.magic.config;
using evranex.com.magic.events;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace evranex.com.magic.model
{
    public partial class ServiceManager 
    {  
        #region Public methods

        /// <summary>
        /// Sends exactly one token request, or two when both Tally and Campion values are given.
        /// The SSO arguments are checked in a fixed order: Clever, Google, ClassLink, SalesForce,
        /// TCMClever, then Tally. Only the first non-empty one shapes the main body. A non-empty
        /// strCampion with an empty strGoogle replaces the main body with a separate Campion
        /// request.
        /// </summary>
        public void GetToken(string strUserName, string strPassword, string strClever = "", string strSalesForceSSO = "", string strTCMClever = "", string strCampion = "", string strGoogle = "", string strClassLink = "", string strTallySSO = "")
        {
            try
            {
                // The key string is derived only from this IV. The IV itself is sent in the body's
                // key field, next to the credentials encrypted with that key and IV.
                string strIVPassed = CommonUtil.GenerateReandomIV(16);
                string strKeyString = CommonUtil.GenerateHashSha256(strIVPassed, 32);
                string strEncryptedUserName = CommonUtil.EncryptString(strUserName, strKeyString, strIVPassed);
                string strEncryptedPassword = CommonUtil.EncryptString(strPassword, strKeyString, strIVPassed);
                // Set only on the Tally path, which posts its own body. It stops the main body
                // from also being posted at the end.
                bool bTallyRequestSent = false;
                
                StringBuilder sbJSON = new StringBuilder();
                
                // Left open after the device value. Each branch below appends the closing quote
                // and braces that its own SSO object needs, so every path must close the JSON
                // itself.
                sbJSON.Append("{\"object\": {\"userName\":\"");
                sbJSON.Append(strEncryptedUserName);
                sbJSON.Append("\",\"password\":\"");
                sbJSON.Append(strEncryptedPassword);
                sbJSON.Append("\",\"tenant\":\"");
                sbJSON.Append(Config.Tenant);
                sbJSON.Append("\",\"key\":\"");
                sbJSON.Append(strIVPassed);
                sbJSON.Append("\",\"device\":\"");
                sbJSON.Append(Config.DeviceType);
                
                if (!string.IsNullOrEmpty(strClever))
                {
                    // strClever is wrapped in braces here, so it must already be JSON member text
                    // without its own outer braces. For example, "\"code\":\"x\"" becomes
                    // "cleverSo":{"code":"x"}.
                    sbJSON.Append("\",\"cleverSo\":{"+ strClever + "}}}");
                }
                else if (!string.IsNullOrEmpty(strGoogle))
                {
                    sbJSON.Append("\",\"googleClassroomSO\": {\"accessToken\":\""+ strGoogle + "\"}}}");
                }
                else if (!string.IsNullOrEmpty(strClassLink))
                {
                    sbJSON.Append("\",\"classLinkSO\": {\"code\":\"" + strClassLink + "\"}}}");
                }
                else if (!string.IsNullOrEmpty(strSalesForceSSO))
                {
                    // strSalesForceSSO is inserted raw after the comma and closed with only two
                    // braces. It must therefore be a complete JSON member such as "\"sso\":{...}".
                    sbJSON.Append("\","+ strSalesForceSSO + "}}");
                }
                else if (!string.IsNullOrEmpty(strTCMClever))
                {
                    // Same raw insertion as the SalesForce branch. strTCMClever must be a complete
                    // name/value pair.
                    sbJSON.Append("\"," + strTCMClever + "}}");
                }
                else if (!string.IsNullOrEmpty(strTallySSO))
                {
                    // The Tally body repeats the encrypted credentials inside a tallySO object and
                    // has no device field. It is posted immediately, and sbJSON is left unfinished
                    // and unused.
                    StringBuilder sbJSONTally = new StringBuilder();

                    sbJSONTally.Append("{\"object\": {\"userName\":\"");
                    sbJSONTally.Append(strEncryptedUserName);
                    sbJSONTally.Append("\",\"password\":\"");
                    sbJSONTally.Append(strEncryptedPassword);

                    sbJSONTally.Append("\",\"tallySO\": {\"userName\":\""+ strEncryptedUserName+ "\",\"password\":\"" + strEncryptedPassword + "\"}");

                    sbJSONTally.Append(",\"tenant\":\"");
                    sbJSONTally.Append(Config.Tenant);
                    sbJSONTally.Append("\",\"key\":\"");
                    sbJSONTally.Append(strIVPassed);
                    sbJSONTally.Append("\"}}");
                    GetResponseFromRESTServicesWithPostData(Config.GetTokenURL, sbJSONTally.ToString(), OnResponseReceived(getTokenResponseHandler));
                    bTallyRequestSent = true;
                }
                else
                {
                    // With no SSO value the body ends up as {"object":
                    // {"userName":"<enc>","password":"<enc>","tenant":"<tenant>","key":"<iv>","device":"<device>"}}.
                    sbJSON.Append("\"}}");
                }               
                // A Google token takes precedence over Campion. When Tally was also sent, this
                // Campion request still goes out, so two token responses reach
                // getTokenResponseHandler.
                if (!string.IsNullOrEmpty(strCampion) && string.IsNullOrEmpty(strGoogle))
                {
                    StringBuilder sbJSONCampion = new StringBuilder();

                    sbJSONCampion.Append("{\"object\": {\"userName\":\"");
                    // The Campion body carries this fixed literal in both credential fields, not
                    // the encrypted user values. It has no key or device field.
                    sbJSONCampion.Append("ENCRYPTED_SERVICE_CREDENTIAL_PLACEHOLDER");
                    sbJSONCampion.Append("\",\"password\":\"");
                    sbJSONCampion.Append("ENCRYPTED_SERVICE_CREDENTIAL_PLACEHOLDER");
                    sbJSONCampion.Append("\",\"tenant\":\"");
                    sbJSONCampion.Append(Config.Tenant);
                    sbJSONCampion.Append("\",\"campionSO\": {\"accessToken\":\""+ strCampion+"\"}}}");

                    GetResponseFromRESTServicesWithPostData(Config.GetTokenURL, sbJSONCampion.ToString(), OnResponseReceived(getTokenResponseHandler));
                }
                else if (!bTallyRequestSent)
                {
                    // Reached when neither a Campion request nor a Tally request was sent. This
                    // posts the body built in the branches above.
                    GetResponseFromRESTServicesWithPostData(Config.GetTokenURL, sbJSON.ToString(), OnResponseReceived(getTokenResponseHandler));
                }               
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "GetToken() " + ex.Message, ex.StackTrace, Config.WriteLog);

                  // Service error 7 is raised with the COD105 prefix and the flag set to true. The
                  // same call appears in several other catch blocks below.
                  SendServiceError(7, "COD105: ",true);
            }
        }



        public void ValidateToken(string strToken)
        {
            try
            {
                // The token is substituted into the [TOKEN] placeholder as given. Failures are
                // only logged, and no service error is raised.
                GetResponseFromRESTServices(Config.ValidateTokenURL.Replace("[TOKEN]", strToken), OnResponseReceived(validateTokenHandler));
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: ValidateToken() " + ex.Message, ex.StackTrace, Config.WriteLog);

            }

        }


        public void FetchExternalLinkInfoFromServer(string strToken)
        {
            try
            {
                // Same pattern as ValidateToken, but the response is routed to
                // externalLinkHandler.
                GetResponseFromRESTServices(Config.ExternalLinkURL.Replace("[TOKEN]", strToken), OnResponseReceived(externalLinkHandler));
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: FetchExternalLinkInfoFromServer() " + ex.Message, ex.StackTrace, Config.WriteLog);

            }
        }

        /// <summary>
        /// Offline, it raises the synchronize-complete event before error 3, so listeners waiting
        /// for a sync still finish.
        /// </summary>
        public void ActivateTeacherProducts(string strUserName, string strToken, string strReaderVersion)
        {
            try
            {               
                if (!Network.IsAvailable)
                {
                    SendSynchronizeCompleteEvent();
                    SendServiceError(3);
                    return;
                }
                Assembly asm = Assembly.GetExecutingAssembly();
                StringBuilder sb = new StringBuilder();
                // The outer activation key is written without quotes. The body ends with a numeric
                // version of 1.0, which the learner variant omits.
                sb.Append("{activation:{\"deviceType\" :\"" + Config.DeviceType + "\",");
                sb.Append("\"uuid\" :\"" + Network.MACAddress + "\",");
                sb.Append("\"appVersion\" :\"" + asm.GetName().Version.ToString() + "\",");
                // Spaces in the OS description become underscores. For example, "Microsoft Windows
                // NT 10.0" is sent as "Microsoft_Windows_NT_10.0".
                sb.Append("\"osVersion\" :\"" + Environment.OSVersion.ToString().Replace(" ", "_") + "\",");
                sb.Append("\"tenant\" :\"" + Config.Tenant + "\",");
                sb.Append("\"appId\" :\"" + Config.AppID + "\",");
                sb.Append("\"deviceName\" :\"" + Environment.MachineName + "\",");
                sb.Append("\"userName\" :\"" + strUserName + "\",");
                sb.Append("\"readerVersion\" :\"" + strReaderVersion + "\", \"version\":1.0}}");
                // The old product data is cleared before either request goes out. Without this,
                // products from a previous user or fetch would remain in myResourcesDict and
                // CommonUtil._strProducts.
                ClearDataBeforeFetchingProducts();

                // The teacher activation endpoint is used only when My Resources is hidden and
                // either class or teacher resources are visible. Every other combination goes
                // through GetMyResourceData with the same body.
                if (!ComponentVisibilityManager.Instance.MyResourceVisibility && (ComponentVisibilityManager.Instance.ClassResourceVisibility || ComponentVisibilityManager.Instance.TeacherResourceVisibility))
                {
                    GetResponseFromRESTServicesWithPostData(Config.TeacherProductActivationURL + "?token=" + strToken, sb.ToString(), OnTeacherProductActivationResponse(strUserName));
                }
                else
                {
                    GetMyResourceData(strToken, sb.ToString(), strUserName);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ActivateTeacherProducts() " + ex.Message, ex.StackTrace, Config.WriteLog);

                 SendServiceError(7, "COD105: ",true);
            }
        }
        private void ClearDataBeforeFetchingProducts()
        {
            // Resets both product caches that the fetch methods refill. It must run before a new
            // activation or learner request is sent.
            myResourcesDict = null;
            CommonUtil._strProducts = string.Empty;
        }
        public void GetLearnerProducts(string strUserName, string strToken, string strReaderVersion)
        {
            try
            {
                if (!Network.IsAvailable)
                {                   
                    // Offline, learnerProductsHandler is still invoked with an empty string, so
                    // its consumers see an empty result before error 3 is reported.
                    OnResponseReceived(learnerProductsHandler).DynamicInvoke(string.Empty);
                    SendServiceError(3);
                    return;
                }                               
                
                Assembly asm = Assembly.GetExecutingAssembly();
                StringBuilder sb = new StringBuilder();
                sb.Append("{activation:{\"deviceType\" :\"" + Config.DeviceType + "\",");
                sb.Append("\"uuid\" :\"" + Network.MACAddress + "\",");
                sb.Append("\"appVersion\" :\"" + asm.GetName().Version.ToString() + "\",");
                sb.Append("\"osVersion\" :\"" + Environment.OSVersion.ToString().Replace(" ", "_") + "\",");
                sb.Append("\"tenant\" :\"" + Config.Tenant + "\",");
                sb.Append("\"appId\" :\"" + Config.AppID + "\",");
                sb.Append("\"deviceName\" :\"" + Environment.MachineName + "\",");
                sb.Append("\"userName\" :\"" + strUserName + "\",");
                sb.Append("\"readerVersion\" :\"" + strReaderVersion + "\"}}");
                ClearDataBeforeFetchingProducts();
	           // Unlike the teacher path, the only test here is whether My Resources is hidden.
	           // When it is, the request goes to the same teacher activation URL and response
	           // callback.
	           if (!ComponentVisibilityManager.Instance.MyResourceVisibility)
                {
                    GetResponseFromRESTServicesWithPostData(Config.TeacherProductActivationURL + "?token=" + strToken, sb.ToString(), OnTeacherProductActivationResponse(strUserName));
                }
                else
                {
                    GetMyResourceData(strToken, sb.ToString(), strUserName);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "GetLearnerProducts() " + ex.Message, ex.StackTrace, Config.WriteLog);

                 SendServiceError(7, "COD105: ",true);
            }
        }

        public void GetNotifications(string strUserName, string strToken)
        {
            try
            {
                // Offline the call returns silently, with no handler callback and no service
                // error.
                if (!Network.IsAvailable)
                {
                    return;
                }

                // The user name and token fill the [USERNAME] and [TOKEN] placeholders. Replace is
                // case-sensitive, so the Config template must use exactly these tokens.
                string strNotificationURL = Config.NotificationsURL.Replace("[USERNAME]", strUserName).Replace("[TOKEN]", strToken);
                GetResponseFromRESTServices(strNotificationURL, OnResponseReceived(notificationsHandler));
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "GetNotifications() " + ex.Message, ex.StackTrace, Config.WriteLog);

                 SendServiceError(7, "COD105: ",true);
            }
        }

        public void GetAssessmentAssignmentCount(string strToken)
        {
            try
            {
                if (!Network.IsAvailable)
                {
                    return;
                }

                string strAssessmentAssignmentCountURL = Config.GetAssessmentAssignmentCount.Replace("[TOKEN]", strToken);
                GetResponseFromRESTServices(strAssessmentAssignmentCountURL, OnResponseReceived(assessmentAssignmentCountHandler));
            }
            catch (Exception ex)
            {
                // Failures are only logged here, with no service error. Offline it also returns
                // without calling assessmentAssignmentCountHandler.
                HandleException.ExceptionLogging(Config.LogFile, "GetAssessmentAssignmentCount() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }


        public void SendForgetPasswordRequest(string strUserNameEmailId, string strTenant)
        {
            try
            {
                if (!Network.IsAvailable)
                {
                    return;
                }
                // The tenant comes from the caller, not Config.Tenant, so a reset can target a
                // tenant other than the configured one.
                string strForgetPasswordURL = Config.ForgetPasswordURL.Replace("[USERNAME]", strUserNameEmailId).Replace("[TENANT]", strTenant);
                GetResponseFromRESTServices(strForgetPasswordURL, OnResponseReceived(forgetPasswordHandler));
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "SendForgetPasswordRequest() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void UpdateNotificationItemReadStatus(string strUserName, string strToken, string strID, bool bRead)
        {
            try
            {
                if (!Network.IsAvailable)
                {
                    return;
                }
                StringBuilder sb = new StringBuilder();

                sb.Append("{\"object\": {\"userName\":\"");
                sb.Append(strUserName);
                sb.Append("\",\"notificationId\":\"");
                sb.Append(strID);
                sb.Append("\",\"isRead\":\"");
                // bool.ToString() gives "True" or "False", and lowering it yields "true" or
                // "false". It is still written inside quotes, so isRead is sent as a JSON string.
                sb.Append(bRead.ToString().ToLower());
                sb.Append("\"}}");
                GetResponseFromRESTServicesWithPostData(Config.NotificationsReadStatusUpdateURL + "?token=" + strToken, sb.ToString(), OnResponseReceived(notificationReadStatusHandler));
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "UpdateNotificationItemReadStatus() " + ex.Message, ex.StackTrace, Config.WriteLog);
                 SendServiceError(7, "COD105: ",true);
            }
        }

        public void UpdateNotificationMarkasAllReadStatus(string strUserName, string strToken)
        {
            try
            {
                if (!Network.IsAvailable)
                {
                    return;
                }
                // Posts an empty body with the user name in the query string and no token. The
                // response is routed to the same handler as the single-item update.
                GetResponseFromRESTServicesWithPostData(Config.NotificationreadAllUnreadNotifications + "?userName=" + strUserName, "", OnResponseReceived(notificationReadStatusHandler));
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "UpdateNotificationMarkasallReadStatus() " + ex.Message, ex.StackTrace, Config.WriteLog);
                 SendServiceError(7, "COD105: ",true);
            }
        }

        public void UpdateProductDataOnServer(string strData, Delegate OnCompleteHandler)
        {
            try
            {
                if (!Network.IsAvailable)
                {
                    // Offline, the caller's completion delegate is invoked directly with no
                    // arguments, so a sync sequence can continue without a response. If an
                    // exception is thrown below, it is only logged and the delegate is not
                    // invoked.
                    if (OnCompleteHandler != null)
                        OnCompleteHandler.DynamicInvoke();
                    return;
                }
                // strData is posted unchanged. OnCompleteHandler is passed alongside
                // updateProductDataHandler, so the completion step follows the response rather
                // than this call.
                GetResponseFromRESTServicesWithPostData(Config.AnnotationSyncURL, strData, OnResponseReceived(updateProductDataHandler, OnCompleteHandler));
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "UpdateProductDataOnServer() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void SyncProductDataWithServer(string strUserName, string strContentId, Delegate OnCompleteHandler)
        {
            try
            {
                if (!Network.IsAvailable)
                {
                    if (OnCompleteHandler != null)
                        OnCompleteHandler.DynamicInvoke();
                    return;
                }
                StringBuilder sb = new StringBuilder();
                // The query is built as
                // AnnotationGetURL?content_id=<id>&userName=<user>&tenant=<tenant>, with the
                // values appended as given.
                sb.Append(Config.AnnotationGetURL);
                sb.Append("?content_id=");
                sb.Append(strContentId);
                sb.Append("&userName=");
                sb.Append(strUserName);
                sb.Append("&tenant=");
                sb.Append(Config.Tenant);
                GetResponseFromRESTServices(sb.ToString(), OnResponseReceived(productDataSyncHandler, OnCompleteHandler));
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "SyncProductDataWithServer() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void FetchProfileImage(string strTenant, string strWidth, string strHeight, string strUserName )
        {
            try
            {

                // Creates the user resource folder first, so the download into
                // Config.ProfileImagePath has a directory to write to. This step runs even when
                // the network is unavailable, since there is no availability check here.
                if (!System.IO.Directory.Exists(Config.UserResourcePath))
                    System.IO.Directory.CreateDirectory(Config.UserResourcePath);
                StringBuilder sb = new StringBuilder();
                sb.Append(Config.ProfileURL);
                sb.Append("?tenant=");
                sb.Append(strTenant);
                sb.Append("&wd=");
                sb.Append(strWidth);
                sb.Append("&ht=");
                sb.Append(strHeight);
                sb.Append("&userName=");
                sb.Append(strUserName);
                // The same URL is used twice: once as a REST call to
                // fetchProfileImageResponseHandler with the application/json argument, then as a
                // download into ProfileImagePath labelled "ProfileImage".
                GetResponseFromRESTServices(sb.ToString(), OnResponseReceived(fetchProfileImageResponseHandler), "application/json");
                StartAsynchronousDownload(sb.ToString(), Config.ProfileImagePath, "ProfileImage", false);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchProfileImage() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// The OnResponseReceived parameter shadows the method of the same name. The caller's
        /// action is passed straight to the POST call, with no handler wrapping.
        /// </summary>
        public void DownloadLatestReader(string strReaderName, string strVersion, Action<object> OnResponseReceived)
        {
            try
            {
                if (!Network.IsAvailable)
                {                    
                    // Offline it returns without invoking the caller's action, so a caller waiting
                    // on it gets no callback.
                    return;
                }
                
                StringBuilder sb = new StringBuilder();
                sb.Append("{\"downloadSrvArg\":{\"readerVersion\":\"");
                sb.Append(strVersion);
                // deviceVersion is always sent as "desktop" and version as the string "1",
                // regardless of configuration.
                sb.Append("\",\"deviceVersion\":\"desktop");
                sb.Append("\",\"readerType\":\"");
                sb.Append(strReaderName);
                sb.Append("\",\"tenant\":\"");
                sb.Append(Config.Tenant);
                sb.Append("\",\"version\":\"1");
                sb.Append("\"}}");
                GetResponseFromRESTServicesWithPostData(Config.ReaderURL, sb.ToString(), OnResponseReceived);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DownloadLatestReader() " + ex.Message, ex.StackTrace, Config.WriteLog);

                 // Same error 7 and prefix as the other catch blocks, but with the flag set to
                 // false.
                 SendServiceError(7, "COD105: ",false);
            }
        }

        public void ActivateLearnerProducts(dynamic dynObj, string strUserName)
        {
            // Passes an already parsed activation response and the user name straight to
            // OnProductActivationResponse, without a server call.
            OnProductActivationResponse(dynObj, strUserName);

        }

        public void GetMasterKey()
        {
            // The master key URL is filled with the device type, MAC address, tenant and app id.
            // There is no network check or try/catch here, so exceptions reach the caller.
            string strKeyServer = Config.KeyServer.Replace("[DEVICETYPE]", Config.DeviceType).Replace("[UUID]", Network.MACAddress).Replace("[TENANT]", Config.Tenant).Replace("[APPID]", Config.AppID);           
            GetResponseFromRESTServices(strKeyServer, OnResponseReceived(masterKeyHandler));           
        }

        public void GetProductData(string strProductID, string strUserName, Action<Product> OnResponseReceived)
        {
            try
            {
                // Wraps the caller's Product callback so the raw response is turned into a Product
                // first. Every failure path, including a null response, reports null instead.
                Action<dynamic> action = delegate(dynamic dynObj)
                {
                    try
                    {
                        if (dynObj == null)
                        {
                            OnResponseReceived(null);
                            return;
                        }

                        // Only the first entry of the productdetail array is used. A missing key
                        // or an empty array throws and lands in the outer catch, which reports
                        // null.
                        dynamic dnmObj = dynObj["productdetail"][0];
                        try
                        {
                            // The true argument is passed to GetProductMetadata. A failure while
                            // building the metadata is caught separately, logged, and reported as
                            // null.
                            Product product = GetProductMetadata(dnmObj, true);
                            OnResponseReceived(product);
                        }
                        catch (Exception exp)
                        {
                            HandleException.ExceptionLogging(Config.LogFile, "GetProductData() " + exp.Message, exp.StackTrace, Config.WriteLog);
                            OnResponseReceived(null);
                        }
                    }
                    catch (Exception ex)
                    {
                        HandleException.ExceptionLogging(Config.LogFile, "GetProductData() " + ex.Message, ex.StackTrace, Config.WriteLog);
                        OnResponseReceived(null);
                    }
                };
                // The product id uses the lowercase [productids] and [tenant] placeholders, while
                // the user name uses [USERNAME]. Because Replace is case-sensitive, the template
                // must match these exact spellings.
                string strProductDetailURL = Config.ProductDetailURL.Replace("[productids]", strProductID).Replace("[tenant]", Config.Tenant).Replace("[USERNAME]", strUserName);
                GetResponseFromRESTServices(strProductDetailURL, action);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "GetProductData() " + ex.Message, ex.StackTrace, Config.WriteLog);
                OnResponseReceived(null);
            }
        }

        public void GetProductResourcesInfo(string strID, string strToken)
        {
            try
            {
                // Fills [PRODUCTID] and [TOKEN]. The result goes to productResourcesHandler, and
                // failures are only logged.
                string strURL = Config.ProductResourcesURL.Replace("[PRODUCTID]", strID).Replace("[TOKEN]", strToken);
                GetResponseFromRESTServices(strURL, OnResponseReceived(productResourcesHandler));
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "GetProductResourcesInfo() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        public void GetProductResourcesSubmitToTeacherInfo(string strID, string strToken,string strUserName)
        {
            try
            {
                // Like the plain resources query, but it also fills [USERNAME] and routes the
                // result to the submit-to-teacher handler.
                string strURL = Config.ProductResourcesSubmitToTeacherURL.Replace("[PRODUCTID]", strID).Replace("[TOKEN]", strToken).Replace("[USERNAME]", strUserName);
                GetResponseFromRESTServices(strURL, OnResponseReceived(productResourcesSubmitToTeacherHandler));
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "GetProductResourcesSubmitToTeacherInfo() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void DeleteProductResourceFromServer(string strURL)
        {
            try
            {
                // The caller supplies the complete URL, including any identifiers. An empty body
                // is posted.
                GetResponseFromRESTServicesWithPostData(strURL, "", OnResponseReceived(deleteProductResourceHandler));
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: DeleteProductResourceFromServer() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }
        public void GetFilterInfoFromServer(string strToken)
        {
            try
            {
                // Fills [TOKEN] in FilterURL and routes the result to filterInfoFetchedHandler.
                // Failures are only logged.
                GetResponseFromRESTServices(Config.FilterURL.Replace("[TOKEN]", strToken), OnResponseReceived(filterInfoFetchedHandler));
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetFilterInfoFromServer() " + ex.Message, ex.StackTrace, Config.WriteLog);

            }
        }

        #endregion

    }
}
