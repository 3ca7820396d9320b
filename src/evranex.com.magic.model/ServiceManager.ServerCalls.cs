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

        public void GetToken(string strUserName, string strPassword, string strClever = "", string strSalesForceSSO = "", string strTCMClever = "", string strCampion = "", string strGoogle = "", string strClassLink = "", string strTallySSO = "")
        {
            try
            {
                string strIVPassed = CommonUtil.GenerateReandomIV(16);
                string strKeyString = CommonUtil.GenerateHashSha256(strIVPassed, 32);
                string usr = CommonUtil.EncryptString(strUserName, strKeyString, strIVPassed);
                string pass = CommonUtil.EncryptString(strPassword, strKeyString, strIVPassed);
                bool bTallyRequestSent = false;
                
                StringBuilder sbXML = new StringBuilder();
                
                sbXML.Append("{\"object\": {\"userName\":\"");
                sbXML.Append(usr);
                sbXML.Append("\",\"password\":\"");
                sbXML.Append(pass);
                sbXML.Append("\",\"tenant\":\"");
                sbXML.Append(Config.Tenant);
                sbXML.Append("\",\"key\":\"");
                sbXML.Append(strIVPassed);
                sbXML.Append("\",\"device\":\"");
                sbXML.Append(Config.DeviceType);
                
                if (!string.IsNullOrEmpty(strClever))
                {
                    sbXML.Append("\",\"cleverSo\":{"+ strClever + "}}}");
                }
                else if (!string.IsNullOrEmpty(strGoogle))
                {
                    sbXML.Append("\",\"googleClassroomSO\": {\"accessToken\":\""+ strGoogle + "\"}}}");
                }
                else if (!string.IsNullOrEmpty(strClassLink))
                {
                    sbXML.Append("\",\"classLinkSO\": {\"code\":\"" + strClassLink + "\"}}}");
                }
                else if (!string.IsNullOrEmpty(strSalesForceSSO))
                {
                    sbXML.Append("\","+ strSalesForceSSO + "}}");
                }
                else if (!string.IsNullOrEmpty(strTCMClever))
                {
                    sbXML.Append("\"," + strTCMClever + "}}");
                }
                else if (!string.IsNullOrEmpty(strTallySSO))
                {
                    StringBuilder sbXMLTally = new StringBuilder();

                    sbXMLTally.Append("{\"object\": {\"userName\":\"");
                    sbXMLTally.Append(usr);
                    sbXMLTally.Append("\",\"password\":\"");
                    sbXMLTally.Append(pass);

                    sbXMLTally.Append("\",\"tallySO\": {\"userName\":\""+ usr+ "\",\"password\":\"" + pass + "\"}");

                    sbXMLTally.Append(",\"tenant\":\"");
                    sbXMLTally.Append(Config.Tenant);
                    sbXMLTally.Append("\",\"key\":\"");
                    sbXMLTally.Append(strIVPassed);
                    sbXMLTally.Append("\"}}");
                    GetResponseFromRESTServicesWithPostData(Config.GetTokenURL, sbXMLTally.ToString(), OnResponseReceived(getTokenResponseHandler));
                    bTallyRequestSent = true;
                }
                else
                {
                    sbXML.Append("\"}}");
                }               
                if (!string.IsNullOrEmpty(strCampion) && string.IsNullOrEmpty(strGoogle))
                {
                    StringBuilder sbXMLCampion = new StringBuilder();

                    sbXMLCampion.Append("{\"object\": {\"userName\":\"");
                    sbXMLCampion.Append("ENCRYPTED_SERVICE_CREDENTIAL_PLACEHOLDER");
                    sbXMLCampion.Append("\",\"password\":\"");
                    sbXMLCampion.Append("ENCRYPTED_SERVICE_CREDENTIAL_PLACEHOLDER");
                    sbXMLCampion.Append("\",\"tenant\":\"");
                    sbXMLCampion.Append(Config.Tenant);
                    sbXMLCampion.Append("\",\"campionSO\": {\"accessToken\":\""+ strCampion+"\"}}}");

                    GetResponseFromRESTServicesWithPostData(Config.GetTokenURL, sbXMLCampion.ToString(), OnResponseReceived(getTokenResponseHandler));
                }
                else if (!bTallyRequestSent)
                {
                    GetResponseFromRESTServicesWithPostData(Config.GetTokenURL, sbXML.ToString(), OnResponseReceived(getTokenResponseHandler));
                }               
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "GetToken() " + ex.Message, ex.StackTrace, Config.WriteLog);

                  SendServiceError(7, "COD105: ",true);
            }
        }



        public void ValidateToken(string strToken)
        {
            try
            {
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
                GetResponseFromRESTServices(Config.ExternalLinkURL.Replace("[TOKEN]", strToken), OnResponseReceived(externalLinkHandler));
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: FetchExternalLinkInfoFromServer() " + ex.Message, ex.StackTrace, Config.WriteLog);

            }
        }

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
                sb.Append("{activation:{\"deviceType\" :\"" + Config.DeviceType + "\",");
                sb.Append("\"uuid\" :\"" + Network.MACAddress + "\",");
                sb.Append("\"appVersion\" :\"" + asm.GetName().Version.ToString() + "\",");
                sb.Append("\"osVersion\" :\"" + Environment.OSVersion.ToString().Replace(" ", "_") + "\",");
                sb.Append("\"tenant\" :\"" + Config.Tenant + "\",");
                sb.Append("\"appId\" :\"" + Config.AppID + "\",");
                sb.Append("\"deviceName\" :\"" + Environment.MachineName + "\",");
                sb.Append("\"userName\" :\"" + strUserName + "\",");
                sb.Append("\"readerVersion\" :\"" + strReaderVersion + "\", \"version\":1.0}}");
                ClearDataBeforeFetchingProducts();

                if (!ComponentVisibilityManager.Instance.MyResourceVisibility && (ComponentVisibilityManager.Instance.ClassResourceVisibility || ComponentVisibilityManager.Instance.TeacherResourceVisibility))
                {
                    GetResponseFromRESTServicesWithPostData(Config.TeacherProductActivationURL + "?token=" + strToken, sb.ToString(), OnTeacherProductActivationResponse(strUserName));
                }
                else
                {
                    GetMyResourceData(strToken, sb.ToString(), strUserName);
                }
                asm = null;
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ActivateTeacherProducts() " + ex.Message, ex.StackTrace, Config.WriteLog);

                 SendServiceError(7, "COD105: ",true);
            }
        }
        private void ClearDataBeforeFetchingProducts()
        {
            myResourcesDict = null;
            CommonUtil._strProducts = string.Empty;
        }
        public void GetLearnerProducts(string strUserName, string strToken, string strReaderVersion)
        {
            try
            {
                if (!Network.IsAvailable)
                {                   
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
	           if (!ComponentVisibilityManager.Instance.MyResourceVisibility)
                {
                    GetResponseFromRESTServicesWithPostData(Config.TeacherProductActivationURL + "?token=" + strToken, sb.ToString(), OnTeacherProductActivationResponse(strUserName));
                }
                else
                {
                    GetMyResourceData(strToken, sb.ToString(), strUserName);
                }
                asm = null;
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
                if (!Network.IsAvailable)
                {
                    return;
                }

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
                string strrnkForgetPassworet = Config.ForgetPasswordURL.Replace("[USERNAME]", strUserNameEmailId).Replace("[TENANT]", strTenant);
                GetResponseFromRESTServices(strrnkForgetPassworet, OnResponseReceived(forgetPasswordHandler));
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
                    if (OnCompleteHandler != null)
                        OnCompleteHandler.DynamicInvoke();
                    return;
                }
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
                GetResponseFromRESTServices(sb.ToString(), OnResponseReceived(fetchProfileImageResponseHandler), "application/json");
                StartAsynchronousDownload(sb.ToString(), Config.ProfileImagePath, "ProfileImage", false);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchProfileImage() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void DownloadLatestReader(string strReaderName, string strVersion, Action<object> OnResponseReceived)
        {
            try
            {
                if (!Network.IsAvailable)
                {                    
                    return;
                }
                
                StringBuilder sb = new StringBuilder();
                sb.Append("{\"downloadSrvArg\":{\"readerVersion\":\"");
                sb.Append(strVersion);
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

                 SendServiceError(7, "COD105: ",false);
            }
        }

        public void ActivateLearnerProducts(dynamic dynObj, string strUserName)
        {
            OnProductActivationResponse(dynObj, strUserName);

        }

        public void GetMasterKey()
        {
            string strKeyServer = Config.KeyServer.Replace("[DEVICETYPE]", Config.DeviceType).Replace("[UUID]", Network.MACAddress).Replace("[TENANT]", Config.Tenant).Replace("[APPID]", Config.AppID);           
            GetResponseFromRESTServices(strKeyServer, OnResponseReceived(masterKeyHandler));           
        }

        public void GetProductData(string strProductID, string strUserName, Action<Product> OnResponseReceived)
        {
            try
            {
                Action<dynamic> action = delegate(dynamic dynObj)
                {
                    try
                    {
                        if (dynObj == null)
                        {
                            OnResponseReceived(null);
                            return;
                        }

                        dynamic dnmObj = dynObj["productdetail"][0];
                        try
                        {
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
                string strURL = Config.ProductResourcesSubmitToTeacherURL.Replace("[PRODUCTID]", strID).Replace("[TOKEN]", strToken).Replace("[USERNAME]", strUserName);
                GetResponseFromRESTServices(strURL, OnResponseReceived(productResourcesSubmitToTeacherHandler));
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "GetProductResourcesInfo() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        public void DeleteProductResourceFromServer(string strURL)
        {
            try
            {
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
