/*
 * Handles the server's white-list reply and keeps a shared copy in CommonUtil in step with the
 * file written by CreateUpdatedWhiteListURLFile. A 200 reply says whether the list changed, and a
 * changed list replaces the shared copy with the reply's versions and URL detail. A missing, empty
 * or non-200 reply falls back to a default list.
 */
using System;
using evranex.com.magic.vo;
using evranex.com.utils;
using evranex.com.magic.config;
using Newtonsoft.Json.Linq;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {

        private void OnGetWhiteListResponse(dynamic dynObj)
        {

            try
            {
                // Stays true unless a 200 reply is read, so any other reply leads to the default
                // list.
                bool isResultFalse = true;
                if (dynObj != null && !String.IsNullOrEmpty(Convert.ToString(dynObj)))
                {
                    int statusCode = Convert.ToInt32(dynObj.data.code.Value);

                    if (statusCode == 200)
                    {
                        bool whiteListURLChanged = Convert.ToBoolean(dynObj.data.changed.Value);
                        isResultFalse = false;
                        CommonUtil.WhiteListURLChanged = whiteListURLChanged;

                        // A 200 reply with changed false keeps the current list and writes no
                        // file.
                        if (whiteListURLChanged)
                        {
                            WhiteListURLVO whiteListURLVO = new WhiteListURLVO();
                            whiteListURLVO.tenantVersion = dynObj.data.tenantVersion;
                            whiteListURLVO.schoolVersion = dynObj.data.schoolVersion;
                            whiteListURLVO.urls = dynObj.data.urlDetail;

                            if (whiteListURLVO != null)
                            {
                                CommonUtil.WhiteListURLVO = whiteListURLVO;
                                CreateUpdatedWhiteListURLFile(whiteListURLVO);
                                isResultFalse = false;
                            }

                        }
                    }
                }

                if (isResultFalse)
                {
                    SetToDefaultWhiteListURL();
                }

            }
            catch (Exception e)
            {
                // An exception, such as a reply without data.code, skips the default fallback and
                // is only logged.
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: OnGetWhiteListResponse() " + e.Message, e.StackTrace, Config.WriteLog);
            }

        }

        /// <summary>
        /// Builds the fallback list with both versions "1" and no URLs, then stores it in the
        /// shared copy and the file.
        /// </summary>
        public void SetToDefaultWhiteListURL()
        {
            WhiteListURLVO whiteListURLVO = new WhiteListURLVO();

            whiteListURLVO.tenantVersion = "1";
            whiteListURLVO.schoolVersion = "1";
            whiteListURLVO.urls = "";

            CommonUtil.WhiteListURLVO = whiteListURLVO;
            CreateUpdatedWhiteListURLFile(whiteListURLVO);
        }

    }
}
