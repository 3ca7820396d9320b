/*
 * Turns the product list fetched from the service into local database updates and UI notifications
 * during a sync. OnJSONReceived walks the fetched products. For each one already named in the
 * downloaded-products list, it reconciles version flags, filter ranges and the product row in the
 * database, rebuilds a Product from the stored row through AddUpdatedProduct, and removes it from
 * the shared _lstProducts. Whatever is left in _lstProducts sets the thumbnail count and goes to a
 * background StartDownload thread; when nothing is left, the sync-complete event fires instead.
 * Stored text is decrypted through DecodeData, and products whose thumbnail version changed are
 * re-fetched through ProcessThumbnailUpdate. The remaining methods map service strings to enums,
 * escape quotes for SQL literals, fill URL templates and issue GET or POST REST calls, which are
 * all skipped in read-only mode.
 */
using System;
using System.IO;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Globalization;
using System.Collections.Generic;
using System.Windows.Threading;
using evranex.com.utils;
using evranex.com.magic.events;
using evranex.com.magic.enums;
using evranex.com.magic.config;
using evranex.com.magic.vo;
using evranex.com.magic.vo.backgroundTasks;
using evranex.com.magic.backgroundTasks;
namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        #region Functions

        /// <summary>
        /// Returns the time as UTC text in "MM-dd-yyyy HH:mm:ss" form, using the invariant culture
        /// so month and day order and digits do not depend on the machine's locale.
        /// </summary>
        private string GetFormatedDateTimeString(DateTime objDateTime)
        {
            // ToUniversalTime treats Local and Unspecified values as local time and leaves Utc
            // values unchanged, so callers should pass a value whose Kind is set correctly.
            string str = objDateTime.ToUniversalTime().ToString("MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            string strDate = str.Split(' ')[0];
            string strTime = str.Split(' ')[1];

            string[] strDateArr = strDate.Split('-');
            string[] strTimeArr = strTime.Split(':');

            // The parts are read back by position: year from index 2 of the date, month from 0,
            // day from 1. They rebuild a Utc DateTime, which formats to the same text as the
            // string above.
            DateTime dtCreated = new DateTime(int.Parse(strDateArr[2]), int.Parse(strDateArr[0]),
                int.Parse(strDateArr[1]), int.Parse(strTimeArr[0]), int.Parse(strTimeArr[1]),
                int.Parse(strTimeArr[2]), DateTimeKind.Utc);

            return dtCreated.ToString("MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Matching ignores case because the input is lowercased first, so "PDF" and "pdf" both
        /// give PRODUCT_TYPE_PDF. A null string throws a NullReferenceException at ToLower.
        /// </summary>
        private ProductType GetProductType(string strProductType)
        {
            // Several service spellings share one type, for example "doc", "docx" and "word" all
            // map to PRODUCT_TYPE_WORD, and "books" maps to PRODUCT_TYPE_EBOOK.
            switch (strProductType.ToLower())
            {
                case "books":
                case "ebook":
                    return ProductType.PRODUCT_TYPE_EBOOK;
                    
                case "audio":
                    return ProductType.PRODUCT_TYPE_AUDIO;
                    
                case "video":
                    return ProductType.PRODUCT_TYPE_VIDEO;
                   
                case "game":
                    return ProductType.PRODUCT_TYPE_GAME;
                   
                case "simulation":
                    return ProductType.PRODUCT_TYPE_SIMULATION;
                    
                case "scorm":
                    return ProductType.PRODUCT_TYPE_SCORM;
                     
                case "pdf":
                    return ProductType.PRODUCT_TYPE_PDF;
                              
                case "ext_resource":
                    return ProductType.PRODUCT_TYPE_RESOURCE_LINK;
                    
                case "doc":
                case "docx":
                case "word":
                    return ProductType.PRODUCT_TYPE_WORD;
                    
                case "xls":
                case "xlsx":
                case "excel":
                    return ProductType.PRODUCT_TYPE_EXCEL;
                    
                case "ppt":
                case "pptx":
                case "power_point":
                    return ProductType.PRODUCT_TYPE_POWERPOINT;
                    
                case "course":
                    return ProductType.PRODUCT_TYPE_COURSE;
                    
                case "assessment":
                    return ProductType.PRODUCT_TYPE_ASSESSMENT;
                    
                case "folder":
                    return ProductType.PRODUCT_TYPE_FOLDER;

                case "link":
                    return ProductType.PRODUCT_TYPE_WEBLINK;

                case "lti_tool":
                    return ProductType.PRODUCT_TYPE_LTI;

                // Any unrecognised type string falls back to PRODUCT_TYPE_NONE rather than
                // throwing.
                default:
                    return ProductType.PRODUCT_TYPE_NONE;
            }
        }

        /// <summary>
        /// Maps a subject name to SubjectType without regard to case, so "Math" gives
        /// SUBJECT_TYPE_MATHS. Names not listed become SUBJECT_TYPE_OTHERS, and a null name throws
        /// at ToLower.
        /// </summary>
        private SubjectType GetSubjectType(string strSubject)
        {
            switch (strSubject.ToLower())
            {
                case "language arts":
                    return SubjectType.SUBJECT_TYPE_LANGUAGE_ARTS;
                    
                case "science":
                    return SubjectType.SUBJECT_TYPE_SCIENCE;

                // Four spellings of mathematics are accepted because the service may send any of
                // them.
                case "maths":
                case "mathematic":
                case "math":
                case "mathematics":
                    return SubjectType.SUBJECT_TYPE_MATHS;

                case "general knowledge":
                    return SubjectType.SUBJECT_TYPE_GENERAL_KNOWLEDGE;

                case "social studies":
                    return SubjectType.SUBJECT_TYPE_SOCIAL_STUDIES;

                case "health & sports":
                    return SubjectType.SUBJECT_TYPE_HEALTH_SPORTS;

                default:
                    return SubjectType.SUBJECT_TYPE_OTHERS;
            }
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL string literal. For
        /// example, O'Neil becomes O''Neil. Null passes through as null.
        /// </summary>
        private static string EscapeSqlValue(string strValue)
        {
            return strValue == null ? null : strValue.Replace("'", "''");
        }

        /// <summary>
        /// Runs after the product JSON has been fetched and parsed into _lstProducts. On success it
        /// reconciles already-downloaded products with the database and starts thumbnail downloads
        /// for the rest. On a service error it only ends the sync, and it adds an error message
        /// when no sync is in progress. In every case it finishes by raising the expired-products
        /// event.
        /// </summary>
        private void OnJSONReceived(bool bHasServiceError)
        {
            if (!bHasServiceError)
            {
                // A copy is iterated because matched entries are removed from _lstProducts inside
                // the loop, and removing from the list being enumerated would throw.
                List<KeyValuePair<string, Product>> lstNewProducts = new List<KeyValuePair<string, Product>>();

                foreach (KeyValuePair<string, Product> objProduct in _lstProducts)
                {
                    lstNewProducts.Add(objProduct);
                }
                
                // _strDownloadedProducts is a comma-separated list of product IDs. When it is
                // empty, no product is reconciled and every fetched product stays in _lstProducts.
                if (!string.IsNullOrEmpty(_strDownloadedProducts))
                {
                    // IDs are compared as exact strings, so a space after a comma would stop an ID
                    // from matching.
                    string[] strProductId = _strDownloadedProducts.Split(new char[1] { ',' });
                    // Updating Product Info
                    foreach (KeyValuePair<string, Product> objInfo in lstNewProducts)
                    {
                        if(strProductId != null)
                        if (strProductId.Contains(objInfo.Key))
                        {
                            // Only products that already have a database row are reconciled; a
                            // listed ID with no row is left in _lstProducts.
                            DataSet objProductDS = DatabaseManager.Instance.FetchProductInfo(objInfo.Key);

                            if (objProductDS.Tables["Products"].Rows.Count > 0)
                            {
                                // Update prompts are cleared when the stored version equals the
                                // fetched one, or when the stored isProductDownloaded text is
                                // exactly "no". A product that has not been downloaded has nothing
                                // to update.
                                if (objProductDS.Tables["Products"].Rows[0]["Version"].ToString().Trim().Equals(objInfo.Value.Version) ||
                                    objProductDS.Tables["Products"].Rows[0]["isProductDownloaded"].ToString().Trim().Equals("NO".ToLower()))
                                {
                                    objInfo.Value.OptionalUpdate = false;
                                    objInfo.Value.ForceUpdate = false;
                                }

                                // Collects new filter rows as SQL value tuples so they can be
                                // inserted in one call.
                                string strRange = String.Empty;

                                // Updating Product Filter Info
                                foreach (ProductFilters objProductFilters in objInfo.Value.ListProductFilters)
                                {
                                    // Each filter is looked up by product ID and filter name.
                                    // Filters that exist are updated only when their range
                                    // changed, and missing ones are queued for insert.
                                    DataSet objProductInfo = DatabaseManager.Instance.
                                        FetchProductFilterInfo(objInfo.Value.ID, objProductFilters.Name);

                                    if (objProductInfo != null)
                                    {
                                        if (objProductInfo.Tables["ProductFilters"].Rows.Count > 0)
                                        {
                                            // The fetched range text is compared with the stored
                                            // FilterRange value, and the row is rewritten only
                                            // when they differ.
                                            if (!objProductFilters.Range.ToString().Equals(objProductInfo.Tables["ProductFilters"].
                                                Rows[0]["FilterRange"]))
                                            {
                                                DatabaseManager.Instance.UpdateProductFilterInfo(objInfo.Value.ID, objProductFilters);
                                            }
                                        }
                                        else
                                        {
                                            // Filters without a row are queued only if they have a
                                            // range. Each adds a tuple like ('7', 'Grade', '1-3'),
                                            // with a trailing comma, and every value is
                                            // quote-escaped.
                                            if (!string.IsNullOrEmpty(objProductFilters.Range))
                                                strRange += "('" + EscapeSqlValue(objInfo.Value.ID) + "', '" + EscapeSqlValue(objProductFilters.Name) + "', '" +
                                                    EscapeSqlValue(objProductFilters.Range) + "'),";
                                        }
                                    }
                                    else
                                    {
                                        // A null result from the filter lookup is treated like a
                                        // missing row, so the filter is queued for insert.
                                        if (!string.IsNullOrEmpty(objProductFilters.Range))
                                            strRange += "('" + EscapeSqlValue(objInfo.Value.ID) + "', '" + EscapeSqlValue(objProductFilters.Name) + "', '" +
                                                EscapeSqlValue(objProductFilters.Range) + "'),";
                                    }
                                }
                                // The last character is dropped to remove the trailing comma. For
                                // example, "('7','A','1'),('7','B','2')," becomes
                                // "('7','A','1'),('7','B','2')".
                                if (!string.IsNullOrEmpty(strRange))
                                    DatabaseManager.Instance.InsertProductFilterInfo(strRange.Substring(0, strRange.Length - 1));

                                // The flags passed here are the ones possibly cleared above, so a
                                // matching version or an undownloaded product is stored with no
                                // update prompt.
                                DatabaseManager.Instance.UpdateProductInfo(objInfo.Value, objInfo.Value.OptionalUpdate,
                                     objInfo.Value.ForceUpdate);

                                // Runs after UpdateProductInfo so that AddUpdatedProduct rebuilds
                                // the product from the freshly written row.
                                AddUpdatedProduct(objInfo.Key, objInfo.Value.ReaderThemeVersion, objInfo.Value.ThumbnailVersion.ToString());

                                // Removing the pair means only products needing a fresh download
                                // remain for the thumbnail count below.
                                _lstProducts.Remove(objInfo);
                            }
                        }
                    }
                }
                // The remaining count becomes the thumbnail total, and the downloaded counter is
                // reset, so progress starts from zero for this batch.
                if (_lstProducts.Count > 0)
                {
                    _iTotalThumbnailsToDownload = _lstProducts.Count;
                    _iTotalDownloadedThumbnails = 0;

                    if (productsInfoReceivedHandler != null)
                    {
                        ProductInfoReceivedEventArgs objArgs = new ProductInfoReceivedEventArgs();
                        objArgs.ProductsCount = _iTotalThumbnailsToDownload;

                        productsInfoReceivedHandler(this, objArgs);
                    }

                    // Downloads run on a separate named thread so this callback returns without
                    // waiting for them.
                    _thrdStartDownload = new Thread(StartDownload);
                    _thrdStartDownload.Name = "StartDownload";
                    _thrdStartDownload.Start();
                }
                else
                {
                    SendSynchronizeCompleteEvent();
                }             
            }
            else if(!Syncing)
            {
                // With no sync in progress the error is reported to the user as service error 12;
                // during a sync only the completion event is sent.
                SendSynchronizeCompleteEvent();
                SendServiceError(12, "COD500: ", false);
            }
            else
            {
                SendSynchronizeCompleteEvent();
            }

            // Raised after every outcome. Exceptions thrown by its handlers are logged and not
            // rethrown, so cleanup of expired products cannot break the sync callback.
            try
            {
                if (deleteExpiredProductsHandler != null)
                {
                    deleteExpiredProductsHandler(this, new EventArgs());
                }
            }
            catch(Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "OnJSONReceived() " +
                                                 ex.Message,
                                                    ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Rebuilds a Product from the stored database row, decrypting text columns. It then either
        /// hands the product on directly or, when the thumbnail version changed, sends it through
        /// the thumbnail refresh. Any conversion failure deletes the product from the database.
        /// </summary>
        private void AddUpdatedProduct(string strID, string strReaderThemeVersion, string strThumbnailVersion)
        {
            // Reads row 0 without checking the count; OnJSONReceived calls this only after
            // confirming the row exists.
            DataSet objProductInfo = DatabaseManager.Instance.FetchProductInfo(strID);

            DataRow objDataRow = objProductInfo.Tables["Products"].Rows[0];

            if (objDataRow["PRODUCTID"] != null)
            {
                try
                {
                    Product objProduct = new Product();

                    objProduct.ID = objDataRow["PRODUCTID"].ToString();
                    // Text columns are decrypted first and then have doubled quotes restored to
                    // single quotes, undoing the escaping used when they were written.
                    objProduct.Name = DecodeData(objDataRow["Title"].ToString()).Replace("''", "'");
                    objProduct.Author = DecodeData(objDataRow["Author"].ToString()).Replace("''", "'");
                    objProduct.ListImagePath = DecodeData(objDataRow["ListThumbnailPath"].ToString());
                    objProduct.GridImagePath = DecodeData(objDataRow["GridThumbnailPath"].ToString());
                    objProduct.ThumbnailHeight = Convert.ToInt32(DecodeData(objDataRow["ThumbnailHeight"].ToString()));
                    objProduct.ThumbnailWidth = Convert.ToInt32(DecodeData(objDataRow["ThumbnailWidth"].ToString()));
                    objProduct.Description = DecodeData(objDataRow["MetaData"].ToString()).Replace("''", "'");

                    objProduct.ISBN10 = DecodeData(objDataRow["ISBN10"].ToString());
                    objProduct.ISBN13 = DecodeData(objDataRow["ISBN13"].ToString());

                    objProduct.ReadingLevel = 
                        DecodeData(objDataRow["ReadingLevel"].ToString()).Replace("''", "'");

                    // Reading-level info is shown only when the decrypted level holds at least one
                    // non-whitespace character.
                    objProduct.ShowReadingLevelInfo = (objProduct.ReadingLevel != null && 
                        objProduct.ReadingLevel.Trim() != string.Empty) ? true : false;

                    objProduct.UDID = DecodeData(objDataRow["UDID"].ToString());
                    objProduct.ProductServerPath = DecodeData(objDataRow["ProductServerPath"].ToString());
                    objProduct.Subject = DecodeData(objDataRow["Subject"].ToString());
                    objProduct.Subject2 = DecodeData(objDataRow["Subject2"].ToString());
                    objProduct.RenderMetadata = DecodeData(objDataRow["RenderMetadata"].ToString());
                    // The download and extraction flags come from stored "yes" or "no" text
                    // compared without regard to case.
                    objProduct.IsDownloaded = (objDataRow["isProductDownloaded"].ToString().ToLower() == "YES".ToLower())
                                                    ? true : false;
                    objProduct.IsProductExtracted = (objDataRow["isProductExtracted"].ToString().ToLower() == "YES".ToLower())
                                                    ? true : false;
                    objProduct.ProductPath = DecodeData((objDataRow["ProductPath"].ToString()));
                    // The product menu is shown only when the decrypted ProductPath reads
                    // "unzipped" or "themed", in any case.
                    objProduct.ProductMenuVisibility = ((DecodeData(objDataRow["ProductPath"].ToString()).ToLower()
                                                        == "unzipped".ToLower()) || (DecodeData(objDataRow["ProductPath"].ToString()).ToLower() == "themed".ToLower()));
                    // Unlike most numeric columns, totalSize is converted directly without
                    // decryption.
                    objProduct.DownloadedSize = Convert.ToDouble(DecodeData(objDataRow["downloaded"].ToString()));
                    objProduct.TotalSize = Convert.ToDouble(objDataRow["totalSize"]);
                    objProduct.Type = (ProductType)Convert.ToInt32(DecodeData(objDataRow["ProductType"].ToString()));
                    // If either launch-tool column cannot be read, both default to "0", so the
                    // next line never sees a null LaunchToolType from this path.
                    try
                    {
                        objProduct.LaunchToolId = DecodeData(objDataRow["LaunchToolId"].ToString());
                        objProduct.LaunchToolType = DecodeData(objDataRow["LaunchToolType"].ToString());
                    }
                    catch
                    {
                        objProduct.LaunchToolId = "0";
                        objProduct.LaunchToolType = "0";
                    }
                    // The password-update option applies only to resource links whose launch tool
                    // type is not "sso tile", compared without regard to case.
                    objProduct.PssUpdatePswdVisibility = (objProduct.Type.Equals(ProductType.PRODUCT_TYPE_RESOURCE_LINK) && !objProduct.LaunchToolType.ToLower().Equals("sso tile")) ? true : false;

                    objProduct.BookInfoAnalyticsVisbility = objProduct.Type.Equals(ProductType.PRODUCT_TYPE_EBOOK) &&
                        ComponentVisibilityManager.Instance.AnalyticsButtonVisibility;

                    objProduct.ModifiedDate = DecodeData(objDataRow["modified_date"].ToString());
                    objProduct.IsArchivable = true;
                    objProduct.ManageSessionData = true;
                    objProduct.CollectionChangable = true;
                    objProduct.SysDate = DecodeData(objDataRow["SysDate"].ToString());
                    objProduct.SubStartDate = DecodeData(objDataRow["SubStartDate"].ToString());
                    objProduct.SubExpiryDate = DecodeData(objDataRow["SubExpiryDate"].ToString());
                    objProduct.Key = DecodeData(objDataRow["ProductAuth"].ToString());

                    // Percentage is the floored ratio, for example 2.5 downloaded of 10 total
                    // gives 25. A zero total gives 0, and a negative total leaves the default
                    // value.
                    if (objProduct.TotalSize > 0.0f)
                        objProduct.DownloadedPercentage = Convert.ToInt32
                            (Math.Floor((objProduct.DownloadedSize / objProduct.TotalSize) * 100.0f));
                    else if (objProduct.TotalSize == 0.0f)
                        objProduct.DownloadedPercentage = 0;
                    objProduct.ProductOrder = objDataRow["ProductOrder"].ToString();
                                       
                    // Stored update flags count only when content update notifications are enabled
                    // in Config; otherwise both are false.
                    objProduct.OptionalUpdate = DecodeData(objDataRow["OptionalUpdate"].ToString()).ToLower() == "true" && Config.ContentUpdateNotification;
                    objProduct.ForceUpdate = DecodeData(objDataRow["ForceUpdate"].ToString()).ToLower() == "true" && Config.ContentUpdateNotification; 
                    objProduct.UpdateType = ContentUpdateType.UPDATE_NORMAL;
                    
                    objProduct.Version = objDataRow["Version"].ToString();
                    objProduct.KeyWords = DecodeData(objDataRow["KeyWords"].ToString());
                    objProduct.ReaderThemeID = objDataRow["ReaderThemeID"].ToString();
                    objProduct.ReaderThemeVersion = strReaderThemeVersion;
                    objProduct.ThumbnailVersion = strThumbnailVersion;

                    // An empty filter name is passed to fetch every filter row for this product,
                    // and each row becomes a ProductFilters in the list.
                    DataSet objProductFilterInfo = DatabaseManager.Instance.FetchProductFilterInfo(objProduct.ID, "");
                    if (objProductFilterInfo != null)
                    {
                        objProduct.ListProductFilters = new List<ProductFilters>();
                        DataRowCollection objRows = objProductFilterInfo.Tables["ProductFilters"].Rows;

                        foreach (DataRow dr in objRows)
                        {
                            ProductFilters pFilters = new ProductFilters(dr["FilterName"].ToString(), 
                                dr["FilterRange"].ToString());

                            objProduct.ListProductFilters.Add(pFilters);
                        }
                    }
                    // ResourceType is set only when the decrypted text equals an enum name
                    // exactly; any other value leaves the default.
                    if (DecodeData(objDataRow["ResourceType"].ToString()).Equals(ResourceType.REPLACE.ToString()))
                        objProduct.ResourceType = ResourceType.REPLACE;
                    else  if (DecodeData(objDataRow["ResourceType"].ToString()).Equals(ResourceType.ADD.ToString()))
                        objProduct.ResourceType = ResourceType.ADD;
                    else if (DecodeData(objDataRow["ResourceType"].ToString()).Equals(ResourceType.RESTRICT.ToString()))
                        objProduct.ResourceType = ResourceType.RESTRICT;

                    // An unchanged stored thumbnail version means the existing image is reused and
                    // the product is published at once. A changed version sends it through the
                    // thumbnail refresh.
                    if (DecodeData(objDataRow["ThumbnailVersion"].ToString()).Equals(strThumbnailVersion))
                    {
                        OnProductDataRetrieved(objProduct);
                    }
                    else
                    {

                        // The pair is recorded in _lstThumbnailUpdate before the refresh starts,
                        // so ProcessThumbnailUpdate can remove it again if the old image cannot be
                        // deleted.
                        KeyValuePair<string, Product> objThumbnailUpdate = new KeyValuePair<string, Product>(objProduct.ID, objProduct);
                        _lstThumbnailUpdate.Add(objThumbnailUpdate);
                        ProcessThumbnailUpdate(objThumbnailUpdate.Value);
                    }
                    
                    // These fields are assigned after the product has already been handed to
                    // OnProductDataRetrieved or the thumbnail refresh. Code that reads them must
                    // run after this method returns.
                    objProduct.Folder = Convert.ToBoolean(objDataRow["Folder"]);
                    objProduct.Parent = objDataRow["Parent"].ToString();
                    objProduct.Favourite = Convert.ToBoolean(objDataRow["Favourite"]);
                    objProduct.Assigned = Convert.ToBoolean(objDataRow["Assigned"]);
                    objProduct.Genre = Convert.ToString(objDataRow["Genre"]);
                    objProduct.LexileLevel = Convert.ToString(objDataRow["LexileLevel"]);
                    objProduct.DraReadingLevel = Convert.ToString(objDataRow["DraReadingLevel"]);
                    objProduct.GuidedReadingLevel = Convert.ToString(objDataRow["GuidedReadingLevel"]);
                    objProduct.Language = Convert.ToString(objDataRow["Language"]);
                    objProduct.GradeFrom = Convert.ToString(objDataRow["GradeFrom"]);
                    objProduct.GradeTo = Convert.ToString(objDataRow["GradeTo"]);
                    objProduct.GradeLevel = Convert.ToString(objDataRow["GradeLevel"]);
                    objProduct.BookType = Convert.ToString(objDataRow["BookType"]);
                    objProduct.Publisher = Convert.ToString(objDataRow["Publisher"]);
                    objProduct.ReadingEarly = Convert.ToString(objDataRow["ReadingEarly"]);

                    objProduct.AgeFrom = Convert.ToString(objDataRow["AgeFrom"]);
                    objProduct.AgeTo = Convert.ToString(objDataRow["AgeTo"]);

                }
                catch
                {
                    // Any failure while building the product deletes its row. The ID must parse as
                    // an integer, or this conversion throws out of the catch.
                    DatabaseManager.Instance.DeleteProduct(Convert.ToInt32(strID));
                }

            }
        }

        /// <summary>
        /// Copies download state onto the matching entry in _lstProducts, then replaces the
        /// product's cached thumbnail. If the old file cannot be deleted, the product is published
        /// with its existing image.
        /// </summary>
        private void ProcessThumbnailUpdate(Product objProduct)
        {
            // Only the first entry whose key equals the product ID is updated; the loop stops
            // there.
            for (int i = 0; i < _lstProducts.Count; i++)
            {
                KeyValuePair<string, Product> currentProduct = _lstProducts[i];
                if (currentProduct.Key == objProduct.ID)
                {
                    currentProduct.Value.DownloadedPercentage = objProduct.DownloadedPercentage;
                    currentProduct.Value.DownloadedSize = objProduct.DownloadedSize;
                    currentProduct.Value.IsArchivable = objProduct.IsArchivable;
                    currentProduct.Value.IsDownloaded = objProduct.IsDownloaded;
                    currentProduct.Value.IsProductExtracted = objProduct.IsProductExtracted;
                    break;
                }
            }

            // The content folder is created on demand so the thumbnail path below is always inside
            // an existing directory.
            if (!Directory.Exists(Config.EvraNexContent))
                Directory.CreateDirectory(Config.EvraNexContent);

            // The thumbnail file is named after the product ID inside the content folder, so each
            // product has exactly one cached image.
            string strThumbnailFile = Config.EvraNexContent + "\\" +
                objProduct.ID + CommonUtil.ConcatenateString(".", "png");

            // The old image is deleted first so the download writes a fresh file.
            if (File.Exists(strThumbnailFile))
            {
                try
                {
                    File.Delete(strThumbnailFile);
                }
                catch (Exception)
                {
                    // KeyValuePair equality compares key and value, and the value is the same
                    // Product reference, so this removes the entry added in AddUpdatedProduct.
                    KeyValuePair<string, Product> objProductInfo = new KeyValuePair<string, Product>(objProduct.ID, objProduct);
                    _lstThumbnailUpdate.Remove(objProductInfo);
                    // Publishing goes through the application dispatcher because the callback may
                    // touch UI-bound data. Invoke waits until the UI thread has run it.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                        this.OnProductDataRetrieved(objProductInfo.Value)));
                    return;
                }
            }
            // The grid image path is the source; the final argument is true on this thumbnail
            // path.
            this.StartAsynchronousDownload(objProduct.GridImagePath, strThumbnailFile,
                                objProduct.ID, true);
        }

        /// <summary>
        /// Every stored text column passes through the content securer's DecryptString before use.
        /// </summary>
        private string DecodeData(string strData)
        {
            return _objContentSecurer.DecryptString(strData);
        }

        /// <summary>
        /// Fills each bracketed token in the URL template. For example,
        /// "[DOWNLOADSERVERPATH]/[PRODUCTID]/[DEVICETYPE]" with server "srv", product "42" and
        /// device "pc" gives "srv/42/pc". The MAC ID fills [UUID].
        /// </summary>
        private string CreateProductDownloadPath(string strProductID, string strMacID, string strDownloadServerURL,
            string strAppID, string strDeviceType, string strTenant, string strDownloadURL)
        {
            // Replacements run in a fixed order and each is a plain substring replace, so a token
            // that appears twice is filled everywhere.
            return strDownloadURL.Replace("[DOWNLOADSERVERPATH]",
                        strDownloadServerURL).Replace("[PRODUCTID]",
                        strProductID).Replace("[DEVICETYPE]",
                        strDeviceType).Replace("[UUID]", strMacID).Replace("[TENANT]", strTenant).Replace("[APPID]", strAppID);
        }

        /// <summary>
        /// Sends a POST with the given parameters and routes the response to the callback. In
        /// read-only mode nothing is sent and the callback is not called.
        /// </summary>
        private void GetResponseFromRESTServicesWithPostData(string strURL, string strParams, Action<object> OnResponseReceived)
        {
            try
            {
                // The read-only check sits inside the try, so this method never throws to its
                // caller; start-up failures are only logged.
                if (Config.ReadOnlyMode)
                    return;
                AccessRestServiceVO objRestVO = new AccessRestServiceVO();
                objRestVO.URL = strURL;
                objRestVO.Params = strParams;

                // Each call creates its own AccessRestService task, so concurrent requests do not
                // share request state.
                AccessRestService objRestService = new AccessRestService(HTTPRequestMethods.POST);
                objRestService.StartTask(objRestVO, OnResponseReceived);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager ==> GetResponseFromRESTServices() " +
                                                 ex.Message,
                                                    ex.StackTrace, Config.WriteLog);
            }
        }
        /// <summary>
        /// Convenience overload that requests JSON by passing "application/json" as the content
        /// type.
        /// </summary>
        public void GetResponseFromRESTServices(string strURL, Action<object> OnResponseReceived)
        {
            if (Config.ReadOnlyMode)
                return;
            // The read-only check is repeated in the overload it calls, so either entry point
            // alone stops the request.
            GetResponseFromRESTServices(strURL, OnResponseReceived, "application/json");
        }

        /// <summary>
        /// Issues a GET with the given content type. Exceptions while starting the request are
        /// logged and not passed to the callback.
        /// </summary>
        public void GetResponseFromRESTServices(string strURL, Action<object> OnResponseReceived, string strContentType)
        {
            try
            {
                if (Config.ReadOnlyMode)
                    return;
                AccessRestServiceVO objRestVO = new AccessRestServiceVO();
                objRestVO.URL = strURL;
                objRestVO.ContentType = strContentType;

                // Unlike the POST variant, no parameters are set here; any query data must already
                // be in the URL.
                AccessRestService objRestService = new AccessRestService(HTTPRequestMethods.GET);
                objRestService.StartTask(objRestVO, OnResponseReceived);

            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "ServiceManager ==> GetResponseFromRESTServices() " +
                                                 ex.Message,
                                                    ex.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Asks listeners to hide the login screen only outside a sync, so a background sync does
        /// not change what the user is looking at.
        /// </summary>
        private void HideLogInScreen()
        {
            if (!Syncing)
            {
                if (hideLogInScreenHandler != null)
                {
                    hideLogInScreenHandler(this, new EventArgs());
                }
            }

        }
        #endregion
    }
}
