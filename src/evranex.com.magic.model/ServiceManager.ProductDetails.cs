/*
 * Fetches product details for a comma-separated ID list in fixed-size chunks so each request URL
 * stays short. ProcessProductIDs cuts out one chunk and passes it to GetJSONfromService, which
 * fills in the URL template and hands a callback to GetResponseFromRESTServices. The callback adds
 * the converted products to the shared _lstProducts and merges in resource entries. It then either
 * calls ProcessProductIDs for the next chunk or finishes with OnJSONReceived or
 * SendSynchronizeCompleteEvent. Here _lstProducts is cleared when a run starts at index 0, so it
 * builds up across the chunks of one run.
 */
namespace evranex.com.magic.model
{
    using evranex.com.utils;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using evranex.com.magic.config;
    using evranex.com.magic.vo;


    public partial class ServiceManager 
    {
        /// <summary>
        /// bProcessJSON marks the last or only chunk. strAllIDs and iIndex carry the full list and
        /// the next start index, so the callback can resume chunking. An empty idsToGetdownloaded
        /// sends no request and so raises no completion event.
        /// </summary>
        private void GetJSONfromService(string idsToGetdownloaded, string strUserName, bool bProcessJSON, string strAllIDs, int iIndex)
        {
            try
            {
                if (!String.IsNullOrEmpty(idsToGetdownloaded))
                {
                    Action<dynamic> action = (dynObj) =>
                    {
                        try
                        {
                            if (!String.IsNullOrEmpty(Convert.ToString(dynObj)))
                            {
                                // Each productdetail entry is converted on its own: one that
                                // throws is logged and skipped, and a null result is dropped, so
                                // the rest of the chunk still loads.
                                foreach (var obj in dynObj.productdetail)
                                {
                                    try
                                    {
                                        Product productObj = ConvertJsonToProduct(obj, false);
                                        if (productObj != null)
                                            _lstProducts.Add(new KeyValuePair<string, Product>(productObj.ID, productObj));
                                    }
                                    catch (Exception ex1)
                                    {
                                        HandleException.ExceptionLogging(Config.LogFile, "GetJSONfromService()1 " + ex1.Message, ex1.StackTrace, Config.WriteLog);
                                    }
                                }
                            }

                            try
                            {
                                if (
                                    ComponentVisibilityManager.Instance.MyResourceVisibility
                                    && myResourcesDict != null
                                    && myResourcesDict.Count > 0
                                )
                                {
                                    // An entry is added only once some product exists, and only if
                                    // no stored key equals its productId, so entries merged on an
                                    // earlier chunk are not added again.
                                    foreach (dynamic data in myResourcesDict)
                                    {
                                        if (_lstProducts.Count > 0)
                                        {
                                            if (!_lstProducts.Any(p => p.Key == data.Value.productId))
                                            {
                                                Product productFromMyResource = ConvertJsonMyResourcesToProduct(data.Value, false);
                                                if (productFromMyResource != null)
                                                {
                                                    _lstProducts.Add(new KeyValuePair<string, Product>(productFromMyResource.ID, productFromMyResource));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex2)
                            {
                                HandleException.ExceptionLogging(Config.LogFile, "GetJSONfromService()MyResource product adding in objList. " + ex2.Message, ex2.StackTrace, Config.WriteLog);
                            }

                            // With products gathered, the last chunk raises OnJSONReceived(false)
                            // and earlier chunks move on to the next slice. If the list is still
                            // empty, the run ends with SendSynchronizeCompleteEvent even when
                            // chunks remain.
                            if (_lstProducts.Count > 0 && bProcessJSON == true)
                            {
                                OnJSONReceived(false);
                            }
                            else if (_lstProducts.Count > 0 && bProcessJSON == false)
                            {
                                ProcessProductIDs(strAllIDs, strUserName, iIndex); //Recursive Call
                            }
                            else
                            {
                                SendSynchronizeCompleteEvent();
                            }
                        }
                        catch (Exception ex)
                        {
                            HandleException.ExceptionLogging(Config.LogFile, "GetJSONfromService()2 " + ex.Message, ex.StackTrace, Config.WriteLog);
                            // Any failure in the callback is reported as OnJSONReceived(true).
                            OnJSONReceived(true);
                        }
                    };//Anonymous Method
                    // The response is handled later by the callback above, not by this method.
                    string strDownloadURL = Config.ProductDetailURL
                                                .Replace("[productids]", idsToGetdownloaded)
                                                .Replace("[tenant]", Config.Tenant)
                                                .Replace("[USERNAME]", strUserName);

                    GetResponseFromRESTServices(strDownloadURL, action);
                }
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "GetJSONfromService() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
        }

        // Prepare for Product Details Service JSON format in input
        private string PrepareProductDetailsServiceJSON(string strUserName, string idsToGetdownloaded)
        {
            StringBuilder objDetailInput = new StringBuilder();
            objDetailInput.Append(@"{ ""object"":{""tenant"":""");
            objDetailInput.Append(Config.Tenant);
            objDetailInput.Append(@""",""userName"":""");
            objDetailInput.Append(strUserName);
            objDetailInput.Append(@""",""productList"":[");
            // The IDs are placed between the brackets as given, so they must already be valid JSON
            // array elements, such as quoted IDs separated by commas.
            objDetailInput.Append(idsToGetdownloaded);
            objDetailInput.Append(@"],""version"":""1.0""}}");
            return objDetailInput.ToString();
        }

        //process by chunk to prevent 414 error - URI Too Long
        private void ProcessProductIDs(string idsToGetProcessed, string strUserName, int iStartIndex)
        {
            string[] allIDs = idsToGetProcessed.Split(',');

            if (iStartIndex == 0)
                _lstProducts.Clear();

            // Example with ProductMetadataChunkSize 10 and 25 IDs: index 0 sends IDs 0-9 with
            // bProcessJSON false and next index 10. Index 10 sends IDs 10-19 with next index 20.
            // At index 20, 25 <= 30, so IDs 20-24 go as the final chunk with bProcessJSON true. A
            // list of 10 or fewer goes in one request.
            if (allIDs.Length <= Config.ProductMetadataChunkSize)
            {
                GetJSONfromService(idsToGetProcessed, strUserName, true, idsToGetProcessed, allIDs.Length);
            }
            else if (allIDs.Length > iStartIndex + Config.ProductMetadataChunkSize)
            {
                string strIDs = String.Empty;
                for (int i = iStartIndex; i <= iStartIndex + Config.ProductMetadataChunkSize - 1; i++)
                {
                    strIDs = strIDs + allIDs[i] + ",";
                }
                // Drops the trailing comma left by the loop.
                strIDs = strIDs.Substring(0, strIDs.Length - 1);

                // The next start index is passed so the callback resumes right after this chunk.
                GetJSONfromService(strIDs, strUserName, false, idsToGetProcessed, (iStartIndex + Config.ProductMetadataChunkSize));
            }
            else if (allIDs.Length <= iStartIndex + Config.ProductMetadataChunkSize)
            {
                string strIDs = String.Empty;
                for (int i = iStartIndex; i < allIDs.Length; i++)
                {
                    strIDs = strIDs + allIDs[i] + ",";
                }
                strIDs = strIDs.Substring(0, strIDs.Length - 1);

                GetJSONfromService(strIDs, strUserName, true, idsToGetProcessed, allIDs.Length);
            }
        }
    }
}
