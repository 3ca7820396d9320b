/*
 * Turns one dynamic JSON product record from the service into a Product value object, or returns
 * null when the ID is missing or a required image or download URL fails validation. Plain fields
 * are copied with empty-string or "0" defaults. The key, version and update flags combine the JSON
 * with the product's row fetched from the local database through DatabaseManager. The method reads
 * Syncing and Config settings and writes the class field _strSysDate, so its result depends on
 * that shared state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Timers;
using System.Windows;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.vo;
using evranex.com.utils;


namespace evranex.com.magic.model
{
    public partial class ServiceManager 
    {   
        private Product ConvertJsonToProduct(dynamic data, bool bUpdateKey)
        {
            string strValue = string.Empty;
            string tempStr = string.Empty;

            Product objProduct = new Product();

            // productId is the only field whose absence rejects the record before any other work.
            strValue = data.productId;

            if (String.IsNullOrEmpty(strValue))
            {
                return null;
            }
            objProduct.ID = strValue;

            strValue = data.title;
            objProduct.Name = String.IsNullOrEmpty(strValue) ? string.Empty : strValue;

            strValue = data.author;
            objProduct.Author = String.IsNullOrEmpty(strValue) ? string.Empty : strValue;

            strValue = data.cartImage;
            // A missing or invalid cartImage URL rejects the whole product; thumnailImage below
            // follows the same rule.
            if (String.IsNullOrEmpty(strValue) || !CommonUtil.IsValidUrl(strValue))
            {
                return null;
            }
            objProduct.ListImagePath = String.IsNullOrEmpty(strValue) ? string.Empty : strValue;

            strValue = data.thumnailImage;
            if (String.IsNullOrEmpty(strValue) || !CommonUtil.IsValidUrl(strValue))
            {
                return null;
            }
            objProduct.GridImagePath = String.IsNullOrEmpty(strValue) ? string.Empty : strValue;
            // An absent height or width becomes 0.
            objProduct.ThumbnailHeight = data.thumbnailImgHgt != null ? data.thumbnailImgHgt : 0;
            objProduct.ThumbnailWidth = data.thumbnailImgWdt != null ? data.thumbnailImgWdt : 0;

            strValue = data.description;
            objProduct.Description = String.IsNullOrEmpty(strValue) ? string.Empty : strValue;

            strValue = data.isbn10;
            objProduct.ISBN10 = String.IsNullOrEmpty(strValue) ? string.Empty : strValue;

            strValue = data.isbn13;
            objProduct.ISBN13 = String.IsNullOrEmpty(strValue) ? string.Empty : strValue;

            strValue = data.productType;
            objProduct.Type = GetProductType(strValue);
            
            strValue = data.launchToolId;
            objProduct.LaunchToolId = String.IsNullOrEmpty(strValue) ? "0" : strValue;

            strValue = data.launchToolType;
            objProduct.LaunchToolType = String.IsNullOrEmpty(strValue) ? "" : strValue;
            // True only for App products whose launch tool type is not "sso tile" in any letter
            // case. LaunchToolType was defaulted to "" above, so ToLower is never called on null.
            objProduct.PssUpdatePswdVisibility = objProduct.Type.Equals(ProductType.App)
                                               &&
                                                 !objProduct.LaunchToolType.ToLower().Equals("sso tile");

            strValue = data.readingLevel;
            objProduct.ReadingLevel = String.IsNullOrEmpty(strValue) ? string.Empty : strValue;
            // ReadingLevel was already forced to non-null, so in effect this is a whitespace-only
            // test.
            objProduct.ShowReadingLevelInfo = (objProduct.ReadingLevel != null && objProduct.ReadingLevel.Trim() != string.Empty);

            // The device identifier sent with the product is the machine's MAC address.
            objProduct.UDID = Network.MACAddress;

            // Value is read only when the downloadPath token exists, so a record without it yields
            // an empty string here.
            strValue = data.downloadPath != null ? data.downloadPath.Value : string.Empty;
            tempStr = strValue;
            
            // App and MyTools products carry no server path and skip URL validation. Every other
            // type must supply a valid download URL or the product is rejected.
            if (objProduct.Type == ProductType.App || objProduct.Type == ProductType.MyTools_Link || objProduct.Type == ProductType.MyTools_Application)
            {
                objProduct.ProductServerPath = string.Empty;
            }
            else
            {
                if (String.IsNullOrEmpty(tempStr) || !CommonUtil.IsValidUrl(tempStr))
                {                    
                    return null;
                }
                // The stored path is built by CreateProductDownloadPath from the raw URL plus the
                // product ID, MAC address and Config values, not copied as-is.
                objProduct.ProductServerPath = String.IsNullOrEmpty(data.downloadPath.Value) ? string.Empty
                        : CreateProductDownloadPath(objProduct.ID, Network.MACAddress, data.downloadPath.Value, Config.AppID, Config.DeviceType, Config.Tenant, Config.DownloadPath);
            }

            // Every converted product starts unextracted, archivable, with session data managed
            // and its collection changeable.
            objProduct.IsProductExtracted = false;
            objProduct.IsArchivable = true;
            objProduct.ManageSessionData = true;
            objProduct.CollectionChangable = true;

            strValue = data.renderMetadata;
            objProduct.RenderMetadata = String.IsNullOrEmpty(strValue) ? string.Empty : strValue;

            // Each date that is present is formatted with GetFormatedDateTimeString. sysDate is
            // also cached in _strSysDate, so the last converted product that has one sets that
            // field.
            if (data.sysDate != null)
            {
                DateTime dt = data.sysDate;
                objProduct.SysDate = String.IsNullOrEmpty(dt.ToString()) ? string.Empty : GetFormatedDateTimeString(dt);
                _strSysDate = objProduct.SysDate;
            }

            if (data.subStartDate != null)
            {
                DateTime dt = data.subStartDate;
                objProduct.SubStartDate = String.IsNullOrEmpty(dt.ToString()) ? string.Empty : GetFormatedDateTimeString(dt);
            }

            if (data.subExpiryDate != null)
            {
                DateTime dt = data.subExpiryDate;
                objProduct.SubExpiryDate = String.IsNullOrEmpty(dt.ToString()) ? string.Empty : GetFormatedDateTimeString(dt);
            }

            strValue = data.productOrder;
            // A missing or zero order becomes short.MaxValue, "32767", placing the product after
            // all ordered ones; for example, "0" becomes "32767" and "5" stays "5".
            objProduct.ProductOrder = (!String.IsNullOrEmpty(strValue) && Convert.ToInt32(strValue) != 0) ? strValue : short.MaxValue.ToString(); //Set the maximum value to product order, so that product comes last in the shelf

            // Presence is tested by searching the object's text form for the name, so the loop
            // runs whenever "filterList" appears anywhere in that text.
            if (data.ToString().Contains("filterList"))
            {
                objProduct.ListProductFilters = new List<ProductFilters>();
                foreach (dynamic obj in data.filterList)
                {
                    ProductFilters objFilter = new ProductFilters(obj.name.Value.ToString(), obj.range.Value.ToString());
                    objProduct.ListProductFilters.Add(objFilter);
                }
            }

            string strStoredVersion = String.Empty;
            string strVersion = string.Empty;
            string strProductKey = string.Empty;

            strVersion = data.contentVersion;

            strVersion = String.IsNullOrEmpty(strVersion) ? "" : strVersion;

            {
                // The stored row for this product ID drives the key and update decisions below;
                // the DataSet is expected to contain a "Products" table.
                DataSet ds = DatabaseManager.Instance.FetchProductInfo(objProduct.ID);
                strProductKey = data.contentAesKey;

                if (ds.Tables["Products"].Rows.Count == 0 || string.IsNullOrEmpty(ds.Tables["Products"].Rows[0]["Version"].ToString()))
                {
                    strStoredVersion = "";

                    // The incoming contentAesKey is used only when it is non-empty, no sync is
                    // running and bUpdateKey is true. Otherwise an unknown product gets an empty
                    // key, and a known one gets DecodeData applied to its stored ProductAuth.
                    if (!string.IsNullOrEmpty(strProductKey) && !Syncing && bUpdateKey != false)
                        objProduct.Key = strProductKey;
                    else
                        objProduct.Key = string.Empty;
                }
                else
                {
                    strStoredVersion = ds.Tables["Products"].Rows[0]["Version"].ToString().Trim();

                    if (!string.IsNullOrEmpty(strProductKey) && !Syncing && bUpdateKey != false)
                        objProduct.Key = strProductKey;
                    else
                        objProduct.Key = DecodeData(ds.Tables["Products"].Rows[0]["ProductAuth"].ToString().Trim());
                }
                
                // The update flags are decided in order. No stored row means no update. A stored
                // product that is not downloaded, or notifications turned off in Config, means no
                // update. A missing or unchanged version means no update. Only a differing version
                // reaches forceUpdate.
                if (ds.Tables["Products"].Rows.Count == 0)
                {
                    objProduct.OptionalUpdate = false;
                    objProduct.ForceUpdate = false;
                    objProduct.Version = "";                   
                }
                else if ((ds.Tables["Products"].Rows[0]["IsProductDownloaded"].ToString().Trim().ToUpper()).Equals("NO") || !Config.ContentUpdateNotification)
                {
                    objProduct.OptionalUpdate = false;
                    objProduct.ForceUpdate = false;
                    objProduct.Version = "";                    
                }
                else if (String.IsNullOrEmpty(strVersion) || (strStoredVersion).Equals(strVersion))
                {
                    objProduct.OptionalUpdate = false;
                    objProduct.ForceUpdate = false;
                    objProduct.Version = strStoredVersion;                    
                }
                else
                {
                    objProduct.Version = strVersion;                    
                    tempStr = string.Empty;

                    tempStr = data.forceUpdate;

                    tempStr = String.IsNullOrEmpty(tempStr) ? "" : tempStr;

                    // For example, "FALSE" or an empty value gives an optional update, " true "
                    // gives a forced update, and any other text such as "yes" sets neither flag.
                    if (tempStr.ToLower().Trim().Equals("false") || String.IsNullOrEmpty(tempStr.Trim()))
                    {
                        objProduct.OptionalUpdate = true;
                        objProduct.ForceUpdate = false;                        
                    }
                    else if ((tempStr.ToLower().Trim()).Equals("true"))
                    {
                        objProduct.OptionalUpdate = false;
                        objProduct.ForceUpdate = true;                        
                    }
                    else
                    {
                        objProduct.OptionalUpdate = false;
                        objProduct.ForceUpdate = false;                        
                    }
                }


                // The analytics option shows only for Book products, and only while
                // ComponentVisibilityManager allows the analytics button.
                objProduct.BookInfoAnalyticsVisbility = objProduct.Type.Equals(ProductType.Book) && ComponentVisibilityManager.Instance.AnalyticsButtonVisibility;
                objProduct.UpdateType = ContentUpdateType.SKIP;
            }
            
            // The Version on the returned product is the incoming contentVersion, or empty when it
            // is absent. The update flags chosen above stay as they are.
            strVersion = data.contentVersion;
            strVersion = String.IsNullOrEmpty(strVersion) ? string.Empty : strVersion;
            objProduct.Version = strVersion;   
            strVersion = string.Empty;

            // Tags are joined with a trailing separator after removing CRLF pairs; tags "a" and
            // "b" give "a|b|", and no tags give an empty string.
            if (data.ToString().Contains("listTagName"))
            {
                foreach (dynamic obj in data.listTagName)
                {
                    string str = obj.Value.ToString().Replace("\r\n","");
                    strVersion = strVersion + str + "|";
                }
            }
            objProduct.KeyWords = String.IsNullOrEmpty(strVersion) ? string.Empty : strVersion;
            strVersion = string.Empty;


            // A missing theme ID or version defaults to "0", as does thumbnailVersion below.
            strValue = data.readerThemeId;
            objProduct.ReaderThemeID = String.IsNullOrEmpty(strValue) ? "0" : strValue;
            strValue = data.readerThemeVersion;
            objProduct.ReaderThemeVersion = String.IsNullOrEmpty(strValue) ? "0" : strValue;

            // Only "1" or "true" in any case marks the product as a teacher/school resource; every
            // other value, including an absent one, gives NONE.
            strValue = data.isAvlToTeachers;
            if (String.IsNullOrEmpty(strValue))
            {
                objProduct.ResourceType = ResourceType.NONE;
            }
            else if (strValue.Equals("1") || strValue.ToLower().Equals("true"))
            {
                objProduct.ResourceType = ResourceType.TEACHERS_SCHOOL;
            }
            else
            {
                objProduct.ResourceType = ResourceType.NONE;
            }

            strValue = data.thumbnailVersion;
            objProduct.ThumbnailVersion = String.IsNullOrEmpty(strValue) ? "0" : strValue;

            // Converted products are always top-level items, never folders.
            objProduct.Folder = false;
            objProduct.Parent = "";

            // Favourite and assigned state come from helpers that read the same JSON record.
            objProduct.Favourite = IsFavourite(data);
            objProduct.Assigned = IsAssigned(data);

            // Each optional metadata field is read only when HasJsonProperty finds its key;
            // otherwise it is set to an empty string.
            objProduct.Genre  = HasJsonProperty(data, "genreNames") ? GetGenreNames(data) : string.Empty;

            // LexileLevel is read from the same readingLevel property that filled ReadingLevel
            // above.
            objProduct.LexileLevel = HasJsonProperty(data, "readingLevel") ? data.readingLevel : string.Empty;

            objProduct.DraReadingLevel = HasJsonProperty(data, "draLevelDisplayName") ? data.draLevelDisplayName : string.Empty;
            objProduct.GuidedReadingLevel = HasJsonProperty(data, "guidedReadingLevelTitle") ? data.guidedReadingLevelTitle : string.Empty;
            objProduct.Language = HasJsonProperty(data, "languageTitle") ? data.languageTitle : String.Empty;
            objProduct.GradeFrom = HasJsonProperty(data, "gradeFromName") ? data.gradeFromName : String.Empty;
            objProduct.GradeTo = HasJsonProperty(data, "gradeToName") ? data.gradeToName : String.Empty;
            objProduct.GradeLevel = HasJsonProperty(data, "gradeLevel") ? data.gradeLevel : String.Empty;
            objProduct.BookType = HasJsonProperty(data, "bookType") ? data.bookType : String.Empty;
            objProduct.Publisher = HasJsonProperty(data, "publisherTitle") ? data.publisherTitle : String.Empty;
            objProduct.ReadingEarly = HasJsonProperty(data, "readingEarly") ? data.readingEarly : String.Empty;
            objProduct.TCMReadingLevel = HasJsonProperty(data, "tcmReadingLevel") ? data.tcmReadingLevel : String.Empty;
            objProduct.Subject = HasJsonProperty(data, "subject") ? data.subject : String.Empty;
            objProduct.Subject2 = HasJsonProperty(data, "subject2") ? data.subject2 : String.Empty;
            objProduct.AgeFrom = HasJsonProperty(data, "ageFrom") ? data.ageFrom : String.Empty;
            objProduct.AgeTo = HasJsonProperty(data, "ageTo") ? data.ageTo : String.Empty;



            // Reaching this point means the ID, both image URLs and, for downloadable types, the
            // download URL all passed validation.
            return objProduct;
        }
    }
}
