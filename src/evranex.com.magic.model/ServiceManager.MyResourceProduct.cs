/*
 * Builds a vo.Product from one dynamic JSON entry of a resource listing, or returns null when the
 * entry has no product ID or no valid grid thumbnail URL. Optional JSON properties are read behind
 * HasProperty or HasJsonProperty checks, with empty strings or fixed values as defaults, and many
 * fields are simply set to constants. The download URL is assembled by CreateProductDownloadPath
 * from the entry and the Config settings. The method also looks up any stored copy of the product
 * through DatabaseManager and compares versions and download state to decide ForceUpdate.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using evranex.com.magic.enums;
using System.Data;
using evranex.com.utils;
using evranex.com.magic.config;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        /// <summary>
        /// Reads members of data by name at runtime, so the shape of the JSON decides what is set;
        /// the product is returned only after the two required checks pass.
        /// </summary>
        private vo.Product ConvertJsonMyResourcesToProduct(dynamic data, bool bUpdateKey)
        {
            string sProductType;
            string sProductGridImagePath;
            string sProductListImagePath;
            string sDownloadPath;
            string filterType;
            string filterRange;
            vo.ProductFilters productFilter;
            string sVersion;
            string sExistingVersion;
            string sReturnValue;

            vo.Product _currentProduct = new vo.Product();

            // Convert.ToString lets a numeric productId such as 123 become "123"; a missing or
            // empty ID stops the method before anything else is read.
            _currentProduct.ID = (HasProperty(data, "productId") == true ? Convert.ToString(data.productId) : string.Empty);
            if (string.IsNullOrEmpty(_currentProduct.ID))
            {
                return null;
            }

            _currentProduct.Name = (HasProperty(data, "title") == true ? data.title : string.Empty);
            _currentProduct.Author = string.Empty;
            sProductType = (HasProperty(data, "productType") == true ? data.productType : string.Empty);

            _currentProduct.Type = GetProductType(sProductType);
            // Compares the lowercased enum name with "folder"; the two branches differ only in the
            // Folder flag.
            if (_currentProduct.Type.ToString().ToLower() == "folder")
            {
                _currentProduct.Folder = true;
                _currentProduct.IsProductExtracted = false;
                _currentProduct.IsArchivable = true;
            }
            else
            {
                _currentProduct.Folder = false;
                _currentProduct.IsProductExtracted = false;
                _currentProduct.IsArchivable = true;
            }

            // To set thumbnail path
            sProductGridImagePath = (HasProperty(data, "thumnailImage") == true ? data.thumnailImage : string.Empty);
            // The entry is dropped when the property is absent, empty or not a valid URL.
            if (string.IsNullOrEmpty(sProductGridImagePath) || !CommonUtil.IsValidUrl(sProductGridImagePath))
            {
                // At least one thumbnail path must be in json, in absence, will consider product invalid
                return null;
            }
            _currentProduct.GridImagePath = sProductGridImagePath;

            sProductListImagePath = (HasProperty(data, "cartImage") == true ? data.cartImage : string.Empty);
            // When cartImage is unusable the list image falls back to the grid image, so every
            // returned product has a list image URL.
            if (string.IsNullOrEmpty(sProductListImagePath) || !CommonUtil.IsValidUrl(sProductListImagePath))
            {
                _currentProduct.ListImagePath = _currentProduct.GridImagePath;
            }
            else
            {
                _currentProduct.ListImagePath = sProductListImagePath;
            }

            _currentProduct.ThumbnailHeight = 0;
            _currentProduct.ThumbnailWidth = 0;
            _currentProduct.Description = string.Empty;
            _currentProduct.ISBN10 = string.Empty;
            _currentProduct.ISBN13 = string.Empty;
            _currentProduct.LaunchToolId = "0";
            _currentProduct.LaunchToolType = "";
            _currentProduct.PssUpdatePswdVisibility = false;
            _currentProduct.ReadingLevel = string.Empty;
            _currentProduct.ShowReadingLevelInfo = false;
            _currentProduct.UDID = Network.MACAddress;

            if (_currentProduct.Type == ProductType.DTBView || _currentProduct.Type == ProductType.htmlview || _currentProduct.Type == ProductType.webview)
            {
                _currentProduct.ProductServerPath = _currentProduct.GridImagePath;
            }

            sDownloadPath = (HasProperty(data, "downloadPath") == true ? data.downloadPath : string.Empty);
            // Products of type dtb or webview always get an empty server path, as does any entry
            // whose downloadPath is missing or is not a valid URL.
            if (string.IsNullOrEmpty(sDownloadPath) || !CommonUtil.IsValidUrl(sDownloadPath)
                || _currentProduct.Type == ProductType.dtb 
                || _currentProduct.Type == ProductType.webview 
                )
            {
                _currentProduct.ProductServerPath = string.Empty;

            }
            else
            {
                // The raw data.downloadPath is passed on together with the product ID, the MAC
                // address and the AppID, DeviceType, Tenant and DownloadPath settings from Config.
                _currentProduct.ProductServerPath = CreateProductDownloadPath(_currentProduct.ID, Network.MACAddress, data.downloadPath, 
                    Config.AppID, 
                    Config.DeviceType, 
                    Config.Tenant, 
                    Config.DownloadPath);
            }

            _currentProduct.ManageSessionData = true;
            _currentProduct.CollectionChangable = true;
            _currentProduct.RenderMetadata = string.Empty;
            _currentProduct.SysDate = string.Empty;
            _currentProduct.SubStartDate = string.Empty;
            _currentProduct.SubExpiryDate = string.Empty;
            // As the values starts from 1 and the value for 0 is the highest
            // taking the max value as 32767 assuming there won't be 32767 products

            _currentProduct.ProductOrder = short.MaxValue.ToString();

            // Checking whether data have filterList, if then retriving the filter values and populating the listProductfilter object.
            if (HasProperty(data, "filterList") == true)
            {
                // The list is created only when filterList is present; otherwise
                // ListProductFilters keeps whatever the Product constructor gave it.
                _currentProduct.ListProductFilters = new List<vo.ProductFilters>();
                foreach (var objFilter in data.filterList)
                {
                    // Each filter entry is read through .Value, so name and range are expected to
                    // be token objects rather than plain strings.
                    filterType = objFilter.name.Value.ToString();
                    filterRange = objFilter.range.Value.ToString();

                    // An empty popularcat range is replaced by the product type name, for example
                    // a DTBView product gets "DTBView"; an empty productmetalanguage range becomes
                    // "0"; any other filter keeps its range as given, even when empty.
                    if (filterType == "popularcat" && string.IsNullOrEmpty(filterRange))
                    {
                        filterRange = Convert.ToString(_currentProduct.Type);
                    }
                    else if (filterType == "productmetalanguage" && string.IsNullOrEmpty(filterRange))
                    {
                        filterRange = "0";
                    }

                    productFilter = new vo.ProductFilters(filterType, filterRange);
                    _currentProduct.ListProductFilters.Add(productFilter);
                }
            }

            _currentProduct.ResourceType = ResourceType.Product;

            // Get the parent
            _currentProduct.Parent = (HasProperty(data, "parent") == true ? data.parent : string.Empty);

            _currentProduct.OptionalUpdate = false;
            _currentProduct.UpdateType = ContentUpdateType.FILE_UPDATED;


            // An entry without contentVersion is treated as version "1".
            sVersion = (HasProperty(data, "contentVersion") == true ? data.contentVersion : "1");
            _currentProduct.Version = sVersion;

            // Fetch the product from library
            DataSet ds = DatabaseManager.Instance.FetchProductInfo(_currentProduct.ID);
            // The version check runs only when a stored row exists in the "Products" table; for a
            // new product ForceUpdate is not assigned here.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables["Products"].Rows.Count > 0)
            {
                sExistingVersion = string.Empty;
                // The stored version is trimmed so stray whitespace in the database does not make
                // equal versions compare as different.
                sExistingVersion = string.IsNullOrEmpty(Convert.ToString(ds.Tables["Products"].Rows[0]["Version"]).Trim()) ? string.Empty : Convert.ToString(ds.Tables["Products"].Rows[0]["Version"]).Trim();
                sReturnValue = string.Empty;
                // Going through Convert.ToString turns a boolean true into "True", which the
                // lowercased comparisons below accept.
                sReturnValue = Convert.ToString((HasProperty(data, "forceUpdate") == true ? data.forceUpdate : false));

                // A false, empty or missing forceUpdate clears the flag; any value other than
                // "true" or "false" leaves ForceUpdate unassigned.
                if (sReturnValue.ToLower().Trim().Equals("false") || string.IsNullOrEmpty(sReturnValue.Trim()))
                {
                    _currentProduct.ForceUpdate = false;
                }
                else if (sReturnValue.ToLower().Trim().Equals("true")
                    && !Convert.ToString(_currentProduct.Version).Equals(sExistingVersion)
                    && ds.Tables["Products"].Rows[0]["IsProductDownloaded"].ToString().Trim().ToUpper().Equals("YES"))
                {
                    // All three conditions must hold. For example, with stored version "2",
                    // incoming version "3" and IsProductDownloaded equal to "yes" in any case, the
                    // flag is set; with stored version "3" it is not assigned.
                    _currentProduct.ForceUpdate = true;
                }
            }

            _currentProduct.KeyWords = string.Empty;
            _currentProduct.ThumbnailVersion = (HasProperty(data, "thumbnailVersion") == true ? Convert.ToString(data.thumbnailVersion) : string.Empty);
            _currentProduct.ReaderThemeID = "0";
            _currentProduct.ReaderThemeVersion = "0";
            // Favourite and Assigned are worked out by helper methods from the same JSON entry.
            _currentProduct.Favourite = IsFavourite(data);
            _currentProduct.Assigned = IsAssigned(data);
            // The descriptive metadata fields use HasJsonProperty instead of HasProperty, and each
            // one defaults to an empty string when its property is absent.
            _currentProduct.Genre = (HasJsonProperty(data, "genreNames") == true ? GetGenreNames(data) : string.Empty);
            _currentProduct.LexileLevel = (HasJsonProperty(data, "readingLevel") == true ? data.readingLevel : string.Empty);
            _currentProduct.DraReadingLevel = (HasJsonProperty(data, "draLevelDisplayName") == true ? data.draLevelDisplayName : string.Empty);
            _currentProduct.GuidedReadingLevel = (HasJsonProperty(data, "guidedReadingLevelTitle") == true ? data.guidedReadingLevelTitle : string.Empty);
            _currentProduct.Language = (HasJsonProperty(data, "languageTitle") == true ? data.languageTitle : string.Empty);
            _currentProduct.GradeFrom = (HasJsonProperty(data, "gradeFromName") == true ? data.gradeFromName : string.Empty);
            _currentProduct.GradeTo = (HasJsonProperty(data, "gradeToName") == true ? data.gradeToName : string.Empty);
            _currentProduct.GradeLevel = (HasJsonProperty(data, "gradeLevel") == true ? data.gradeLevel : string.Empty);
            _currentProduct.BookType = (HasJsonProperty(data, "bookType") == true ? data.bookType : string.Empty);
            _currentProduct.Publisher = (HasJsonProperty(data, "publisherTitle") == true ? data.publisherTitle : string.Empty);
            _currentProduct.ReadingEarly = (HasJsonProperty(data, "readingEarly") == true ? data.readingEarly : string.Empty);
            _currentProduct.TCMReadingLevel = (HasJsonProperty(data, "tcmReadingLevel") == true ? data.tcmReadingLevel : string.Empty);
            _currentProduct.Subject = (HasJsonProperty(data, "subject") == true ? data.subject : string.Empty);
            _currentProduct.Subject2 = (HasJsonProperty(data, "subject2") == true ? data.subject2 : string.Empty);
            _currentProduct.AgeFrom = (HasJsonProperty(data, "ageFrom") == true ? data.ageFrom : string.Empty);
            _currentProduct.AgeTo = (HasJsonProperty(data, "ageTo") == true ? data.ageTo : string.Empty);

            // Every field not set above keeps the default given by the vo.Product constructor.
            return _currentProduct;
        }
    }
}
