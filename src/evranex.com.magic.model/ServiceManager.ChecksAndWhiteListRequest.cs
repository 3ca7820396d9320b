/*
 * Builds REST requests for two start-up checks and for the whitelist, and turns a JSON filter
 * array into ProductFilters objects. Each request goes through GetResponseFromRESTServices with a
 * callback: the checks wrap a stored handler field in OnResponseReceived, while the whitelist
 * request forwards its dynamic response to OnGetWhiteListResponse.
 */
using System;
using System.Collections.Generic;
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.magic.vo;
using Newtonsoft.Json.Linq;
using evranex.com.utils;


namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        #region Convert JArray to Specific Objects
        /// <summary>
        /// Function to convert JArry to List of ProductFilters Object
        /// </summary>
        private List<ProductFilters> ConvertJsonArrayToProductFiltersList(JArray filterList)
        {
            List<ProductFilters> objProductFilterList = new List<ProductFilters>();
            // Each element's name and range values are converted to strings, and the result keeps
            // the array's order.
            foreach (JToken filter in filterList)
            {
                string name = Convert.ToString(filter["name"]);
                string range = Convert.ToString(filter["range"]);
                objProductFilterList.Add(new ProductFilters(name, range));
            }
            return objProductFilterList;
        }
        #endregion
        
        #region Sync check First popup
        public void GetCampionFirstCheck(string URL)
        {
            // The URL is sent unchanged, and the handler field decides how the response is
            // processed.
            this.GetResponseFromRESTServices(URL, this.OnResponseReceived(this.firstCheckResponseHandler));
        }

        public void GetCompanyCheck(string URL)
        {
            this.GetResponseFromRESTServices(URL, this.OnResponseReceived(this.companyCheckResponseHandler));
        }
        #endregion

        #region -- Get Whitelist URL --
        public void GetWhiteListURL(string strToken, string tenantVersion, string schoolVersion)
        {
            try
            {

                // Without a network the request is skipped silently and no callback runs.
                if (Network.IsAvailable)
                {
                    // Placeholders in the configured template are replaced literally, and a null
                    // argument removes its placeholder.
                    string url = Config.GetWhiteListURL.Replace("[TOKEN]", strToken).Replace("[TENANTVERSION]", tenantVersion).Replace("[SCHOOLVERSION]", schoolVersion);

                    this.GetResponseFromRESTServices(url, OnGetWhiteListURLResponseReceived());
                }
            }
            catch (Exception e)
            {
                // Failures while building or starting the request are logged, not rethrown.
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: GetWhiteListURL() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        private Action<dynamic> OnGetWhiteListURLResponseReceived()
        {
            return dynObj => OnGetWhiteListResponse(dynObj);
        }
        #endregion
    }
}
