/*
 * Turns a product-library response into MyResource records and stores them by product id in
 * myResourcesDict before adding them to the product activation list. Whatever the outcome of that
 * parsing, the method then posts to the teacher product activation URL. This chains the two
 * service calls in a fixed order.
 */
#region "-- Import Directives --"
using Newtonsoft.Json;
using evranex.com.utils;
using System;
using System.Collections.Generic;
using System.Linq;
using evranex.com.magic.config;
using evranex.com.magic.vo;
using System.Dynamic;
#endregion

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        /// <summary>
        /// strToken, postData and strUserName are not used in parsing. They only carry through to
        /// the activation request issued in the finally block.
        /// </summary>
        private void OnMyResourcesResponse(dynamic dynObj, string strToken, string postData, string strUserName)
        {
            try
            {
                // A null response skips parsing entirely, but the finally block still sends the
                // activation request.
                if (dynObj != null)
                {
                    int code = Convert.ToInt32(dynObj.productLibraryServResponse.code.Value);
                    // Any code other than 200 leaves myResourcesDict as it was before this call.
                    if (code == 200)
                    {
                        var myResources = new List<MyResource>();
                        
                        foreach (var resourceItem in dynObj.productLibraryServResponse.products)
                        {
                            // The thumbnail URL is read once and copied into the thumbnail, cart
                            // and cover image fields.
                            string thumbnailImageURL = HasJsonProperty(resourceItem, "thumnailImage") ? resourceItem.thumnailImage : string.Empty;

                            // Each missing property falls back to a default: an empty string, 0,
                            // false or null. For parent, parentId is taken only when parent is
                            // present and its string form is non-empty.
                            myResources.Add(
                                new MyResource()
                                {
                                    productId = HasJsonProperty(resourceItem, "productId") ? resourceItem.productId : string.Empty,
                                    productType = HasJsonProperty(resourceItem, "productType") ? resourceItem.productType : string.Empty,
                                    title = HasJsonProperty(resourceItem, "title") ? resourceItem.title : string.Empty,
                                    thumnailImage = thumbnailImageURL,
                                    cartImage = thumbnailImageURL,
                                    coverImage = thumbnailImageURL,
                                    thumbnailVersion = HasJsonProperty(resourceItem, "thumbnailVersion") ? resourceItem.thumbnailVersion : 0,
                                    parent = HasJsonProperty(resourceItem, "parent") ? (!String.IsNullOrEmpty(Convert.ToString(resourceItem.parent)) ? resourceItem.parent.parentId : string.Empty) : string.Empty,
                                    folder = HasJsonProperty(resourceItem, "folder") ? resourceItem.folder : false,
                                    filterList = HasJsonProperty(resourceItem, "filterList") ? resourceItem.filterList : null,
                                    downloadPath = HasJsonProperty(resourceItem, "downloadPath") ? resourceItem.downloadPath : string.Empty,
                                    contentAesKey = HasJsonProperty(resourceItem, "contentAesKey") ? resourceItem.contentAesKey : string.Empty,
                                    contentVersion = HasJsonProperty(resourceItem, "contentVersion") ? resourceItem.contentVersion : string.Empty,
                                    forceUpdate = HasJsonProperty(resourceItem, "forceUpdate") ? resourceItem.forceUpdate : false,
                                    createdBy = HasJsonProperty(resourceItem, "createdBy") ? resourceItem.createdBy : string.Empty,
                                    lastModified = HasJsonProperty(resourceItem, "lastModified") ? resourceItem.lastModified : string.Empty
                                });
                        }

                        // ToDictionary throws on a duplicate productId. In that case the exception
                        // is caught below, myResourcesDict keeps its old value and
                        // AddMyResourceInProductActivationList is skipped.
                        myResourcesDict = myResources.ToDictionary(res => res.productId);
                        AddMyResourceInProductActivationList();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with message and stack trace, then swallowed.
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager :: OnMyResourcesResponse() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            finally
            {
                // The token goes into the query string. The value returned by
                // OnTeacherProductActivationResponse(strUserName) is passed as the third argument.
                GetResponseFromRESTServicesWithPostData(Config.TeacherProductActivationURL + "?token=" + strToken, postData, OnTeacherProductActivationResponse(strUserName));
            }
        }
    }
}
