/*
 * Keeps the application's local SQLite store: Products rows, collections, product filters,
 * per-user ProductInformation records, annotation resource rows, assignments with attachments,
 * TinCan transaction rows, the applied language, reader themes and a key table, plus the schema
 * creation and version upgrade steps. One instance, reached through Instance, holds a shared
 * connection that OpenConnection must open before any read or any write that asks for the shared
 * connection. Reads fill a DataSet whose table is named after the queried table. Writes go through
 * ExecuteCommand, which runs each statement in its own transaction on the UI dispatcher thread and
 * does nothing in read-only mode. When SetContentSecurer has supplied a SecurityManager, product
 * fields pass through its EncryptString before storage, while CreateDatabase and UpgradeDatabase
 * work on their own short-lived connections to the path they are given.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Data.SQLite;
using evranex.com.magic.vo;
using evranex.com.magic.config;
using evranex.com.utils;
using csecure.com.security;
using System.Globalization;
using System.Windows;
using System.Linq;
using System.Windows.Threading;

namespace evranex.com.magic.model
{
    /// <summary>
    /// Singleton: the private constructor refuses a second instance, and Instance creates the first
    /// one on demand. The shared connection, the content securer and the list of open connections
    /// live on that one object, so every caller sees the same state. The static schema helpers near
    /// the end ignore that state and open connections to the path passed to them.
    /// </summary>
    public class DatabaseManager
    {
        #region -------------- Table Names --------------

        /// <summary>
        /// These names serve twice: inside SQL text and as the name Fill gives the result
        /// DataTable, so readers of a returned DataSet index Tables with the same constant.
        /// PRODUCTS_TABLE must stay equal to the literal Products that several queries spell out
        /// directly, and the same holds for the other names that also appear as literals.
        /// </summary>
        public const string PRODUCTS_TABLE = "Products";
        public const string PRODUCT_FILTERS = "ProductFilters";
        /// <summary>
        /// Private, so only methods of this class name these tables; GetPurchasedProductsCount and
        /// AddProductCollection, for example, read their own Fill results through these constants.
        /// </summary>
        const string PURCHASED_PRODUCTS_TABLE = "PurchasedProducts";
        const string PRODUCT_COLLECTION_TABLE = "Product_Collection";
        public const string PRODUCT_COLLECTION_DETAIL_TABLE = "Product_Collection_Details";

        public const string TINCAN_TABLE = "ProductTinCanInformation";
        public const string PRODUCT_INFORMATION_TABLE = "ProductInformation";
        /// <summary>
        /// ANNOTATION_FILES_DATA is keyed by user, product and object, while the teacher-submission
        /// table adds hotSpotID to that key (see CreateDatabase), which is why every
        /// teacher-submission method takes a hotspot id.
        /// </summary>
        public const string ANNOTATION_FILES_DATA = "AnnotationFilesData";
        public const string ANNOTATION_FILES_DATA_TEACHER_SUBMISSION = "AnnotationFilesDataTeacherSubmission";
        public const string ASSIGNMENTS_DETAILS = "AssignmentDetails";
        public const string ATTACHMENT_DETAILS = "AttachmentDetails";
        public const string TEACHER_RESPONSE_DETAILS = "TeacherResponseDetails";

        public const string READER_TYPES_TABLES = "Reader_Types";
        public const string LANGUAGE_APPLIED_TABLE = "LanguageApplied";
        /// <summary>
        /// A single-column table holding the text SaveMasterKey writes; UpdateMasterKey rewrites
        /// every row in it.
        /// </summary>
        public const string CRYPTO_TABLE = "Crypto";
        public const string READER_THEME_INFO = "ReaderThemeInfo";

        #endregion

        #region private members

        /// <summary>
        /// Connection opened by OpenConnection and used by all reads and by writes that pass
        /// bUseCommonConnection true. It is null until OpenConnection succeeds and again after
        /// CloseConnection or CloseAllConnections. While it is null, most reads fail inside their
        /// try blocks, and shared-connection writes are skipped by ExecuteCommand without a log
        /// entry.
        /// </summary>
        private SQLiteConnection _objDBConnection;
        /// <summary>
        /// The one instance. The constructor sets it itself, which is how the constructor detects a
        /// second construction.
        /// </summary>
        private static DatabaseManager _objInstance;
        /// <summary>
        /// Optional. While it is null, EncodeString passes values through unchanged, so rows
        /// written before SetContentSecurer is called are stored as given.
        /// </summary>
        private SecurityManager _objContentSecurer;
        /// <summary>
        /// Every connection this object opens for runtime work, the shared one and those from
        /// CreateDBConn, is added here and removed when it is closed, so CloseAllConnections can
        /// shut any that are still open. Connections opened by the static schema helpers are not
        /// tracked here.
        /// </summary>
        private List<SQLiteConnection> _objOpenConnections;

        #endregion

        #region Constructor
        /// <summary>
        /// Private, so outside the class Instance is the only way to get the object.
        /// </summary>
        private DatabaseManager()
        {
            // Throws rather than replace an instance that other code may already hold.
            if (_objInstance != null)
            {
                throw new InvalidOperationException("DatabaseManager can only be instantiated once");
            }

            _objOpenConnections = new List<SQLiteConnection>();
            // Registers itself here, so the getter's assignment just stores the same reference
            // again.
            _objInstance = this;
        }

        /// <summary>
        /// Singleton access to this class
        /// </summary>
        public static DatabaseManager Instance
        {
            get
            {
                // Created lazily on first access. Nothing is opened here: OpenConnection must
                // still be called before any query.
                if (_objInstance == null)
                {
                    _objInstance = new DatabaseManager();
                }
                return _objInstance;
            }
        }

        #endregion

        #region Connection Methods
        /// <summary>
        /// Opens the shared connection to Config.DatabasePath only if none exists, so a second call
        /// while it is open does nothing. It must run before any read method and before writes that
        /// use the shared connection.
        /// </summary>
        public void OpenConnection()
        {
            if (_objDBConnection == null)
            {
                string strConnection = "Data Source=" + Config.DatabasePath;

                try
                {
                    _objDBConnection = new SQLiteConnection(strConnection);
                    _objDBConnection.Open();
                    // Tracked so that CloseAllConnections can reach it even if CloseConnection is
                    // never called.
                    _objOpenConnections.Add(_objDBConnection);
                }
                catch (Exception objException)
                {
                    // Failures are logged, not thrown, so callers cannot tell from this call alone
                    // whether the connection opened.
                    HandleException.ExceptionLogging(Config.LogFile, "OpenConnection() " + objException.Message, objException.StackTrace, Config.WriteLog);
                }
            }
        }

        /// <summary>
        /// Closes the shared connection and clears the field, so a later OpenConnection makes a
        /// fresh one. Connections made by CreateDBConn are not touched, and calling this when
        /// nothing is open does nothing.
        /// </summary>
        public void CloseConnection()
        {
            if (_objDBConnection != null)
            {
                _objDBConnection.Close();
                _objOpenConnections.Remove(_objDBConnection);
                _objDBConnection = null;
                GC.Collect();
            }
        }

        /// <summary>
        /// Closes and disposes every tracked connection, shared or per-command, then forgets them
        /// all. Afterwards OpenConnection is needed again before any read.
        /// </summary>
        public void CloseAllConnections()
        {
            _objOpenConnections.ForEach(delegate(SQLiteConnection objConn)
            {
                objConn.Close();
                objConn.Dispose();
            });

            // Cleared so that OpenConnection does not treat the disposed object as still open.
            _objDBConnection = null;
            GC.Collect();
            _objOpenConnections.Clear();
        }
        #endregion

        #region public methods

        /// <summary>
        /// Sets the encryptor that EncodeString uses from this point on; passing null turns
        /// encoding off again. Values already stored are not rewritten.
        /// </summary>
        public void SetContentSecurer(SecurityManager objContentSecurer)
        {
            _objContentSecurer = objContentSecurer;
        }

        /// <summary>
        /// Function to add an Product in database.
        /// </summary>
        /// <param name="objProduct">Product - Product Object</param>        
        public void Add(Product objProduct)
        {
            // Inserts one Products row from objProduct with IsProductDownloaded fixed to NO. Text
            // fields go through EncodeString and then have their single quotes doubled so they fit
            // inside the quoted SQL literals. TotalSize and ProductOrder are written unquoted.
            // Version, ReaderThemeID, Folder, Parent, Favourite and Assigned are stored without
            // encoding.
            string strAddQuery;

            try
            {
                // The column list and the value list are matched by position, so adding or moving
                // a column means putting its value at the same place, or every later value lands
                // in the wrong column. Quote doubling has to come after EncodeString, because
                // encrypting already-doubled text would store a different value.
                strAddQuery = "Insert into Products " +
                    "(ProductId, ProductType, Title, Author, ListThumbnailPath, GridThumbnailPath, ThumbnailHeight, ThumbnailWidth, MetaData,Version, ISBN10, ISBN13, ReadingLevel, IsProductDownloaded, ProductServerPath, UDID, " +
                    "Downloaded, TotalSize, modified_date,Subject,Subject2, RenderMetadata, SysDate, SubStartDate, SubExpiryDate, ProductOrder, OptionalUpdate, ForceUpdate, KeyWords, ReaderThemeID, ResourceType, ThumbnailVersion, LaunchToolId, LaunchToolType,folder,parent,Favourite,Assigned,Genre,LexileLevel,DraReadingLevel,GuidedReadingLevel,Language,GradeFrom,GradeTo,GradeLevel,BookType,Publisher,ReadingEarly,TCMReadingLevel,AgeFrom,AgeTo) " +
                    "Values ('" + objProduct.ID + "' , '" + EncodeString(Convert.ToInt32(objProduct.Type).ToString()) + "', '" + EncodeString(objProduct.Name).Replace("'", "''") +
                    "' , '" + EncodeString(objProduct.Author).Replace("'", "''") + "' , '" + EncodeString(objProduct.ListImagePath) + "' , '" + EncodeString(objProduct.GridImagePath) +
                    "' , '" + EncodeString(objProduct.ThumbnailHeight.ToString()) + "' , '" + EncodeString(objProduct.ThumbnailWidth.ToString()) + "' , '" +
                    EncodeString(objProduct.Description).Replace("'", "''") + "' , '" + objProduct.Version.ToString() + "' , '" + EncodeString(objProduct.ISBN10) +
                    "' , '" + EncodeString(objProduct.ISBN13) + "' , '" + EncodeString(objProduct.ReadingLevel).Replace("'", "''") + "', 'NO', '" + EncodeString(objProduct.ProductServerPath) +
                    "', '" + EncodeString(objProduct.UDID) + "', '" + EncodeString(objProduct.DownloadedSize.ToString()) + "'," + objProduct.TotalSize + ", '" + EncodeString(objProduct.ModifiedDate) + "','" + ReplaceExtraCharacters(EncodeString(objProduct.Subject)) + "' , '" + ReplaceExtraCharacters(EncodeString(objProduct.Subject2)) + "' , '" + EncodeString(objProduct.RenderMetadata)
                    + "', '" + EncodeString(objProduct.SysDate) + "', '" + EncodeString(objProduct.SubStartDate) + "', '" + EncodeString(objProduct.SubExpiryDate) + "', " + objProduct.ProductOrder +
                   ", '" + EncodeString(objProduct.OptionalUpdate.ToString()) + "', '" + EncodeString(objProduct.ForceUpdate.ToString()) + "', '" + EncodeString(objProduct.KeyWords.ToString()) + "', '" + objProduct.ReaderThemeID.ToString() + "', '" + EncodeString(objProduct.ResourceType.ToString()) + "', '" + EncodeString(objProduct.ThumbnailVersion.ToString()) + "', '" + EncodeString(objProduct.LaunchToolId.ToString()) + "', '" + EncodeString(objProduct.LaunchToolType.ToString()) + "', '" + objProduct.Folder.ToString() + "', '" + objProduct.Parent.ToString() + "', '" + objProduct.Favourite.ToString() + "', '" + objProduct.Assigned.ToString() + "', '" + ReplaceExtraCharacters(EncodeString(objProduct.Genre)) + "' , '" + ReplaceExtraCharacters(EncodeString(objProduct.LexileLevel)) + "' , '" + ReplaceExtraCharacters(EncodeString(objProduct.DraReadingLevel)) + "' , '" + ReplaceExtraCharacters(EncodeString(objProduct.GuidedReadingLevel)) + "' , '" + ReplaceExtraCharacters(EncodeString(objProduct.Language)) + "' , '" + ReplaceExtraCharacters(EncodeString(objProduct.GradeFrom)) + "' , '" + ReplaceExtraCharacters(EncodeString(objProduct.GradeTo)) + "' , '" + ReplaceExtraCharacters(EncodeString(objProduct.GradeLevel)) + "' , '" + ReplaceExtraCharacters(EncodeString(objProduct.BookType)) + "' , '" + ReplaceExtraCharacters(EncodeString(objProduct.Publisher)) + "' , '" + ReplaceExtraCharacters(EncodeString(objProduct.ReadingEarly)) + "' , '" + ReplaceExtraCharacters(EncodeString(objProduct.TCMReadingLevel)) + "' , '" + ReplaceExtraCharacters(EncodeString(objProduct.AgeFrom)) + "' , '" + ReplaceExtraCharacters(EncodeString(objProduct.AgeTo)) +
                "')";

                // Runs on the shared connection inside one transaction. A constraint or syntax
                // error is logged by ExecuteCommand and the row is simply not added, so no
                // exception from execution reaches the catch blocks below.
                ExecuteCommand(strAddQuery, true);
            }
            catch (NullReferenceException exc)
            {
                // Reached mostly while the query is being built. EncodeString returns null for a
                // null property, and the Replace, ReplaceExtraCharacters or ToString that follows
                // then throws. So a product with a null Name, Author, Description, ReadingLevel,
                // KeyWords or any field passed to ReplaceExtraCharacters is not inserted.
                HandleException.ExceptionLogging(Config.LogFile, "Add()DatabaseManager", exc.Message, Config.WriteLog);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "Add()DatabaseManager", e.Message, Config.WriteLog);
            }
        }


        /// <summary>
        /// Function to update Product in database.
        /// </summary>
        /// <param name="objProduct"></param>
        /// <param name="bOptionalUpdate"></param>
        /// <param name="bForceUpdate"></param>
        public void UpdateProductInfo(Product objProduct, bool bOptionalUpdate, bool bForceUpdate)
        {
            // Rewrites the catalogue columns of the row matching objProduct.ID, taking the two
            // update flags from the parameters rather than from the product. Download state
            // (isProductDownloaded, Downloaded, TotalSize, ProductPath, isProductExtracted),
            // ProductAuth, modified_date and ThumbnailVersion are left as they are, so a catalogue
            // refresh keeps the local download state.
            string strAddQuery;
            try
            {
                strAddQuery = string.Empty;
                // Uses the same order as Add, encoding first and then doubling quotes. Here every
                // value, ProductOrder included, is quoted. An ID with no row updates nothing and
                // raises no error.
                strAddQuery = "UPDATE Products set ProductType = '" + EncodeString(Convert.ToInt32(objProduct.Type).ToString()) + "', Title = '" + EncodeString(objProduct.Name).Replace("'", "''") +
              "', Author = '" + EncodeString(objProduct.Author).Replace("'", "''") + "', ListThumbnailPath = '" + EncodeString(objProduct.ListImagePath) +
              "', GridThumbnailPath = '" + EncodeString(objProduct.GridImagePath) + "', ThumbnailHeight = '" + EncodeString(objProduct.ThumbnailHeight.ToString()) +
              "', ThumbnailWidth = '" + EncodeString(objProduct.ThumbnailWidth.ToString()) + "', MetaData = '" + EncodeString(objProduct.Description).Replace("'", "''") +
              "', ISBN10 = '" + EncodeString(objProduct.ISBN10) + "', ISBN13 = '" + EncodeString(objProduct.ISBN13) + "', ReadingLevel = '" + EncodeString(objProduct.ReadingLevel).Replace("'", "''")
              + "', ProductServerPath = '" + EncodeString(objProduct.ProductServerPath) + "', UDID = '" + EncodeString(objProduct.UDID) + "', Subject = '" + ReplaceExtraCharacters(EncodeString(objProduct.Subject)) + "', Subject2 = '" + ReplaceExtraCharacters(EncodeString(objProduct.Subject2)) + "', RenderMetadata = '" + EncodeString(objProduct.RenderMetadata) +
              "', SysDate = '" + EncodeString(objProduct.SysDate) + "', SubStartDate = '" + EncodeString(objProduct.SubStartDate) + "', SubExpiryDate = '" + EncodeString(objProduct.SubExpiryDate) + "', ProductOrder = '" + objProduct.ProductOrder +
              "', OptionalUpdate = '" + EncodeString(bOptionalUpdate.ToString()) + "', ForceUpdate = '" + EncodeString(bForceUpdate.ToString()) +
               "', Version = '" + objProduct.Version.ToString() + "', KeyWords = '" + EncodeString(objProduct.KeyWords.ToString()) + "', ReaderThemeID = '" + objProduct.ReaderThemeID.ToString() + "', ResourceType = '" + EncodeString(objProduct.ResourceType.ToString()) +
              "', Folder = '" + objProduct.Folder.ToString() + "', Parent = '" + EncodeString(objProduct.Parent.ToString()) +
              "', LaunchToolId = '" + EncodeString(objProduct.LaunchToolId.ToString()) + "', LaunchToolType = '" + EncodeString(objProduct.LaunchToolType.ToString()) + "', Favourite = '" + objProduct.Favourite.ToString() + "', Assigned = '" + objProduct.Assigned.ToString() + "', Genre = '" + EncodeString(objProduct.Genre).Replace("'", "''") + "', LexileLevel = '" + EncodeString(objProduct.LexileLevel).Replace("'", "''") + "', DraReadingLevel = '" + EncodeString(objProduct.DraReadingLevel.ToString()) + "', GuidedReadingLevel = '" + EncodeString(objProduct.GuidedReadingLevel).Replace("'", "''") + "', Language = '" + EncodeString(objProduct.Language).Replace("'", "''") + "', GradeFrom = '" + EncodeString(objProduct.GradeFrom).Replace("'", "''") + "', GradeTo = '" + EncodeString(objProduct.GradeTo).Replace("'", "''") + "', GradeLevel = '" + EncodeString(objProduct.GradeLevel).Replace("'", "''") + "', BookType = '" + EncodeString(objProduct.BookType).Replace("'", "''") + "', Publisher = '" + EncodeString(objProduct.Publisher).Replace("'", "''") + "', ReadingEarly = '" + EncodeString(objProduct.ReadingEarly).Replace("'", "''") + "', TCMReadingLevel = '" + EncodeString(objProduct.TCMReadingLevel).Replace("'", "''") + "', AgeFrom = '" + EncodeString(objProduct.AgeFrom).Replace("'", "''") + "', AgeTo = '" + EncodeString(objProduct.AgeTo).Replace("'", "''") + "' where ProductId = '" + objProduct.ID + "'";

                ExecuteCommand(strAddQuery, true);
                strAddQuery = string.Empty;
            }

            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "UpdateProductInfo()DatabaseManager", e.Message, Config.WriteLog);
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal; for example,
        /// O'Hara becomes O''Hara. A null argument throws NullReferenceException, which the calling
        /// methods' catch blocks turn into a logged failure.
        /// </summary>
        private string ReplaceExtraCharacters(string data)
        {
            data = data.Replace("'", "''");

            return data;
        }

        /// <summary>
        /// Function to update the encryption key of a Product in database.
        /// </summary>
        /// <param name="objProduct">Product - Product Object</param>        
        public void UpdateProductEncryptionKey(Product objProduct)
        {
            // A null product is ignored. ProductAuth takes the encoded Key while Version is stored
            // as given. A null Key gives an empty literal, because concatenating a null string
            // adds nothing.
            if (objProduct != null)
            {
                string strUpdateStatus = string.Empty;

                strUpdateStatus = "update Products set ProductAuth ='" + EncodeString(objProduct.Key) + "', Version = '" + objProduct.Version.ToString() + "'  where ProductId = '" + objProduct.ID + "'";

                ExecuteCommand(strUpdateStatus, true);
            }
        }

        /// <summary> 
        /// Function to Insert product filter information in database.
        /// </summary>
        /// <param name="strValues">String - Insert values string containt values for ProductFilters table.</param>        
        public void InsertProductFilterInfo(string strValues)
        {
            // strValues is appended unchanged after values, so it must already be one or more
            // parenthesised tuples in ProductID, FilterName, FilterRange order, e.g.
            // ('12','Grade','1-3'),('12','Genre','Fiction'). Null or empty input writes nothing.
            // Because (ProductID, FilterName) is the primary key, a tuple that repeats an existing
            // pair makes the whole statement roll back, and ExecuteCommand only logs it.
            if (strValues != null)
            {
                if (strValues != "")
                {
                    string strInsertQuery = "insert into ProductFilters values" + strValues + ";";
                    ExecuteCommand(strInsertQuery, true);
                    strInsertQuery = string.Empty;
                }
            }
        }

        /// <summary>
        /// Skips the write when the version is null or empty. Unlike most Products columns, the
        /// value is stored without EncodeString.
        /// </summary>
        public void UpdateThumbnailVersion(string strID, string strThumbnailVersion)
        {
            if (!string.IsNullOrEmpty(strThumbnailVersion))
            {
                string strInsertQuery = "update Products set ThumbnailVersion = '" + strThumbnailVersion + "' where ProductId = '" + strID + "';";
                ExecuteCommand(strInsertQuery, true);
            }
        }

        /// <summary> 
        /// Function to Update product filter information in database.
        /// </summary>
        /// <param name="strID">ID.</param>
        /// <param name="objProductFilters">ProductFilters.</param>        
        public void UpdateProductFilterInfo(string strID, ProductFilters objProductFilters)
        {
            // Changes only FilterRange of an existing (ProductID, FilterName) pair. When no such
            // row exists nothing is inserted, so new filters have to go through
            // InsertProductFilterInfo. Values are sent as parameters and need no quote doubling.
            if (objProductFilters != null)
            {
                string strInsertQuery = "update ProductFilters set FilterRange = @FilterRange where " +
                    "ProductID = @ProductID and FilterName = @FilterName;";
                ExecuteCommand(strInsertQuery, true, new SQLiteParameter("@FilterRange", objProductFilters.Range), new SQLiteParameter("@ProductID", strID), new SQLiteParameter("@FilterName", objProductFilters.Name));
                strInsertQuery = string.Empty;
            }
        }

        /// <summary> 
        /// Function to Fetch product filter information from database.
        /// </summary>
        /// <param name="strID">ID.</param>
        /// <param name="strFilterName">Filter Name.</param>
        public DataSet FetchProductFilterInfo(string strID, string strFilterName = "")
        {
            // Returns filter rows in a table named PRODUCT_FILTERS. With the default empty
            // strFilterName it returns all of that product's filters; with a name, at most one
            // row, because of the (ProductID, FilterName) key.
            DataSet dtsProductFilterInfo = null;
            try
            {
                string strFetchProductFilterInfo = string.Empty;
                if (string.IsNullOrEmpty(strFilterName))
                {
                    strFetchProductFilterInfo = "select * from ProductFilters where ProductID = '" + strID + "';";
                }
                else
                {
                    strFetchProductFilterInfo = "select * from ProductFilters where ProductID = '" + strID + "' and FilterName = '" + strFilterName + "';";
                }
                SQLiteCommand sqlCom = new SQLiteCommand(strFetchProductFilterInfo, _objDBConnection);
                SQLiteDataAdapter dataSetProductFilters = new SQLiteDataAdapter();
                dataSetProductFilters.SelectCommand = sqlCom;
                dtsProductFilterInfo = new DataSet();
                dataSetProductFilters.Fill(dtsProductFilterInfo, PRODUCT_FILTERS);
            }

            catch (Exception e)
            {
                // The error is read into a local and dropped without logging. The caller gets null
                // if the failure came before the DataSet was created, or otherwise a DataSet that
                // may lack the PRODUCT_FILTERS table.
                string st = e.Message;
            }

            return dtsProductFilterInfo;
        }

        /// <summary>
        /// Function to update isDownloaded column for product with id contained in the string id
        /// </summary>
        /// <param name="id"></param>  
        /// <param name="strProductPath"></param>      
        /// <returns></returns>
        public void UpdateIsProductDownloaded(string id, string isProductDownloaded, double Downloaded, double TotalSize, string strProductPath = null)
        {
            // Records download progress for a product. Both branches set Downloaded, TotalSize and
            // ProductPath and reset OptionalUpdate and ForceUpdate to the encoded text False. A
            // null strProductPath is stored as an empty string.
            string strUpdateStatus = string.Empty;
            // NO is matched without regard to case, so no or No also take the reset branch.
            if (!string.IsNullOrEmpty(isProductDownloaded) && isProductDownloaded.ToUpper().Equals("NO".ToUpper()))
            {
                // Marking a product as not downloaded also empties ProductAuth and sets
                // isProductExtracted back to NO, so the row no longer carries the key or the
                // extraction state of the earlier download.
                strUpdateStatus = "UPDATE Products set isProductDownloaded = '" + isProductDownloaded + "', Downloaded = '" + EncodeString(Downloaded.ToString()) + "', TotalSize = " + TotalSize + ", ProductPath = '" + EncodeString(strProductPath) + "', OptionalUpdate = '" + EncodeString("False") + "', ForceUpdate = '" + EncodeString("False") + "', ProductAuth = '', isProductExtracted = 'NO' where ProductId = '" + id + "'";
            }
            else
            {
                // Any other value, such as YES, leaves ProductAuth and isProductExtracted
                // unchanged. isProductDownloaded itself is stored unencoded, unlike Downloaded.
                strUpdateStatus = "UPDATE Products set isProductDownloaded = '" + isProductDownloaded + "', Downloaded = '" + EncodeString(Downloaded.ToString()) + "', TotalSize = " + TotalSize + ", ProductPath = '" + EncodeString(strProductPath) + "', OptionalUpdate = '" + EncodeString("False") + "', ForceUpdate = '" + EncodeString("False") + "' where ProductId = '" + id + "'";
            }
            ExecuteCommand(strUpdateStatus, true);
        }

        /// <summary>
        /// Function to update isProductUnzipped column for product with id contained in the string id
        /// </summary>
        /// <param name="strID"></param>
        /// <param name="strIsUnzipped"></param>
        /// <param name="strProductPath"></param>
        public void UpdateIsProductUpzipped(string strID, string strIsUnzipped, string strProductPath)
        {
            // The extraction flag and the encoded path change in one statement, so they always
            // come from the same call.
            string strUpdateStatus = "UPDATE Products set isProductExtracted = '" + strIsUnzipped + "', ProductPath = '" + EncodeString(strProductPath) + "' where ProductId = '" + strID + "'";
            ExecuteCommand(strUpdateStatus, true);
        }

        /// <summary>
        /// Function to get Product information from table Products.
        /// </summary>
        /// <param name="strProductIDs"></param>Comma seperated string of product ids
        /// <returns>DataSet</returns>
        public DataSet GetProductInfo(string strProductIDs)
        {
            // Takes IDs separated by commas and returns the matching Products rows under the
            // PRODUCTS_TABLE name. IDs that have no row are simply absent from the result.
            DataSet objProductInfoDataSet = null;
            try
            {
                // Split keeps empty entries and spaces: 'a, b' looks for 'a' and ' b', and an
                // empty string produces the single condition productid=''. A null argument throws
                // here, and the method then returns null.
                string[] strThumbnails = strProductIDs.Split(',');

                StringBuilder strProductInfoQuery = new StringBuilder();
                strProductInfoQuery.Append("select * from ");
                strProductInfoQuery.Append(PRODUCTS_TABLE);
                strProductInfoQuery.Append(" where");
                // Builds an OR chain. For 'a,b' the text becomes select * from Products where
                // productid='a' or productid='b'; and the closing quote and semicolon are added
                // only after the last ID.
                for (int i = 0; i < strThumbnails.Count(); i++)
                {
                    strProductInfoQuery.Append(" productid='");
                    strProductInfoQuery.Append(strThumbnails[i]);
                    if (i < strThumbnails.Count() - 1)
                    {
                        strProductInfoQuery.Append("' or");
                    }
                    else
                    {
                        strProductInfoQuery.Append("';");
                    }
                }
                // Reads on the shared connection, so OpenConnection must have run first. Any
                // failure leaves the result null or without the table, and the error is dropped
                // without logging.
                SQLiteCommand sqlCom = new SQLiteCommand(strProductInfoQuery.ToString(), _objDBConnection);
                SQLiteDataAdapter dataSetProducts = new SQLiteDataAdapter();
                dataSetProducts.SelectCommand = sqlCom;
                objProductInfoDataSet = new DataSet();
                dataSetProducts.Fill(objProductInfoDataSet, PRODUCTS_TABLE);
            }
            catch (Exception e)
            {
                string st = e.Message;
            }
            return objProductInfoDataSet;
        }

        /// <summary>
        /// Function to get all Products from table Products.
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet FetchAllProducts()
        {
            DataSet objProductInfoDataSet = null;
            try
            {
                // Returns every Products row with its values as stored. Values written while a
                // content securer was active stay encoded, because nothing is decoded here.
                string strProductInfoQuery = "select * from Products;";
                SQLiteCommand sqlCom = new SQLiteCommand(strProductInfoQuery, _objDBConnection);
                SQLiteDataAdapter dataSetProducts = new SQLiteDataAdapter();
                dataSetProducts.SelectCommand = sqlCom;
                objProductInfoDataSet = new DataSet();
                dataSetProducts.Fill(objProductInfoDataSet, PRODUCTS_TABLE);
            }
            catch (Exception e)
            {
                string st = e.Message;
            }
            return objProductInfoDataSet;
        }

        /// <summary>
        /// Function to get Product information from table Products.
        /// </summary>
        /// <param name="strID"></param>
        /// <returns>Data Set containing Product information.</returns>        
        public DataSet FetchProductInfo(string strID)
        {
            DataSet objProductInfoDataSet = null;
            string strProductInfoQuery = string.Empty;
            try
            {
                // strID is placed inside IN( ) unchanged, so the caller has to supply a ready list
                // such as '5','9' or a single quoted ID. GetProductInfo is the variant that takes
                // a plain comma-separated list and quotes each entry itself.
                strProductInfoQuery = "select * from Products where ProductId in(" + strID + ");";
                SQLiteCommand sqlCom = new SQLiteCommand(strProductInfoQuery, _objDBConnection);
                SQLiteDataAdapter dataSetProducts = new SQLiteDataAdapter();
                dataSetProducts.SelectCommand = sqlCom;
                objProductInfoDataSet = new DataSet();
                dataSetProducts.Fill(objProductInfoDataSet, PRODUCTS_TABLE);
            }
            catch (Exception e)
            {
                string st = e.Message;
                HandleException.ExceptionLogging(Config.LogFile, "FetchProductInfo() " + strProductInfoQuery, "DB Rows Count :  " + objProductInfoDataSet.Tables[PRODUCTS_TABLE].Rows.Count.ToString(), Config.WriteLog);
            }
            return objProductInfoDataSet;
        }

        /// <summary>
        /// Function to update the modified date column in products table to sync periodically
        /// </summary>
        /// <param name="stID"></param>
        /// <param name="strDateTime"></param>
        public void UpdateModifiedDate(string stID, string strDateTime)
        {
            // Stores the sync timestamp text, encoded through EncodeString, in the same
            // modified_date column that Add fills from Product.ModifiedDate.
            string strUpdateStatus = "UPDATE Products set modified_date = '" + EncodeString(strDateTime) + "' where ProductId = '" + stID + "'";
            ExecuteCommand(strUpdateStatus, true);
        }

        public void UpdateSecureProductMetaData(Product objProduct)
        {
            // Rewrites a Products row from objProduct. It includes ProductPath, Downloaded and
            // modified_date, which UpdateProductInfo leaves alone, but not ReaderThemeID,
            // ThumbnailVersion, the launch tool columns, or the columns UpgradeDatabase adds on
            // the way to 2.2.0. There is no try block, so a null Name, Author, Description,
            // ReadingLevel, KeyWords or ResourceType throws to the caller before anything is
            // written.
            StringBuilder strUpdateQuery = new StringBuilder();
            strUpdateQuery.Append("update ");
            strUpdateQuery.Append(PRODUCTS_TABLE);
            strUpdateQuery.Append(" set ProductType='");
            strUpdateQuery.Append(EncodeString(Convert.ToInt32(objProduct.Type).ToString()));
            strUpdateQuery.Append("',Title='");
            strUpdateQuery.Append(EncodeString(objProduct.Name).Replace("'", "''"));
            strUpdateQuery.Append("',Author='");
            strUpdateQuery.Append(EncodeString(objProduct.Author).Replace("'", "''"));
            strUpdateQuery.Append("',ListThumbnailPath='");
            strUpdateQuery.Append(EncodeString(objProduct.ListImagePath));
            strUpdateQuery.Append("',GridThumbnailPath='");
            strUpdateQuery.Append(EncodeString(objProduct.GridImagePath));
            strUpdateQuery.Append("',ThumbnailHeight='");
            strUpdateQuery.Append(EncodeString(objProduct.ThumbnailHeight.ToString()));
            strUpdateQuery.Append("',ThumbnailWidth='");
            strUpdateQuery.Append(EncodeString(objProduct.ThumbnailWidth.ToString()));
            strUpdateQuery.Append("', MetaData='");
            strUpdateQuery.Append(EncodeString(objProduct.Description).Replace("'", "''"));
            strUpdateQuery.Append("', ISBN10='");
            strUpdateQuery.Append(EncodeString(objProduct.ISBN10));
            strUpdateQuery.Append("', ISBN13='");
            strUpdateQuery.Append(EncodeString(objProduct.ISBN13));
            strUpdateQuery.Append("', ReadingLevel='");
            strUpdateQuery.Append(EncodeString(objProduct.ReadingLevel).Replace("'", "''"));
            strUpdateQuery.Append("', ProductServerPath='");
            strUpdateQuery.Append(EncodeString(objProduct.ProductServerPath));
            strUpdateQuery.Append("', UDID='");
            strUpdateQuery.Append(EncodeString(objProduct.UDID));
            strUpdateQuery.Append("', Downloaded='");
            strUpdateQuery.Append(EncodeString(objProduct.DownloadedSize.ToString()));
            strUpdateQuery.Append("', modified_date='");
            strUpdateQuery.Append(EncodeString(objProduct.ModifiedDate));
            strUpdateQuery.Append("', RenderMetadata='");
            strUpdateQuery.Append(EncodeString(objProduct.RenderMetadata));
            strUpdateQuery.Append("', SysDate='");
            strUpdateQuery.Append(EncodeString(objProduct.SysDate));
            strUpdateQuery.Append("', SubStartDate='");
            strUpdateQuery.Append(EncodeString(objProduct.SubStartDate));
            strUpdateQuery.Append("', SubExpiryDate='");
            strUpdateQuery.Append(EncodeString(objProduct.SubExpiryDate));
            strUpdateQuery.Append("', ProductPath='");
            strUpdateQuery.Append(EncodeString(objProduct.ProductPath));
            strUpdateQuery.Append("', OptionalUpdate='");
            strUpdateQuery.Append(EncodeString(objProduct.OptionalUpdate.ToString()));
            strUpdateQuery.Append("', ForceUpdate='");
            strUpdateQuery.Append(EncodeString(objProduct.ForceUpdate.ToString()));
            strUpdateQuery.Append("', Folder='");
            strUpdateQuery.Append(objProduct.Folder.ToString());
            strUpdateQuery.Append("', Parent='");
            // A null or empty Parent becomes an empty string before encoding. Since EncodeString
            // leaves empty text as it is, the column ends up empty rather than holding an
            // encrypted value.
            strUpdateQuery.Append(EncodeString(string.IsNullOrEmpty(objProduct.Parent) ? string.Empty : objProduct.Parent.ToString()));
            strUpdateQuery.Append("', Version='");
            // Version gets the same null guard but is never encoded, which matches Add and
            // UpdateProductInfo.
            strUpdateQuery.Append(string.IsNullOrEmpty(objProduct.Version) ? string.Empty : objProduct.Version.ToString());
            strUpdateQuery.Append("', KeyWords='");
            strUpdateQuery.Append(EncodeString(objProduct.KeyWords.ToString()));
            strUpdateQuery.Append("', ResourceType='");
            strUpdateQuery.Append(EncodeString(objProduct.ResourceType.ToString()));            
            // The match on ProductId is exact. An unknown ID updates no row and reports nothing.
            strUpdateQuery.Append("' where ProductId='");
            strUpdateQuery.Append(objProduct.ID);
            strUpdateQuery.Append("';");
            ExecuteCommand(strUpdateQuery.ToString(), true);
        }

        public void AddPurchasedProducts(List<PurchasedProducts> objProductInfo)
        {
            // Adds purchased IDs in one INSERT ... SELECT. Each ID contributes a SELECT guarded by
            // NOT EXISTS, so IDs already in the table are skipped, and UNION also drops repeats
            // within the list. For example, with [A, B] and A already stored, only B is inserted.
            string strAddQuery = "INSERT INTO PurchasedProducts ";

            for (int iIndex = 0; iIndex < objProductInfo.Count; iIndex++)
            {
                PurchasedProducts objProduct = objProductInfo[iIndex];
                if (iIndex == 0)
                {
                    // Only the first SELECT names its column AS ID; a compound SELECT takes its
                    // column names from the first branch, so later branches need none.
                    strAddQuery = strAddQuery + "SELECT '" + objProduct.ID + "' AS ID WHERE NOT EXISTS (SELECT ID FROM PurchasedProducts WHERE ID='" + objProduct.ID + "')";
                }
                else
                {
                    strAddQuery = strAddQuery + " UNION SELECT '" + objProduct.ID + "' WHERE NOT EXISTS (SELECT ID FROM PurchasedProducts WHERE ID='" + objProduct.ID + "')";
                }
            }
            // An empty list leaves the bare text INSERT INTO PurchasedProducts, which SQLite
            // rejects. ExecuteCommand logs that and nothing changes.
            ExecuteCommand(strAddQuery, true);
        }

        public int GetPurchasedProductsCount()
        {
            DataSet ds = null;
            try
            {
                // count('ID') counts a constant string, which is never null, so the result is the
                // number of rows in the table.
                string strFetchQuery = "select count('ID') from PurchasedProducts";

                SQLiteCommand sqlCom = new SQLiteCommand(strFetchQuery, _objDBConnection);
                SQLiteDataAdapter dataSetPurchasedProducts = new SQLiteDataAdapter();
                dataSetPurchasedProducts.SelectCommand = sqlCom;
                ds = new DataSet();
                dataSetPurchasedProducts.Fill(ds, PURCHASED_PRODUCTS_TABLE);
            }

            catch (Exception e)
            {
                string st = e.Message;
            }
            DataRow dr = ds.Tables[PURCHASED_PRODUCTS_TABLE].Rows[0];

            // Reads the single count row from its first cell and narrows it with Convert.ToInt16,
            // which throws OverflowException above 32767 rows.
            Int16 iCount = Convert.ToInt16(dr.ItemArray[0]);
            return iCount;
        }

        public int AddProductCollection(string collectionName)
        {
            try
            {
                // Creates an editable collection and returns its new COLLECTION_ID, or -1 when
                // anything throws. The name is quote-doubled for the literal. Duplicate names are
                // not refused here; IsCollectionNameExist is the method that checks for them.
                string strDeleteQuery = "Insert into Product_Collection ( Collection_Name, is_editable ) Values ('" + collectionName.Replace("'", "''") + "',1 )";
                ExecuteCommand(strDeleteQuery, true);

                DataSet ds = null;
                // last_insert_rowid() is tracked per connection, so this works only because the
                // insert above ran on the same shared connection (ExecuteCommand with true).
                // COLLECTION_ID is an INTEGER primary key and therefore the rowid, so the value
                // returned is the new collection's ID. The FROM clause yields one identical row
                // per collection; only the first is read.
                string query = "select last_insert_rowid() from " + PRODUCT_COLLECTION_TABLE;
                SQLiteCommand sqlCom = new SQLiteCommand(query, _objDBConnection);
                SQLiteDataAdapter dataSetCollections = new SQLiteDataAdapter();
                dataSetCollections.SelectCommand = sqlCom;
                ds = new DataSet();
                dataSetCollections.Fill(ds, PRODUCT_COLLECTION_TABLE);
                // The result is narrowed to Int16, so an ID above 32767 throws and the method
                // returns -1.
                return Convert.ToInt16(ds.Tables[PRODUCT_COLLECTION_TABLE].Rows[0][0]);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Fetch all collections
        /// </summary>
        /// <returns>DataSet containing all the collections</returns>
        public DataSet FetchAllProductCollections()
        {
            DataSet ds = null;
            try
            {
                // Returns every collection, editable or not, in a table named
                // PRODUCT_COLLECTION_TABLE. On failure it returns null or a DataSet without that
                // table, and the error is dropped.
                string strFetchQuery = "select * from Product_Collection";

                SQLiteCommand sqlCom = new SQLiteCommand(strFetchQuery, _objDBConnection);
                SQLiteDataAdapter dataSetProductCollections = new SQLiteDataAdapter();
                dataSetProductCollections.SelectCommand = sqlCom;
                ds = new DataSet();
                dataSetProductCollections.Fill(ds, PRODUCT_COLLECTION_TABLE);
            }
            catch (Exception e)
            {
                string st = e.Message;
            }
            return ds;
        }

        /// <summary>
        /// Check if collection name already exists
        /// </summary>
        /// <param name="collectionName">Name of the collection</param>
        /// <returns>True/False</returns>
        public bool IsCollectionNameExist(string collectionName)
        {
            DataSet ds = null;
            try
            {

                // The match ignores case because both sides are lowercased, the stored name by SQL
                // Lower and the argument by ToLower, so Math and math count as the same name.
                // Quote doubling comes after ToLower so it applies to the text actually compared.
                string strFetchQuery = "select count('COLLECTION_ID') from " + PRODUCT_COLLECTION_TABLE + " where Lower(COLLECTION_NAME) = '" + collectionName.ToLower().Replace("'", "''") + "'";

                SQLiteCommand sqlCom = new SQLiteCommand(strFetchQuery, _objDBConnection);
                SQLiteDataAdapter dataSetProductCollections = new SQLiteDataAdapter();
                dataSetProductCollections.SelectCommand = sqlCom;
                ds = new DataSet();
                dataSetProductCollections.Fill(ds, PRODUCT_COLLECTION_TABLE);
            }
            catch (Exception e)
            {
                string st = e.Message;
            }
            // Any non-zero count gives true, including a count above one from names already stored
            // twice.
            if (Convert.ToInt16(ds.Tables[PRODUCT_COLLECTION_TABLE].Rows[0][0]) == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Delete product
        /// </summary>
        /// <param name="ID">ID of the product.</param>
        public void DeleteProduct(int ID)
        {
            // The int ID is written as a quoted text literal to match the TEXT ProductId column.
            // Rows in other tables that refer to the product are left in place.
            string strDeleteQuery = "delete from Products where productid = '" + ID + "'";
            ExecuteCommand(strDeleteQuery, true);
        }

        /// <summary>
        /// Delete product collection
        /// </summary>
        /// <param name="collectionId">ID of the collection to be deleted</param>
        public void DeleteProductCollection(int collectionId)
        {
            // Checks read-only mode itself because its statements run directly rather than through
            // ExecuteCommand, which is where every other runtime write makes that check.
            if (Config.ReadOnlyMode)
            {
                return;
            }
            // Membership rows are deleted before the collection row, so no details row is left
            // pointing at a collection that has gone.
            string strDeleteQueryProductDetails = "delete from Product_Collection_Details where collection_id = '" + collectionId + "'";
            string strDeleteQueryProductCollection = "delete from Product_Collection where collection_id = '" + collectionId + "'";
            
            SQLiteTransaction transaction = _objDBConnection.BeginTransaction();
            SQLiteCommand command = new SQLiteCommand(strDeleteQueryProductDetails, _objDBConnection);
            SQLiteCommand command2 = new SQLiteCommand(strDeleteQueryProductCollection, _objDBConnection);
            command.ExecuteNonQuery();
            command2.ExecuteNonQuery();
            // There is no catch, so a failing delete throws to the caller before Commit is
            // reached.
            transaction.Commit();
        }

        public DataSet GetProductsForCollection(int iCollectionID)
        {
            DataSet objProductCollectionDetailsDataSet = null;
            try
            {
                // iCollectionID is written unquoted. Results go into a table named
                // PRODUCT_COLLECTION_DETAIL_TABLE; failures are logged and return null or a
                // DataSet without that table.
                string strProductCollectionsCollectionQuery = "select * from Product_Collection_Details where collection_id=" + iCollectionID;
                SQLiteCommand sqlCom = new SQLiteCommand(strProductCollectionsCollectionQuery, _objDBConnection);
                SQLiteDataAdapter dataSetProducts = new SQLiteDataAdapter();
                dataSetProducts.SelectCommand = sqlCom;
                objProductCollectionDetailsDataSet = new DataSet();
                dataSetProducts.Fill(objProductCollectionDetailsDataSet, PRODUCT_COLLECTION_DETAIL_TABLE);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "GetProductsForCollection(): " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return objProductCollectionDetailsDataSet;
        }

        /// <summary>
        /// Edit collection names
        /// </summary>
        /// <param name="objList">List containing collection IDs and names</param>
        public void UpdateEditableCollectionItems(List<KeyValuePair<int, string>> objList)
        {
            // REPLACE deletes any row with the same COLLECTION_ID and inserts a fresh one. Listed
            // collections therefore get the new names with IS_EDITABLE forced to 1, and
            // LAST_UPDATED, which is not listed, comes back as null. IDs not yet present are
            // inserted as new collections.
            string strUpdateEditableCollectionItemQuery = "REPLACE INTO Product_Collection (COLLECTION_ID, Collection_name, IS_EDITABLE) VALUES ";
            for (int iIndex = 0; iIndex < objList.Count; iIndex++)
            {
                var item = objList[iIndex];
                // Each pair becomes one ('id','name', 1) tuple, with commas between tuples. An
                // empty list leaves no tuples, so the statement fails in ExecuteCommand, which
                // logs it.
                strUpdateEditableCollectionItemQuery = strUpdateEditableCollectionItemQuery + "('" + item.Key + "','" + item.Value.Replace("'", "''") + "', 1)";
                if (iIndex < objList.Count - 1)
                    strUpdateEditableCollectionItemQuery = strUpdateEditableCollectionItemQuery + ",";
            }
            ExecuteCommand(strUpdateEditableCollectionItemQuery, true);
        }

        /// <summary>
        /// Add selected products to a collection
        /// </summary>
        /// <param name="objList">List with product IDs</param>
        /// <param name="iCollectionID">Destination collection ID</param>
        public void AddProductsToCollection(List<string> objList, int iCollectionID)
        {
            // Uses the same NOT EXISTS and UNION pattern as AddPurchasedProducts, so products
            // already in the collection, and repeats within the list, are skipped. With no column
            // list, the two selected values fill COLLECTION_ID and then PRODUCT_ID, in the table's
            // declared order.
            string strAddQuery = "INSERT INTO Product_Collection_Details ";

            for (int iIndex = 0; iIndex < objList.Count; iIndex++)
            {
                string strProductID = objList[iIndex];
                if (iIndex == 0)
                {
                    strAddQuery = strAddQuery + "SELECT '" + iCollectionID + "', '" + strProductID + "' WHERE NOT EXISTS (SELECT COLLECTION_ID FROM Product_Collection_Details WHERE COLLECTION_ID='" + iCollectionID + "' and PRODUCT_ID='" + strProductID + "' )";
                }
                else
                {
                    strAddQuery = strAddQuery + " UNION SELECT '" + iCollectionID + "', '" + strProductID + "' WHERE NOT EXISTS (SELECT COLLECTION_ID FROM Product_Collection_Details WHERE COLLECTION_ID='" + iCollectionID + "' and PRODUCT_ID='" + strProductID + "' )";
                }
            }
            ExecuteCommand(strAddQuery, true);
        }

        /// <summary>
        /// Move products from a collection to another
        /// </summary>
        /// <param name="objList">List with product IDs</param>
        /// <param name="iOldCollectionID">Source collection ID</param>
        /// <param name="iNewCollectionID">Destination collection ID</param>
        public void MoveProductsToNewCollection(List<string> objList, int iOldCollectionID, int iNewCollectionID)
        {
            // Runs as two statements, each in its own transaction. The delete from the source
            // collection commits before the insert into the target starts, so a failure in the
            // second step leaves the first one already applied.
            string strMoveProductsQuery = "delete from Product_Collection_Details where (";

            for (int iIndex = 0; iIndex < objList.Count; iIndex++)
            {
                strMoveProductsQuery = strMoveProductsQuery + "PRODUCT_ID='" + objList[iIndex] + "'";
                if (iIndex < objList.Count - 1)
                    strMoveProductsQuery = strMoveProductsQuery + " or ";
            }
            // For ['p1','p2'] and old ID 3 the text reads ...where (PRODUCT_ID='p1' or
            // PRODUCT_ID='p2') and COLLECTION_ID='3'. The parentheses make the collection filter
            // apply to every listed product.
            strMoveProductsQuery = strMoveProductsQuery + ") and COLLECTION_ID='" + iOldCollectionID + "'";
            ExecuteCommand(strMoveProductsQuery, true);

            AddProductsToCollection(objList, iNewCollectionID);
        }

        /// <summary>
        /// Function to Fetch dirty data.
        /// </summary>
        /// <param name="strUserName"></param>Logged Login Id
        /// <param name="strProductID"></param>The product id
        /// <returns>DataSet containing Dirty Data.</returns>
        public DataSet FetchDirtyData(String strUserName, string strProductID)
        {
            DataSet dtsProductInfo = null;
            try
            {
                // Returns only the Product_data column for one user and product, and only rows
                // whose isDirty is false. That is the value UpdateDirtyData later changes to true
                // and DeleteAllSyncedDataForProduct deletes on. The arguments are user first, then
                // product.
                StringBuilder strFetchQuery = new StringBuilder();
                strFetchQuery.Append("select Product_data from ");
                strFetchQuery.Append(PRODUCT_INFORMATION_TABLE);
                // The Login_ID match here is case-sensitive, unlike the NOCASE match in
                // DeleteAllSyncedDataForProduct and FetchDataFromProductsInfoTable.
                strFetchQuery.Append(" where isDirty = 'false' and ProductID=@ProductID and Login_ID=@Login_ID");

                SQLiteCommand sqlCom = new SQLiteCommand(strFetchQuery.ToString(), _objDBConnection);
                sqlCom.Parameters.AddWithValue("@ProductID", strProductID);
                sqlCom.Parameters.AddWithValue("@Login_ID", strUserName);
                SQLiteDataAdapter dataSetProductInformation = new SQLiteDataAdapter();
                dataSetProductInformation.SelectCommand = sqlCom;
                dtsProductInfo = new DataSet();
                dataSetProductInformation.Fill(dtsProductInfo, PRODUCT_INFORMATION_TABLE);
            }

            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchDirtyData() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return dtsProductInfo;
        }

        /// <summary>
        /// Function to Update dirty data flag.
        /// </summary>
        /// <param name="objTransactionIDs"></param>Transaction Ids.
        public void UpdateDirtyData(List<string> objTransactionIDs)
        {
            try
            {
                // Marks the given transactions with isDirty true in a single statement; IDs that
                // are not present are ignored. Each ID gets its own numbered parameter, so no
                // quoting is needed.
                StringBuilder strFetchQuery = new StringBuilder();
                strFetchQuery.Append("UPDATE ");
                strFetchQuery.Append(PRODUCT_INFORMATION_TABLE);
                strFetchQuery.Append(" set isDirty = 'true' where ");
                SQLiteParameter[] arrParameters = new SQLiteParameter[objTransactionIDs.Count];
                for (int iIndex = 0; iIndex < objTransactionIDs.Count; iIndex++)
                {
                    // For two IDs the text becomes ...where Transaction_Id=@Transaction_Id0  or
                    // Transaction_Id=@Transaction_Id1 ; and the parameters are added in the same
                    // order. An empty list produces where ; which fails in ExecuteCommand and is
                    // only logged.
                    arrParameters[iIndex] = new SQLiteParameter("@Transaction_Id" + iIndex, objTransactionIDs[iIndex]);
                    strFetchQuery.Append("Transaction_Id=");
                    strFetchQuery.Append(arrParameters[iIndex].ParameterName);
                    strFetchQuery.Append(" ");
                    if (iIndex < objTransactionIDs.Count - 1)
                    {
                        strFetchQuery.Append(" or ");
                    }
                }
                strFetchQuery.Append(";");
                ExecuteCommand(strFetchQuery.ToString(), true, arrParameters);
            }

            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "UpdateDirtyData() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Function to delete the synced user data of a product.
        /// </summary>
        /// <param name="strLogInID"></param>The log in id received from the server.
        /// <param name="strProductID"></param>The product id
        public void DeleteAllSyncedDataForProduct(string strProductID, string strLogInID)
        {
            try
            {
                // Note the argument order: product first, then login, the reverse of
                // FetchDirtyData. Only rows already marked true by UpdateDirtyData are removed, so
                // rows still marked false survive.
                StringBuilder strFetchQuery = new StringBuilder();
                strFetchQuery.Append("DELETE from ");
                strFetchQuery.Append(PRODUCT_INFORMATION_TABLE);
                // COLLATE NOCASE here applies only to the Login_ID comparison; ProductID is still
                // matched exactly.
                strFetchQuery.Append(" where ProductID = @ProductID and Login_ID = @Login_ID COLLATE NOCASE and isDirty='true'");
                ExecuteCommand(strFetchQuery.ToString(), true, new SQLiteParameter("@ProductID", strProductID), new SQLiteParameter("@Login_ID", strLogInID));
            }

            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "SyncUserProductDataReceivedFromServer() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Function to Insert data in DB.
        /// </summary>
        /// <param name="objData"></param>Product data to be inserted.
        public void InsertDataInProductsInfoTable(ProductData objData)
        {
            // Transaction_ID is the primary key, so inserting an existing transaction fails and is
            // only logged by ExecuteCommand; rows that already exist go through
            // UpdateDataInProductsInfoTable. Parameter names must match the placeholders exactly;
            // for example, @CreatedData feeds the CreatedDate column.
            string strInsertQuery =
                "Insert into ProductInformation (Transaction_ID, Login_ID, ProductID, Page_Num, Product_Data_Type, Product_Data, CreatedDate, LastModified, Action, isDirty) Values (@TransactionID, @LoginID, @ProductID, @PageNum, @DataType, @Data, @CreatedData, @LastModifiedDate, @Action, @IsDirty)";
            ExecuteCommand(strInsertQuery, true, new SQLiteParameter("@TransactionID", objData.TransactionID), new SQLiteParameter("@LoginID", objData.LoginID), new SQLiteParameter("@ProductID", objData.ProductID),
                new SQLiteParameter("@PageNum", objData.PageNum), new SQLiteParameter("@DataType", objData.DataType), new SQLiteParameter("@Data", objData.Data), new SQLiteParameter("@CreatedData", objData.CreatedData),
                new SQLiteParameter("@LastModifiedDate", objData.LastModifiedDate), new SQLiteParameter("@Action", objData.Action), new SQLiteParameter("@IsDirty", objData.IsDirty));
        }

        /// <summary>
        /// Function to Update data in DB.
        /// </summary>
        /// <param name="objData"></param>Product data to be Updated.
        public void UpdateDataInProductsInfoTable(ProductData objData)
        {
            StringBuilder strUpdateQuery = new StringBuilder();

            strUpdateQuery.Append("update ");
            strUpdateQuery.Append(PRODUCT_INFORMATION_TABLE);
            // Matches on Transaction_ID. Every other column except CreatedDate is overwritten, so
            // CreatedDate keeps the value from the first insert.
            strUpdateQuery.Append(" set Login_ID=@Login_ID, ProductID=@ProductID, Page_Num=@Page_Num, Product_Data_Type=@Product_Data_Type, Product_Data=@Product_Data, LastModified=@LastModified, Action=@Action, isDirty=@isDirty WHERE Transaction_ID=@Transaction_ID");

            ExecuteCommand(strUpdateQuery.ToString(), true,
                new SQLiteParameter("@Login_ID", objData.LoginID),
                new SQLiteParameter("@ProductID", objData.ProductID),
                new SQLiteParameter("@Page_Num", objData.PageNum),
                new SQLiteParameter("@Product_Data_Type", objData.DataType),
                new SQLiteParameter("@Product_Data", objData.Data),
                new SQLiteParameter("@LastModified", objData.LastModifiedDate),
                new SQLiteParameter("@Action", objData.Action),
                new SQLiteParameter("@isDirty", objData.IsDirty),
                new SQLiteParameter("@Transaction_ID", objData.TransactionID));
        }

        /// <summary>
        /// Fetches the product data based on login id and product id stored in the local db
        /// </summary>
        /// <param name="objData">object of the product data</param>
        /// <returns>The product data</returns>
        public DataSet FetchDataFromProductsInfoTable(ProductData objData)
        {
            DataSet info = null;
            try
            {
                StringBuilder strFetchQuery = new StringBuilder();
                strFetchQuery.Append("select * from ");
                strFetchQuery.Append(PRODUCT_INFORMATION_TABLE);
                // Rows whose Action is exactly delete are hidden; that comparison is
                // case-sensitive, and only the login comparison ignores case.
                strFetchQuery.Append(" where Login_ID=@Login_ID COLLATE NOCASE AND ProductID=@ProductID AND Product_Data_Type=@Product_Data_Type AND Action<>'delete';");

                SQLiteCommand sqlCom = new SQLiteCommand(strFetchQuery.ToString(), _objDBConnection);
                sqlCom.Parameters.AddWithValue("@Login_ID", objData.LoginID);
                sqlCom.Parameters.AddWithValue("@ProductID", objData.ProductID);
                sqlCom.Parameters.AddWithValue("@Product_Data_Type", objData.DataType);
                SQLiteDataAdapter dataSetProductInformation = new SQLiteDataAdapter();
                dataSetProductInformation.SelectCommand = sqlCom;
                info = new DataSet();
                dataSetProductInformation.Fill(info, PRODUCT_INFORMATION_TABLE);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchDataFromProductsInfoTable() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return info;
        }

        /// <summary>
        /// Function to Insert TinCan Transaction in DB.
        /// </summary>
        /// <param name="objTransaction"></param>Transaction data to be inserted.
        public void InsertTincanTransaction(TinCanTransaction objTransaction)
        {
            // ProductTinCanInformation has no key, so inserting the same ID twice stores two rows,
            // and DeleteTinCanTransaction later removes both.
            string strInsertQuery =
                "Insert into ProductTinCanInformation (Transaction_ID, TinCanObject, additionalInfo) Values (@ID, @Data, @AdditionalInfo)";
            ExecuteCommand(strInsertQuery, true, new SQLiteParameter("@ID", objTransaction.ID), new SQLiteParameter("@Data", objTransaction.Data), new SQLiteParameter("@AdditionalInfo", objTransaction.AdditionalInfo));
        }

        /// <summary>
        /// Fetches all the analytics data
        /// </summary>
        /// <returns>Dataset containing the analytics data</returns>
        public DataSet FetchAllAnalyticsData()
        {
            DataSet objTinCanAnalytics = null;
            try
            {
                // Returns every row regardless of user, in a table named TINCAN_TABLE. Errors are
                // logged and give null or a DataSet without that table.
                string strFetchQuery = "select * from ProductTinCanInformation";
                SQLiteCommand sqlCom = new SQLiteCommand(strFetchQuery, _objDBConnection);
                SQLiteDataAdapter dataSetTinCanInformation = new SQLiteDataAdapter();
                dataSetTinCanInformation.SelectCommand = sqlCom;
                objTinCanAnalytics = new DataSet();
                dataSetTinCanInformation.Fill(objTinCanAnalytics, TINCAN_TABLE);
            }

            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchAllAnalyticsData() " + e.Message, e.StackTrace, Config.WriteLog);
            }

            return objTinCanAnalytics;
        }

        public void DeleteTinCanTransaction(string strTransactionID)
        {
            try
            {
                StringBuilder strFetchQuery = new StringBuilder();
                strFetchQuery.Append("delete from ");
                strFetchQuery.Append(TINCAN_TABLE);
                strFetchQuery.Append(" where Transaction_ID = '");
                strFetchQuery.Append(strTransactionID);
                strFetchQuery.Append("';");
                ExecuteCommand(strFetchQuery.ToString(), true);
            }

            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DeleteTinCanTransaction() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Function to get assignments count from table AssignmentDetails.
        /// </summary>
        /// <param name="strUserName"></param>
        /// <returns>Number of assignments of the user</returns>
        public int GetAssignmentsCount(string strUserName)
        {
            DataSet objAssignmentDetails = null;
            // Neither this method nor QueryDB has a try block, so a missing table or a closed
            // connection throws to the caller.
            string strQuery = "select count(AssignmentID) FROM AssignmentDetails where LoginID='" + strUserName + "';";
            objAssignmentDetails = QueryDB(strQuery, ASSIGNMENTS_DETAILS);
            // The DataTable column is named after the select expression, so this lookup key must
            // stay exactly count(AssignmentID) whenever the query text changes.
            return int.Parse(objAssignmentDetails.Tables[ASSIGNMENTS_DETAILS].Rows[0]["count(AssignmentID)"].ToString());
        }

        /// <summary>
        /// Function to get assignments info from table AssignmentDetails.
        /// </summary>
        /// <param name="strUserName"></param>
        /// <returns>DataSet</returns>
        public DataSet FetchAssignmentsInfo(string strUserName)
        {
            DataSet objAssignmentDetails = null;
            try
            {
                StringBuilder strQuery = new StringBuilder();
                strQuery.Append("select * from ");
                strQuery.Append(ASSIGNMENTS_DETAILS);
                // A null user name drops the filter and returns every login's assignments, while
                // an empty string matches only LoginID=''.
                if (strUserName != null)
                {
                    strQuery.Append(" where LoginID='");
                    strQuery.Append(strUserName);
                    strQuery.Append("'");
                }
                strQuery.Append(";");
                objAssignmentDetails = QueryDB(strQuery.ToString(), ASSIGNMENTS_DETAILS);
            }
            catch (Exception)
            {
            }
            return objAssignmentDetails;
        }

        public DataSet FetchAssignmentInfo(string strUserName, string strAssignmentID, bool bHavingTinCanStatement)
        {
            DataSet objAssignmentDetails = null;
            try
            {
                StringBuilder strQuery = new StringBuilder();
                strQuery.Append("select * from ");
                strQuery.Append(ASSIGNMENTS_DETAILS);
                strQuery.Append(" where LoginID='");
                strQuery.Append(strUserName);
                strQuery.Append("' and AssignmentID='");
                strQuery.Append(strAssignmentID);
                strQuery.Append("'");
                // With the flag set, only assignments that have a TinCanObject are returned.
                // ifnull turns NULL into '', so NULL and empty both count as missing.
                if (bHavingTinCanStatement)
                {
                    strQuery.Append(" and ifnull(TinCanObject , '') != ''");
                }
                strQuery.Append(";");
                objAssignmentDetails = QueryDB(strQuery.ToString(), ASSIGNMENTS_DETAILS);
            }
            catch (Exception)
            {
            }
            return objAssignmentDetails;
        }

        /// <summary>
        /// Function to Insert assignment details in AssignmentInfo DB.
        /// </summary>
        /// <param name="objAssignmentInfo"></param>
        public void InsertAssignmentDetails(string strUserName, AssignmentDetailVO objAssignmentInfo)
        {
            // Adds one assignment row, then in separate statements the TinCan fields and one
            // AttachmentDetails row per attachment. objAssignmentInfo.Response and its Attachments
            // must be non-null, since several values and the loop read them. The steps do not
            // share a transaction, so a failure partway through leaves the earlier steps stored.
            StringBuilder strInsertQuery = new StringBuilder();
            strInsertQuery.Append("Insert into ");
            strInsertQuery.Append(ASSIGNMENTS_DETAILS);
            strInsertQuery.Append(" ( AssignmentID, LoginID, ProductID, Title, Description, DueDate, Status, LearnerResponseText, DueStatus, TeacherProfileImagePath, TeacherProfilepictureAdded, TeacherFirstName, TeacherUserName, SubmittedDate, ModifiedDate, StatusValue ) Values ");
            strInsertQuery.Append("(@AssignmentID, @LoginID, @ProductID, @Title, @Description, @DueDate, @Status, @LearnerResponseText, @DueStatus, @TeacherProfileImagePath, @TeacherProfilepictureAdded, @TeacherFirstName, @TeacherUserName, @SubmittedDate, @ModifiedDate, @StatusValue);");

            // Bound to the shared connection, which the SQLiteCommand overload of ExecuteCommand
            // also uses for its transaction, so OpenConnection must have run.
            SQLiteCommand sqlCom = new SQLiteCommand(strInsertQuery.ToString(), _objDBConnection);

            SQLiteParameter param = new SQLiteParameter();
            param.ParameterName = "@AssignmentID";
            param.Value = objAssignmentInfo.ID;
            sqlCom.Parameters.Add(param);

            param = new SQLiteParameter();
            param.ParameterName = "@LoginID";
            param.Value = strUserName;
            sqlCom.Parameters.Add(param);

            param = new SQLiteParameter();
            param.ParameterName = "@ProductID";
            param.Value = objAssignmentInfo.ProductID;
            sqlCom.Parameters.Add(param);

            param = new SQLiteParameter();
            param.ParameterName = "@Title";
            param.Value = objAssignmentInfo.Title;
            sqlCom.Parameters.Add(param);

            param = new SQLiteParameter();
            param.ParameterName = "@Description";
            param.Value = objAssignmentInfo.Description;
            sqlCom.Parameters.Add(param);

            param = new SQLiteParameter();
            param.ParameterName = "@DueDate";
            param.Value = objAssignmentInfo.DueOn;
            sqlCom.Parameters.Add(param);

            param = new SQLiteParameter();
            param.ParameterName = "@Status";
            param.Value = objAssignmentInfo.Response.Status;
            sqlCom.Parameters.Add(param);

            param = new SQLiteParameter();
            param.ParameterName = "@LearnerResponseText";
            param.Value = objAssignmentInfo.Response.ResponseText;
            sqlCom.Parameters.Add(param);

            param = new SQLiteParameter();
            param.ParameterName = "@DueStatus";
            param.Value = objAssignmentInfo.DueStatus;
            sqlCom.Parameters.Add(param);

            param = new SQLiteParameter();
            param.ParameterName = "@TeacherProfileImagePath";
            param.Value = objAssignmentInfo.TeacherProfileImagePath;
            sqlCom.Parameters.Add(param);

            param = new SQLiteParameter();
            param.ParameterName = "@TeacherProfilepictureAdded";
            param.Value = objAssignmentInfo.TeacherProfilepictureAdded;
            sqlCom.Parameters.Add(param);

            param = new SQLiteParameter();
            param.ParameterName = "@TeacherFirstName";
            param.Value = objAssignmentInfo.TeacherFirstName;
            sqlCom.Parameters.Add(param);

            param = new SQLiteParameter();
            param.ParameterName = "@TeacherUserName";
            param.Value = objAssignmentInfo.TeacherUserName;
            sqlCom.Parameters.Add(param);

            param = new SQLiteParameter();
            param.ParameterName = "@SubmittedDate";
            param.Value = objAssignmentInfo.Response.SubmittedDate;
            sqlCom.Parameters.Add(param);

            param = new SQLiteParameter();
            param.ParameterName = "@ModifiedDate";
            // ModifiedDate is stored first as DateTime.ToString() in the current culture. When
            // TinCanTransactionInfo is present, the TinCan update below overwrites it with the ISO
            // form.
            param.Value = objAssignmentInfo.Response.ModifiedDate.ToString();
            sqlCom.Parameters.Add(param);

            param = new SQLiteParameter();
            param.ParameterName = "@StatusValue";
            param.Value = objAssignmentInfo.StatusValue;
            sqlCom.Parameters.Add(param);

            // Runs directly on the calling thread, without the dispatcher or a catch. An error
            // such as a NOT NULL violation for a null Title or Description throws out of this
            // method before the TinCan and attachment steps run.
            ExecuteCommand(sqlCom);

            // The pattern writes milliseconds with a literal T and Z. The Response time is
            // formatted as it is, not converted to UTC. A null TinCanTransactionInfo makes the
            // called method skip its update.
            InsertTincanTransactionInAssignmentsTable(strUserName, objAssignmentInfo.ID, objAssignmentInfo.TinCanTransactionInfo, objAssignmentInfo.Response.ModifiedDate.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture));
            // Each attachment is written through its own short-lived connection, because
            // InsertAttachmentData passes bUseCommonConnection false.
            foreach (AssignmentAttachment objAttachment in objAssignmentInfo.Response.Attachments)
            {
                this.InsertAttachmentData(strUserName, objAssignmentInfo.ID, objAttachment.URL, objAttachment.IsDirty);
            }
        }

        public void UpdateAssignmentStatus(string strUserName, string strID, string strStatusValue)
        {
            // Runs on a new connection of its own, because the single-argument ExecuteCommand
            // passes bUseCommonConnection false.
            string strQuery = "update AssignmentDetails set StatusValue = '" + strStatusValue + "' where AssignmentID = '" + strID + "' and LoginID = '" + strUserName + "';";
            ExecuteCommand(strQuery);
        }

        public void UpdateAssignmentDetails(string strUpdateCommand)
        {
            // Executes the caller's SQL text as given, on a separate connection and in its own
            // transaction; read-only mode skips it like any other write.
            ExecuteCommand(strUpdateCommand);
        }

        public string FetchTeacherProfileImagePath(string strID)
        {
            string strPath = string.Empty;
            try
            {
                // Looks up by AssignmentID alone, across all logins, and returns the first
                // non-empty path. It returns an empty string when no row has one or the query
                // fails.
                string strQuery = "select TeacherProfileImagePath from AssignmentDetails where AssignmentID = '" + strID + "'";
                DataSet ds = this.QueryDB(strQuery, ASSIGNMENTS_DETAILS);
                if (ds.Tables[ASSIGNMENTS_DETAILS].Rows.Count > 0)
                {
                    for (int i = 0; i < ds.Tables[ASSIGNMENTS_DETAILS].Rows.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(ds.Tables[ASSIGNMENTS_DETAILS].Rows[i]["TeacherProfileImagePath"].ToString()))
                        {
                            strPath = ds.Tables[ASSIGNMENTS_DETAILS].Rows[i]["TeacherProfileImagePath"].ToString();
                            break;
                        }
                    }
                }
            }
            catch
            {
            }

            if (!string.IsNullOrEmpty(strPath))
            {
                return strPath;
            }
            return "";
        }

        public void DeleteAssignment(string strUserName, AssignmentDetailVO objAssignment)
        {
            // Deletes the assignment row and then its attachments, matching the login without
            // regard to case, in two transactions on two separate connections.
            StringBuilder strDeleteQuery = new StringBuilder();
            strDeleteQuery.Append("delete from ");
            strDeleteQuery.Append(ASSIGNMENTS_DETAILS);
            strDeleteQuery.Append(" where AssignmentID='");
            strDeleteQuery.Append(objAssignment.ID);
            strDeleteQuery.Append("' and LoginID='");
            strDeleteQuery.Append(strUserName);
            strDeleteQuery.Append("' COLLATE NOCASE;");
            ExecuteCommand(strDeleteQuery.ToString());

            this.DeteleAllUserAttachments(strUserName, objAssignment.ID);
        }

        /// <summary>
        /// Insert Image info for an assignment
        /// </summary>
        /// <param name="strAssignmentID"></param>
        /// <param name="strFileName"></param>
        /// <param name="bIsDirty"></param>
        public void InsertAttachmentData(string strUserName, string strAssignmentID, string strFileName, bool bIsDirty)
        {
            StringBuilder strInsertQuery = new StringBuilder();
            strInsertQuery.Append("Insert into AttachmentDetails (AssignmentID, LoginID, AttachmentURL, isDirty) values (@AssignmentID, @LoginID, @AttachmentURL, @isDirty);");
            // Note the inversion: bIsDirty true stores false, and false stores true.
            // GetDirtyAttachmentsCount counts the false rows, so passing true makes the attachment
            // count there.
            ExecuteCommand(strInsertQuery.ToString(), false,
                new SQLiteParameter("@AssignmentID", strAssignmentID),
                new SQLiteParameter("@LoginID", strUserName),
                new SQLiteParameter("@AttachmentURL", strFileName),
                new SQLiteParameter("@isDirty", bIsDirty ? "false".ToLower() : "true".ToLower()));
        }

        /// <summary>
        /// Function to get Attachments info from table AttachmentDetails.
        /// </summary>
        /// <returns>DataSet</returns>
        public DataSet FetchAllAttachmentsDetails()
        {
            DataSet objAttachmentDetails = null;
            try
            {
                StringBuilder strQuery = new StringBuilder();
                strQuery.Append("select * from ");
                strQuery.Append(ATTACHMENT_DETAILS);
                strQuery.Append(";");
                // Returns every attachment of every user and assignment. Errors are logged and
                // give null or a DataSet without the table.
                objAttachmentDetails = QueryDB(strQuery.ToString(), ATTACHMENT_DETAILS);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager FetchAllAttachment() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return objAttachmentDetails;
        }

        /// <summary>
        /// Function to get Attachment info from table AttachmentDetails.
        /// </summary>
        /// <param name="strAssignmentID"></param>
        /// <returns>DataSet</returns>
        public DataSet FetchAttachmentDetails(string strUserName, string strAssignmentID)
        {
            DataSet objAttachmentDetails = null;
            try
            {
                StringBuilder strQuery = new StringBuilder();
                strQuery.Append("select * from ");
                strQuery.Append(ATTACHMENT_DETAILS);
                strQuery.Append(" where LoginID='");
                strQuery.Append(strUserName);
                // COLLATE NOCASE follows the LoginID literal, so only the login comparison ignores
                // case; AssignmentID must match exactly.
                strQuery.Append("' COLLATE NOCASE and AssignmentID='");
                strQuery.Append(strAssignmentID);
                strQuery.Append("';");
                objAttachmentDetails = QueryDB(strQuery.ToString(), ATTACHMENT_DETAILS);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager FetchAttachmentDetails() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return objAttachmentDetails;
        }

        /// <summary>
        /// Deletes all the attachments of an assignment
        /// </summary>
        public void DeteleAllUserAttachments(string strUserName, string strAssignmentID)
        {
            // Passing a null file name makes DeteleAttachment drop the AttachmentURL condition, so
            // every attachment of that assignment for the user is removed.
            this.DeteleAttachment(strUserName, strAssignmentID, null);
        }

        /// <summary>
        /// Deletes an attachment of an assignment
        /// </summary>
        /// <param name="strUserName"></param>
        /// <param name="strAssignmentID"></param>
        /// <param name="strFileName"></param>
        public void DeteleAttachment(string strUserName, string strAssignmentID, string strFileName)
        {
            StringBuilder strInsertQuery = new StringBuilder();
            strInsertQuery.Append("delete from AttachmentDetails where LoginID=@LoginID COLLATE NOCASE and AssignmentID=@AssignmentID");
            // A null or empty strFileName widens the delete to all of the assignment's
            // attachments, so an empty name from the caller deletes them all rather than none.
            if (!string.IsNullOrEmpty(strFileName))
            {
                strInsertQuery.Append(" and AttachmentURL=@AttachmentURL");
            }
            strInsertQuery.Append(";");
            ExecuteCommand(strInsertQuery.ToString(), false,
                new SQLiteParameter("@LoginID", strUserName),
                new SQLiteParameter("@AttachmentURL", strFileName),
                new SQLiteParameter("@AssignmentID", strAssignmentID));
        }

        /// <summary>
        /// Function to Insert TinCan Transaction in Assignment DB.
        /// </summary>
        /// <param name="strUserName"></param>
        /// <param name="strAssignmentID"></param>
        /// <param name="objTransaction"></param>Transaction data to be inserted.
        public void InsertTincanTransactionInAssignmentsTable(string strUserName, string strAssignmentID, TinCanTransaction objTransaction)
        {
            // Passes null so that the four-argument overload stamps ModifiedDate with the current
            // UTC time.
            InsertTincanTransactionInAssignmentsTable(strUserName, strAssignmentID, objTransaction, null);
        }

        /// <summary>
        /// Function to Insert TinCan Transaction in Assignment DB.
        /// </summary>
        /// <param name="strUserName"></param>
        /// <param name="strAssignmentID"></param>
        /// <param name="objTransaction"></param>Transaction data to be inserted.
        public void InsertTincanTransactionInAssignmentsTable(string strUserName, string strAssignmentID, TinCanTransaction objTransaction, string strModifiedDate)
        {
            if (objTransaction != null)
            {
                // A date supplied by the caller is stored exactly as given. Only a missing one is
                // replaced by UTC now, in the same pattern InsertAssignmentDetails uses.
                strModifiedDate = strModifiedDate == null ? DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) : strModifiedDate;

                StringBuilder strInsertQuery = new StringBuilder();
                // Besides the TinCan fields, this sets hasAttachment to true and overwrites
                // ModifiedDate; SetTinCanInfoForAssignment is the variant that leaves those two
                // alone. The login match here is case-sensitive.
                strInsertQuery.Append("update AssignmentDetails set hasAttachment='true', ModifiedDate=@ModifiedDate, TransactionID=@TransactionID, TinCanObject=@TinCanObject where LoginID=@LoginID and AssignmentID=@AssignmentID;");
                ExecuteCommand(strInsertQuery.ToString(), false,
                    new SQLiteParameter("@LoginID", strUserName),
                    new SQLiteParameter("@ModifiedDate", strModifiedDate),
                    new SQLiteParameter("@AssignmentID", strAssignmentID),
                    new SQLiteParameter("@TransactionID", objTransaction.ID),
                    new SQLiteParameter("@TinCanObject", objTransaction.Data));
            }
        }

        public void UpdateAttachmentInfo(string strUserName, string strAssignmentID, string strAttachmentURL, string strIsDirty)
        {
            StringBuilder strInsertQuery = new StringBuilder();
            // Matches login, assignment and URL exactly. The new isDirty text is stored as passed,
            // so callers must use the same true/false strings InsertAttachmentData writes.
            strInsertQuery.Append("update AttachmentDetails set isDirty=@isDirty where LoginID=@LoginID and AssignmentID=@AssignmentID and AttachmentURL=@AttachmentURL;");
            ExecuteCommand(strInsertQuery.ToString(), false,
                new SQLiteParameter("@isDirty", strIsDirty),
                new SQLiteParameter("@LoginID", strUserName),
                new SQLiteParameter("@AssignmentID", strAssignmentID),
                new SQLiteParameter("@AttachmentURL", strAttachmentURL));
        }

        /// <summary>
        /// Fetch the count of dirty attachments for an assignments
        /// </summary>
        /// <param name="strUserName"></param>
        /// <param name="strAssignmentID"></param>
        /// <returns></returns>
        public int GetDirtyAttachmentsCount(string strUserName, string strAssignmentID)
        {
            try
            {
                DataSet objAttachmentDetails = null;
                StringBuilder strQuery = new StringBuilder();
                // StringBuilder.Replace swaps the [LoginID] and [AssignmentID] markers for the
                // arguments before the query runs. Only rows whose isDirty is false are counted.
                strQuery.Append("select count(AssignmentID) from AttachmentDetails where isDirty='false' and LoginID='[LoginID]' and AssignmentID='[AssignmentID]';");
                strQuery.Replace("[LoginID]", strUserName);
                strQuery.Replace("[AssignmentID]", strAssignmentID);
                objAttachmentDetails = this.QueryDB(strQuery.ToString(), ATTACHMENT_DETAILS);
                // Same rule as GetAssignmentsCount: the column key must equal the text of the
                // select expression.
                return int.Parse(objAttachmentDetails.Tables[ATTACHMENT_DETAILS].Rows[0]["count(AssignmentID)"].ToString());
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DBMgr GetDirtyAttachmentsCount() :: " + e.Message, e.StackTrace, Config.WriteLog);
            }
            // Any failure, including a closed connection, returns 0.
            return 0;
        }

        /// <summary>
        /// Function to Insert user tincan data, received from server.
        /// </summary>
        /// <param name="strUserName"></param>The log in id received from the server.
        /// <param name="strAssignmentID"></param>The assignment id
        /// <param name="strTinCanID"></param>The Tin can id
        /// <param name="strTinCanObject"></param>The Tin can object
        public void SetTinCanInfoForAssignment(string strUserName, string strAssignmentID, string strTinCanID, string strTinCanObject)
        {
            StringBuilder strUpdateQuery = new StringBuilder();
            // Changes only TransactionID and TinCanObject; hasAttachment and ModifiedDate keep
            // their values. The login match ignores case.
            strUpdateQuery.Append("update assignmentdetails set TransactionID=@TransactionID, TinCanObject=@TinCanObject where LoginID=@LoginID COLLATE NOCASE and AssignmentID=@AssignmentID");

            ExecuteCommand(strUpdateQuery.ToString(), false,
                new SQLiteParameter("@LoginID", strUserName),
                new SQLiteParameter("@TransactionID", strTinCanID),
                new SQLiteParameter("@TinCanObject", strTinCanObject),
                new SQLiteParameter("@AssignmentID", strAssignmentID));
        }

        /// <summary>
        /// Find  the assignment which contains the given tincan transaction in tincan transaction table
        /// </summary>
        /// <param name="strTransactionID"></param>The Tin can id        
        /// <returns>information about the referenced assignment in tincan transaction table.</returns>
        public DataSet GetAssignmentAndUserID(string strTransactionID)
        {
            DataSet objTransactionDetails = null;
            try
            {
                StringBuilder strQuery = new StringBuilder();
                // Returns AssignmentID and LoginID of every row whose TransactionID equals the
                // argument, so several rows come back if more than one assignment carries the same
                // transaction.
                strQuery.Append("select AssignmentID, LoginID from ");
                strQuery.Append(ASSIGNMENTS_DETAILS);
                strQuery.Append(" where TransactionID='");
                strQuery.Append(strTransactionID);
                strQuery.Append("';");
                objTransactionDetails = QueryDB(strQuery.ToString(), ASSIGNMENTS_DETAILS);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager GetTincanTransactionID() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return objTransactionDetails;
        }

        /// <summary>
        /// Function to save the master key for database encryption.
        /// </summary>
        /// <param name="strKey"></param>Master key
        public void SaveMasterKey(string strKey)
        {
            // Appends a row, so two calls leave two rows, and UpdateMasterKey would then set both
            // to the same value. The key is stored without EncodeString.
            StringBuilder strUpdateQuery = new StringBuilder();
            strUpdateQuery.Append("insert into ");
            strUpdateQuery.Append(CRYPTO_TABLE);
            strUpdateQuery.Append(" (key) values ('");
            strUpdateQuery.Append(strKey);
            strUpdateQuery.Append("');");
            ExecuteCommand(strUpdateQuery.ToString());
        }

        /// <summary>
        /// Function to update the master key for database encryption.
        /// </summary>
        /// <param name="strKey"></param>Master key
        public void UpdateMasterKey(string strKey)
        {
            // There is no WHERE clause, so every row in the table takes the new key.
            StringBuilder strUpdateQuery = new StringBuilder();
            strUpdateQuery.Append("update ");
            strUpdateQuery.Append(CRYPTO_TABLE);
            strUpdateQuery.Append(" set key='");
            strUpdateQuery.Append(strKey);
            strUpdateQuery.Append("';");
            ExecuteCommand(strUpdateQuery.ToString());
        }

        /// <summary>
        /// Function to fetch the master key for database encryption.
        /// </summary>
        /// <returns>Data set having the master key</returns>
        public DataSet GetMasterKey()
        {
            StringBuilder strUpdateQuery = new StringBuilder();
            strUpdateQuery.Append("select * from ");
            strUpdateQuery.Append(CRYPTO_TABLE);
            strUpdateQuery.Append(";");
            // There is no try block, so a missing table or a closed connection throws to the
            // caller.
            return QueryDB(strUpdateQuery.ToString(), CRYPTO_TABLE);
        }

        public DataSet FetchDirtyDataOfAnnotation()
        {
            DataSet dtsProductInfo = null;
            try
            {
                // Returns every user's and product's rows with isDirty false, unlike
                // FetchDirtyData, which narrows to one user and product and returns only
                // Product_data.
                string strFetchQuery = "select * from ProductInformation where isDirty ='false'";
                SQLiteCommand sqlCom = new SQLiteCommand(strFetchQuery, _objDBConnection);
                SQLiteDataAdapter dataSetProductInformation = new SQLiteDataAdapter();
                dataSetProductInformation.SelectCommand = sqlCom;
                dtsProductInfo = new DataSet();
                dataSetProductInformation.Fill(dtsProductInfo, PRODUCT_INFORMATION_TABLE);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchDirtyDataOfAnnotation() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return dtsProductInfo;
        }

        /// <summary>
        /// Function to Insert Product Resource Data.
        /// </summary>       
        public void InsertProductResourcesTeacherSubmissionData(string strUserID, string strProductID, string strObjectID, string strHotSpotID, string strtransactionID, string strPageTitle, string strFileDownloadPath, string strFileLocalPath, string strCheckSum, string strActionType, string strResourceType, string strStatus, string strIsDirty)
        {
            try
            {
                // Page title and local path are sent as parameters; every other value is placed
                // into the text inside quotes as given. The local path is stored with forward
                // slashes, so a\b.png becomes a/b.png.
                string strQuery = "insert into " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + "(userID, productID, objectID, hotSpotID, transactionID, pageTitle, fileDownloadPath, fileLocalPath, fileChecksum, actionType, resourceType, resourceStatus, isDirty) values('" + strUserID + "', '" + strProductID + "', '" + strObjectID + "', '" + strHotSpotID + "', '" + strtransactionID + "', @PageTitle, '" + strFileDownloadPath + "', @FileLocalPath, '" + strCheckSum + "', '" + strActionType + "', '" + strResourceType + "', '" + strStatus + "', '" + strIsDirty + "')";
                // A row that repeats the (userID, productID, objectID, hotSpotID) key fails and is
                // only logged by ExecuteCommand. The catch below therefore sees only errors raised
                // before execution, such as a null strFileLocalPath.
                ExecuteCommand(strQuery, true, new SQLiteParameter("@PageTitle", strPageTitle), new SQLiteParameter("@FileLocalPath", strFileLocalPath.Replace(@"\", @"/")));
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "InsertProductResourcesTeacherSubmissionData() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Function to Insert Product Resource Data.
        /// </summary>       
        public void InsertProductResourcesData(string strUserID, string strProductID, string strObjectID, string strtransactionID, string strPageTitle, string strFileDownloadPath, string strFileLocalPath, string strCheckSum, string strActionType, string strResourceType, string strIsDirty)
        {
            try
            {
                // There is no column list, so the eleven values must stay in the table's declared
                // order, userID through isDirty, as CreateDatabase defines it.
                string strQuery = "insert into " + ANNOTATION_FILES_DATA + " values('" + strUserID + "', '" + strProductID + "', '" + strObjectID + "', '" + strtransactionID + "', @PageTitle, '" + strFileDownloadPath + "', @FileLocalPath, '" + strCheckSum + "', '" + strActionType + "', '" + strResourceType + "', '" + strIsDirty + "')";
                // The key is (userID, productID, objectID), so a second resource for the same
                // object fails and is logged by ExecuteCommand. The catch here is reached only by
                // earlier errors, such as a null strFileLocalPath.
                ExecuteCommand(strQuery, true, new SQLiteParameter("@PageTitle", strPageTitle), new SQLiteParameter("@FileLocalPath", strFileLocalPath.Replace(@"\", @"/")));
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "InsertProductResourcesData() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Function to Fetch product resource data.
        /// </summary>
        /// <returns>DataSet containing the resource data.</returns>
        public DataSet FetchProductResourceData(string strProductID, string strUserID, string strIsDirty)
        {
            DataSet dtsProductInfo = null;
            try
            {
                string strQuery = string.Empty;
                // A null or empty strIsDirty returns all of the user's resources for the product;
                // otherwise only rows whose isDirty text equals it.
                if (string.IsNullOrEmpty(strIsDirty))
                {
                    strQuery = "select * from " + ANNOTATION_FILES_DATA + " where productID = '" + strProductID + "' and userID = '" + strUserID + "'";
                }
                else
                {
                    strQuery = "select * from " + ANNOTATION_FILES_DATA + " where productID = '" + strProductID + "' and userID = '" + strUserID + "' and isDirty = '" + strIsDirty + "'";
                }
                SQLiteCommand sqlCom = new SQLiteCommand(strQuery, _objDBConnection);
                SQLiteDataAdapter dataSetProductInformation = new SQLiteDataAdapter();
                dataSetProductInformation.SelectCommand = sqlCom;
                dtsProductInfo = new DataSet();
                dataSetProductInformation.Fill(dtsProductInfo, ANNOTATION_FILES_DATA);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchProductResourceData() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            return dtsProductInfo;
        }

        /// <summary>
        /// Function to Fetch product resource data of teacher submissions.
        /// </summary>
        /// <returns>DataSet containing the resource data.</returns>
        public DataSet FetchProductResourceTeacherSubmissionData(string strProductID, string strUserID, string strIsDirty)
        {
            DataSet dtsProductInfo = null;
            try
            {
                string strQuery = string.Empty;
                // Same filter rule as FetchProductResourceData, applied to the teacher-submission
                // table.
                if (string.IsNullOrEmpty(strIsDirty))
                {
                    strQuery = "select * from " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + " where productID = '" + strProductID + "' and userID = '" + strUserID + "'";
                }
                else
                {
                    strQuery = "select * from " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + " where productID = '" + strProductID + "' and userID = '" + strUserID + "' and isDirty = '" + strIsDirty + "'";
                }
                SQLiteCommand sqlCom = new SQLiteCommand(strQuery, _objDBConnection);
                SQLiteDataAdapter dataSetProductInformation = new SQLiteDataAdapter();
                dataSetProductInformation.SelectCommand = sqlCom;
                dtsProductInfo = new DataSet();
                dataSetProductInformation.Fill(dtsProductInfo, ANNOTATION_FILES_DATA_TEACHER_SUBMISSION);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchProductResourceTeacherSubmissionData() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            return dtsProductInfo;
        }

        public void UpdateOnProductResourceUploaded(string strUserID, string strProductID, string strPageTitle, string strActionType, string strResourceType, string strFileLocalPath, string strObjectID)
        {
            // Marks matching resources true once uploaded. The page title is matched through a
            // parameter and the other columns by text comparison.
            string strQuery = "update " + ANNOTATION_FILES_DATA + " set isDirty = 'true' where userID = '" + strUserID + "' and productID = '" + strProductID + "' and objectID = '" + strObjectID + "' and pageTitle = @PageTitle and actionType = '" + strActionType + "' and resourceType = '" + strResourceType + "'";
            ExecuteCommand(strQuery, true, new SQLiteParameter("@PageTitle", strPageTitle));
        }

        public void UpdateOnProductResourceTeacherSubmissionUploaded(string strUserID, string strProductID, string strActionType, string strResourceType, string strFileLocalPath, string strObjectID, string strHotSpotID)
        {
            // Matches on the hotspot instead of the page title, so it needs no parameters.
            string strQuery = "update " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + " set isDirty = 'true' where userID = '" + strUserID + "' and productID = '" + strProductID + "' and objectID = '" + strObjectID + "' and HotSpotID = '" + strHotSpotID + "' and actionType = '" + strActionType + "' and resourceType = '" + strResourceType + "'";
            ExecuteCommand(strQuery, true);
        }

        public DataSet FetchProductResources(string strUserID, string strProductID, string strObjectID, string strPageTitle, string strResourceType)
        {
            DataSet dtsProductResources = null;
            try
            {
                // Filters on user, product, object and resource type. With the (userID, productID,
                // objectID) key, at most one row can match.
                string strQuery = "select * from " + ANNOTATION_FILES_DATA + " where userID = '" + strUserID + "' and productID = '" + strProductID + "' and objectID = '" + strObjectID + "' and resourceType = '" + strResourceType + "'";
                SQLiteCommand sqlCom = new SQLiteCommand(strQuery, _objDBConnection);
                SQLiteDataAdapter dataSetProductInformation = new SQLiteDataAdapter();
                dataSetProductInformation.SelectCommand = sqlCom;
                dtsProductResources = new DataSet();
                dataSetProductInformation.Fill(dtsProductResources, ANNOTATION_FILES_DATA);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchProductResource() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            return dtsProductResources;
        }

        public DataSet FetchProductResourcesTeacherSubmission(string strUserID, string strProductID, string strObjectID, string strHotSpotID, string strPageTitle, string strResourceType)
        {
            DataSet dtsProductResources = null;
            try
            {
                // Adds the hotspot to the match; at most one row can match, because hotSpotID
                // completes that table's key.
                string strQuery = "select * from " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + " where userID = '" + strUserID + "' and productID = '" + strProductID + "' and objectID = '" + strObjectID + "' and HotSpotID = '" + strHotSpotID + "' and resourceType = '" + strResourceType + "'";
                SQLiteCommand sqlCom = new SQLiteCommand(strQuery, _objDBConnection);
                SQLiteDataAdapter dataSetProductInformation = new SQLiteDataAdapter();
                dataSetProductInformation.SelectCommand = sqlCom;
                dtsProductResources = new DataSet();
                dataSetProductInformation.Fill(dtsProductResources, ANNOTATION_FILES_DATA_TEACHER_SUBMISSION);
            }
            catch (Exception ex)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchProductResourcesTeacherSubmission() " + ex.Message, ex.StackTrace, Config.WriteLog);
            }
            return dtsProductResources;
        }

        public bool UpdateProductResource(string strUserID, string strProductID, string strObjectID, string strPageTitle, string strResourceType, string strActionType)
        {
            bool bIsDataSaved = false;
            try
            {
                // Sets isDirty back to false, the opposite of UpdateOnProductResourceUploaded, and
                // records the new action type.
                string strQuery = "update " + ANNOTATION_FILES_DATA + " set isDirty = 'false', actionType = '" + strActionType + "' where userID = '" + strUserID + "' and productID = '" + strProductID + "' and objectID = '" + strObjectID + "' and pageTitle = @PageTitle and resourceType = '" + strResourceType + "'";
                ExecuteCommand(strQuery, true, new SQLiteParameter("@PageTitle", strPageTitle));
                // true only means the statement was handed to ExecuteCommand, which logs its own
                // failures; it does not show that any row matched.
                bIsDataSaved = true;
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "UpdateProductResource() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return bIsDataSaved;
        }

        public bool UpdateProductResourceTeacherSubmission(string strUserID, string strProductID, string strObjectID, string strHotSpotID, string strResourceType, string strActionType)
        {
            bool bIsDataSaved = false;
            try
            {
                // The teacher-submission counterpart of UpdateProductResource, matching on hotspot
                // instead of page title; its true result has the same limited meaning.
                string strQuery = "update " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + " set isDirty = 'false', actionType = '" + strActionType + "' where userID = '" + strUserID + "' and productID = '" + strProductID + "' and objectID = '" + strObjectID + "' and HotSpotID = '" + strHotSpotID + "' and resourceType = '" + strResourceType + "'";
                ExecuteCommand(strQuery, true);
                bIsDataSaved = true;
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "UpdateProductResourceTeacherSubmission() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return bIsDataSaved;
        }

        public bool DeleteProductResource(string strUserID, string strProductID, string strObjectID, string strResourceType, bool bDeletedfromServer, bool bCheckActionType = true)
        {
            bool bIsDataSaved = false;
            try
            {
                string strQuery = string.Empty;
                // Three cases. With bCheckActionType false, matching rows are deleted whatever
                // their action. With checking on, bDeletedfromServer true removes only rows whose
                // actionType is exactly DELETE, and false removes every other row. So a DELETE row
                // survives a call with bDeletedfromServer false.
                if (bCheckActionType == false)
                {
                    strQuery = "delete from " + ANNOTATION_FILES_DATA + " where userID = '" + strUserID + "' and productID = '" + strProductID + "' and objectID = '" + strObjectID + "' and resourceType = '" + strResourceType + "'";
                }
                else if (bDeletedfromServer)
                {
                    strQuery = "delete from " + ANNOTATION_FILES_DATA + " where userID = '" + strUserID + "' and productID = '" + strProductID + "' and objectID = '" + strObjectID + "' and resourceType = '" + strResourceType + "' and actionType = 'DELETE'";
                }
                else
                {
                    strQuery = "delete from " + ANNOTATION_FILES_DATA + " where userID = '" + strUserID + "' and productID = '" + strProductID + "' and objectID = '" + strObjectID + "' and resourceType = '" + strResourceType + "' and actionType != 'DELETE'";
                }
                ExecuteCommand(strQuery, true);
                bIsDataSaved = true;
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DeleteProductResource() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return bIsDataSaved;
        }
        public bool DeleteProductResourceTeacherSubmission(string strUserID, string strProductID, string strObjectID, string strHotSpotID, string strResourceType, bool bDeletedfromServer, bool bCheckActionType = true)
        {
            bool bIsDataSaved = false;
            try
            {
                string strQuery = string.Empty;
                if (bCheckActionType == false)
                {
                    strQuery = "delete from " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + " where userID = '" + strUserID + "' and productID = '" + strProductID + "' and objectID = '" + strObjectID + "' and HotSpotID = '" + strHotSpotID + "' and resourceType = '" + strResourceType + "'";
                }
                else if (bDeletedfromServer)
                {
                    // The same three cases as DeleteProductResource, with the hotspot added to the
                    // match.
                    strQuery = "delete from " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + " where userID = '" + strUserID + "' and productID = '" + strProductID + "' and objectID = '" + strObjectID + "' and HotSpotID = '" + strHotSpotID + "' and resourceType = '" + strResourceType + "' and actionType = 'DELETE'";
                }
                else
                {
                    strQuery = "delete from " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + " where userID = '" + strUserID + "' and productID = '" + strProductID + "' and objectID = '" + strObjectID + "' and HotSpotID = '" + strHotSpotID + "' and resourceType = '" + strResourceType + "' and actionType != 'DELETE'";
                }
                ExecuteCommand(strQuery, true);
                bIsDataSaved = true;
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DeleteProductResourceTeacherSubmission() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return bIsDataSaved;
        }

        public void DeleteProductResources(string strUserID, string strProductID)
        {
            try
            {
                // Removes every resource the user has for the product, whatever the object, action
                // or isDirty value.
                string strQuery = "delete from " + ANNOTATION_FILES_DATA + " where userID = '" + strUserID + "' and productID = '" + strProductID + "'";
                ExecuteCommand(strQuery, true);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DeleteProductResource() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }
        public void DeleteProductResourcesTeacherSubmission(string strUserID, string strProductID)
        {
            try
            {
                // Teacher-submission counterpart: removes every row for the user and product
                // across all objects and hotspots.
                string strQuery = "delete from " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + " where userID = '" + strUserID + "' and productID = '" + strProductID + "'";
                ExecuteCommand(strQuery, true);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "DeleteProductResourceTeacherSubmission() " + e.Message, e.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Function to update the submit status of a Product Resource.
        /// </summary>       
        public bool UpdateResourceSubmitStatus(string strUserID, string strProductID, string strObjectID, string strHotSpotID, string strStatus)
        {
            bool bIsDataSaved = false;
            // Sets resourceStatus for the user, product, object and hotspot. The true result does
            // not reflect whether the write succeeded, because ExecuteCommand swallows its errors.
            string strQuery = "update " + ANNOTATION_FILES_DATA_TEACHER_SUBMISSION + " set resourceStatus = '" + strStatus + "' where userID = '" + strUserID + "' and productID = '" + strProductID + "' and objectID = '" + strObjectID + "' and hotSpotID = '" + strHotSpotID + "'";
            ExecuteCommand(strQuery, true);
            bIsDataSaved = true;
            return bIsDataSaved;
        }

        public DataSet FetchAppliedLanguage()
        {
            DataSet dtsLanguageInfo = null;
            try
            {
                // Returns the stored language rows in a table named LANGUAGE_APPLIED_TABLE;
                // CreateDatabase seeds a new database with one row.
                string strQuery = "select * from LanguageApplied";

                SQLiteCommand sqlCom = new SQLiteCommand(strQuery, _objDBConnection);
                SQLiteDataAdapter dataSetLanguageInformation = new SQLiteDataAdapter();
                dataSetLanguageInformation.SelectCommand = sqlCom;
                dtsLanguageInfo = new DataSet();
                dataSetLanguageInformation.Fill(dtsLanguageInfo, LANGUAGE_APPLIED_TABLE);
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "FetchAppliedLanguage() " + e.Message, e.StackTrace, Config.WriteLog);
            }
            return dtsLanguageInfo;
        }

        /// <summary>
        /// Function to delete the language applied in the reader.
        /// </summary>
        public void DeleteLanguage()
        {
            // Clears every row. Calling it before InsertLanguage leaves exactly the new row;
            // calling InsertLanguage alone adds a second row.
            string strQuery = "delete from LanguageApplied";
            ExecuteCommand(strQuery, true);
        }

        /// <summary>
        /// Function to save the language apllied in the reader.
        /// </summary>
        /// <param name="strName"></param>The name of the language
        /// <param name="strLanguage"></param>The language code to save in database
        public void InsertLanguage(string strName, string strLanguage)
        {
            // There is no column list, so strName fills Name and strLanguage fills Language, in
            // the order CreateDatabase declares. The seed row holds en-US in Name and EnglishUS in
            // Language.
            string strQuery = "insert into LanguageApplied values('" + strName + "', '" + strLanguage + "');";
            ExecuteCommand(strQuery, true);
        }
        #endregion

        #region private methods

        /// <summary>
        /// Function to encrypt value which is to be persist.
        /// </summary>
        /// <param name="strData"></param>Data String to be encrypted.
        /// <returns>Encrypted String Data.</returns>
        private string EncodeString(string strData)
        {
            // Without a securer, values pass through unchanged, so writes made before
            // SetContentSecurer are stored as given.
            if (_objContentSecurer == null)
            {
                return strData;
            }

            // Null and empty text come back unchanged and are never handed to EncryptString.
            // Callers therefore get null back for null input, which is why a Replace following
            // EncodeString throws on null.
            if (string.IsNullOrEmpty(strData))
            {
                return strData;
            }

            return _objContentSecurer.EncryptString(strData);
        }

        /// <summary>
        /// Queries the db to fetch data based on the passed query string and table name and returns the result as data set
        /// </summary>
        /// <param name="strQuery">The query string to be executed</param>
        /// <param name="strTableName">The table against which the query is to be executed</param>
        /// <returns>The returned result set as an data set</returns>
        private DataSet QueryDB(string strQuery, string strTableName)
        {
            // Reads on the shared connection and names the result table strTableName. It has no
            // error handling, so callers without their own try block see every failure.
            DataSet objInfoDataSet = null;
            SQLiteCommand sqlCom = new SQLiteCommand(strQuery, _objDBConnection);
            SQLiteDataAdapter dataSet = new SQLiteDataAdapter();
            dataSet.SelectCommand = sqlCom;
            objInfoDataSet = new DataSet();
            dataSet.Fill(objInfoDataSet, strTableName);
            return objInfoDataSet;
        }

        /// <summary>
        /// Function to execute SQL command.
        /// </summary>
        /// <param name="strCommand"></param>Command string to be executed.
        private void ExecuteCommand(string strCommand)
        {
            // The single-argument form uses a new connection of its own, which ExecuteCommand
            // closes after the statement.
            ExecuteCommand(strCommand, false);
        }

        /// <summary>
        /// Runs one non-query statement with optional parameters inside its own transaction. Errors
        /// raised by the statement are logged, not thrown, and the transaction is rolled back when
        /// it is disposed without Commit. bUseCommonConnection true uses the shared connection;
        /// false opens a connection just for this call and closes it afterwards.
        /// </summary>
        private void ExecuteCommand(string strCommand, bool bUseCommonConnection, params SQLiteParameter[] arrParameters)
        {
            // Read-only mode turns every write routed here into a silent no-op; reads elsewhere
            // still run.
            if (Config.ReadOnlyMode)
            {
                return;
            }
            // Dispatcher.Invoke runs the work on the application's UI thread and waits for it to
            // finish, so writes from any thread are carried out one at a time there. It needs
            // Application.Current to exist.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                SQLiteConnection objDBConnection;
                if (bUseCommonConnection)
                {
                    objDBConnection = _objDBConnection;
                }
                else
                {
                    objDBConnection = CreateDBConn();
                }

                // A null connection, meaning the shared one was never opened or CreateDBConn
                // failed, drops the statement with no log entry here; CreateDBConn logs its own
                // failure.
                if (objDBConnection != null)
                {
                    SQLiteTransaction objTransaction = null;
                    SQLiteCommand objCommand = null;
                    try
                    {
                        // Each statement gets its own transaction, so a multi-row statement such
                        // as the UNION inserts either applies completely or not at all.
                        objTransaction = objDBConnection.BeginTransaction();
                        objCommand = new SQLiteCommand(strCommand, objDBConnection);
                        objCommand.Parameters.AddRange(arrParameters);
                        objCommand.ExecuteNonQuery();
                        objTransaction.Commit();
                    }
                    catch (Exception e)
                    {
                        // Logged, not rethrown. Commit was not reached, so disposing the
                        // transaction in finally rolls the statement back.
                        HandleException.ExceptionLogging(Config.LogFile, "ExecuteCommand() ----" + e.Message, e.StackTrace, Config.WriteLog);
                    }
                    finally
                    {
                        if (objCommand != null)
                        {
                            objCommand.Dispose();
                        }

                        if (objTransaction != null)
                        {
                            objTransaction.Dispose();
                        }
                        // Only dedicated connections are closed here; the shared one stays open
                        // for later calls.
                        if (!bUseCommonConnection)
                        {
                            CloseDBConn(objDBConnection);
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Function to execute SQL command.
        /// </summary>
        /// <param name="objCommand"></param>Command to be executed.
        private void ExecuteCommand(SQLiteCommand objCommand)
        {
            if (Config.ReadOnlyMode)
            {
                return;
            }

            // Runs the caller's command as given on the shared connection, without the dispatcher
            // and without a catch. Failures propagate after the using block has disposed the
            // transaction, which rolls it back. The command must be bound to _objDBConnection, as
            // InsertAssignmentDetails does.
            using (SQLiteTransaction objTransaction = _objDBConnection.BeginTransaction())
            {
                objCommand.ExecuteNonQuery();
                objTransaction.Commit();
            }
        }

        private SQLiteConnection CreateDBConn()
        {
            string strConnection = "Data Source=" + Config.DatabasePath;
            SQLiteConnection objDBConnection = null;
            try
            {
                // The connection is opened on the UI dispatcher thread, as in ExecuteCommand, and
                // tracked so that CloseAllConnections can close it if CloseDBConn never runs.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    objDBConnection = new SQLiteConnection(strConnection);
                    objDBConnection.Open();
                    _objOpenConnections.Add(objDBConnection);
                }));
            }
            catch (Exception e)
            {
                HandleException.ExceptionLogging(Config.LogFile, "CreateDBConn() " + e.Message, e.StackTrace, Config.WriteLog);
            }

            // Returns null when opening failed, and ExecuteCommand then skips the statement.
            return objDBConnection;
        }

        private void CloseDBConn(SQLiteConnection objDBConnection)
        {
            if (objDBConnection != null)
            {
                // Closes the connection and stops tracking it; a null argument does nothing.
                objDBConnection.Close();
                _objOpenConnections.Remove(objDBConnection);
                GC.Collect();
            }
        }

        /// <summary>
        /// Fetches reader theme info
        /// </summary>
        /// <param name="strReaderThemeID"></param> reader theme id
        /// <returns></returns>
        public DataSet FetchReaderThemeInfo(string strReaderThemeID)
        {
            DataSet objReaderThemeInfo = null;
            try
            {
                // A null or empty ID returns null without querying, so callers must handle null as
                // well as an empty table.
                if (!string.IsNullOrEmpty(strReaderThemeID))
                {
                    string strQuery = "select * from ReaderThemeInfo where ReaderThemeID = '" + strReaderThemeID + "'";
                    SQLiteCommand sqlCom = new SQLiteCommand(strQuery, _objDBConnection);
                    SQLiteDataAdapter dataSetReaderTheme = new SQLiteDataAdapter();
                    dataSetReaderTheme.SelectCommand = sqlCom;
                    objReaderThemeInfo = new DataSet();
                    dataSetReaderTheme.Fill(objReaderThemeInfo, READER_THEME_INFO);
                }
            }
            catch
            {
            }
            return objReaderThemeInfo;
        }

        /// <summary>
        /// Deletes the reader theme info from table ReaderThemeInfo
        /// </summary>
        /// <param name="strReaderThemeID"></param> The id of the reader theme to be deleted
        public void DeleteReaderTheme(string strReaderThemeID)
        {
            try
            {
                // Removes the row for this ID. The empty catch covers only failures outside
                // ExecuteCommand, which logs its own errors.
                string strQuery = "delete from ReaderThemeInfo where ReaderThemeID = '" + strReaderThemeID + "'";
                ExecuteCommand(strQuery, true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Function to save the reader theme info in table ReaderThemeInfo.
        /// </summary>
        /// <param name="strReaderThemeID"></param>Reader theme id
        /// <param name="strReaderThemeVersion"> The reader theme version to be stored</param>
        public void InsertReaderThemeInfo(string strReaderThemeID, string strReaderThemeVersion)
        {
            try
            {
                // ReaderThemeId is the primary key, so inserting an ID already present fails and
                // is only logged; calling DeleteReaderTheme first allows a fresh insert.
                string strQuery = "insert into ReaderThemeInfo(ReaderThemeID, ReaderThemeVersion) values('" + strReaderThemeID + "', '" + strReaderThemeVersion + "');";
                ExecuteCommand(strQuery, true);
            }
            catch
            {
            }
        }

        #endregion

        #region database creation methods

        /// <summary>
        /// Function which create database and its all tables.
        /// </summary>
        /// <param name="strDbPath"></param>Database path where database file is going to be created.
        public void CreateDatabase(string strDbPath)
        {
            try
            {
                // The folder is found by deleting the text db.sqlite from the path, so the path
                // must end in that file name; for example, data\db.sqlite gives data\.
                if (!System.IO.Directory.Exists(strDbPath.Replace("db.sqlite", "")))
                {
                    System.IO.Directory.CreateDirectory(strDbPath.Replace("db.sqlite", ""));
                }

                // Creates the empty database file. Every table is then added by AddTable, each
                // over its own connection to this path.
                SQLiteConnection.CreateFile(strDbPath);

                string[] strFields;
                string[] strType;

                // Create ANNOTATION_FILES_DATA Table                
                strFields = new string[] { "userID", "productID", "objectID", "transactionID", "pageTitle", "fileDownloadPath", "fileLocalPath", "fileChecksum", "actionType", "resourceType", "isDirty" };
                strType = new string[] { "TEXT NOT NULL", "TEXT NOT NULL", "TEXT NOT NULL", "TEXT", "TEXT NOT NULL", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT NOT NULL DEFAULT false" };
                // The primary key (userID, productID, objectID) allows one resource row per object
                // of a product for each user. InsertProductResourcesData relies on these eleven
                // columns staying in this order.
                AddTable(ANNOTATION_FILES_DATA, strFields, strType, "PRIMARY KEY(userID,productID,objectID)", strDbPath);

                // Create ANNOTATION_FILES_DATA_TEACHER_SUBMISSION Table                
                strFields = new string[] {"userID", "productID", "objectID", "transactionID", "hotSpotID", "resourceTitle", "resourceDescription", "resourceDuration", "resourceStatus", "visibilityToTeacher",
                    "pageTitle", "fileDownloadPath", "fileLocalPath", "fileChecksum", "actionType", "resourceRecordingDataType", "resourceRecordingType","resourceType", "isDirty" };
                strType = new string[] { "TEXT NOT NULL", "TEXT NOT NULL", "TEXT NOT NULL", "TEXT", "TEXT NOT NULL", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT NOT NULL", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT NOT NULL DEFAULT false" };
                // Same layout plus hotspot and resource detail columns. hotSpotID joins the key,
                // so a user can hold one row per hotspot of an object.
                AddTable(ANNOTATION_FILES_DATA_TEACHER_SUBMISSION, strFields, strType, "PRIMARY KEY(userID,productID,objectID,hotSpotID)", strDbPath);

                // Create AssignmentDetails Table
                strFields = new string[] {"AssignmentID", "LoginID", "ProductID", "Title", "Description", "DueDate", "SubmittedDate", "Status", "LearnerResponseText", 
                    "CreatedDate", "ModifiedDate" , "hasAttachment","TransactionID","TinCanObject", "LastSynchDate", "DueStatus", "TeacherProfileImagePath",
                    "TeacherProfilepictureAdded", "TeacherFirstName", "TeacherUserName", "StatusValue"};
                strType = new string[] { "TEXT NOT NULL", "TEXT NOT NULL", "TEXT", "TEXT NOT NULL", "TEXT NOT NULL", "TEXT", "TEXT", "TEXT", "TEXT", 
                    "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "BOOL", "TEXT", "TEXT", "TEXT" };
                // No key constraint on this table; DeleteAssignment removes every row that matches
                // the assignment and login.
                AddTable(ASSIGNMENTS_DETAILS, strFields, strType, "", strDbPath);

                // Create AttachmentDetails Table
                strFields = new string[] { "AssignmentID", "LoginID", "AttachmentURL", "isDirty" };
                strType = new string[] { "TEXT NOT NULL", "TEXT NOT NULL", "TEXT NOT NULL", "TEXT" };
                AddTable(ATTACHMENT_DETAILS, strFields, strType, "", strDbPath);              

                // create Crypto table
                strFields = new string[] { "key" };
                strType = new string[] { "TEXT" };
                // Holds the text SaveMasterKey writes; the table is created empty.
                AddTable(CRYPTO_TABLE, strFields, strType, "", strDbPath);

                // Create the table for language
                strFields = new string[] { "Name", "Language" };
                strType = new string[] { "TEXT", "TEXT" };
                // Seed row for LanguageApplied, matched by position: en-US goes into Name and
                // EnglishUS into Language.
                string[] strValues = new string[] { "en-US", "EnglishUS" };
                AddTable(LANGUAGE_APPLIED_TABLE, strFields, strType, "", strDbPath);
                // InsertInfo quotes both values because both types are TEXT.
                InsertInfo(LANGUAGE_APPLIED_TABLE, strFields, strType, strValues, strDbPath);

                // Create ProductFilters table
                strFields = new string[] { "ProductID", "FilterName", "FilterRange" };
                strType = new string[] { "TEXT NOT NULL", "TEXT NOT NULL", "TEXT NOT NULL" };
                // (ProductID, FilterName) is the key, which is the pair UpdateProductFilterInfo
                // matches when it changes a range.
                AddTable(PRODUCT_FILTERS, strFields, strType, "PRIMARY KEY(ProductID,FilterName)", strDbPath);

                // Create ProductInformation table
                strFields = new string[] { "Transaction_ID", "Login_ID", "ProductID", "Page_Num", "Product_Data_Type", "Product_Data", "CreatedDate", "LastModified", "Action", "isDirty" };
                strType = new string[] { "TEXT NOT NULL", "TEXT", "INTEGER", "INTEGER", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT" };
                // Transaction_ID is the key that UpdateDataInProductsInfoTable and UpdateDirtyData
                // match on.
                AddTable(PRODUCT_INFORMATION_TABLE, strFields, strType, "PRIMARY KEY(Transaction_ID)", strDbPath);

                // Create ProductTinCanInformation table
                strFields = new string[] { "Transaction_ID", "TinCanObject", "additionalInfo" };
                strType = new string[] { "TEXT", "TEXT", "Text DEFAULT (null)" };
                // No key, so DeleteTinCanTransaction removes every row sharing a Transaction_ID.
                AddTable(TINCAN_TABLE, strFields, strType, "", strDbPath);

                // Create Product_Collection table
                strFields = new string[] { "COLLECTION_ID", "COLLECTION_NAME", "LAST_UPDATED", "IS_EDITABLE" };
                strType = new string[] { "INTEGER DEFAULT (null)", "TEXT", "TEXT", "BOOL" };
                // A PRIMARY KEY on this single INTEGER column makes COLLECTION_ID the rowid. An
                // insert without an ID therefore gets the next number, and last_insert_rowid() in
                // AddProductCollection returns it.
                AddTable(PRODUCT_COLLECTION_TABLE, strFields, strType, "PRIMARY KEY(COLLECTION_ID)", strDbPath);

                // Create Product_Collection_Details table
                strFields = new string[] { "COLLECTION_ID", "PRODUCT_ID" };
                strType = new string[] { "TEXT DEFAULT (null)", "TEXT" };
                // Both columns are TEXT and there is no key; AddProductsToCollection keeps pairs
                // unique through its NOT EXISTS checks instead.
                AddTable(PRODUCT_COLLECTION_DETAIL_TABLE, strFields, strType, "", strDbPath);

                // Create Product table
                strFields = new string[] { "ProductId", "ProductType", "MetaData", "Title", "ISBN10", "ISBN13",//5 
                    "ReadingLevel", "GridThumbnailPath", "ListThumbnailPath", "ThumbnailHeight", "ThumbnailWidth", "isThumbnailDownloaded",//11
                    "isProductDownloaded", "ProductServerPath", "ProductPath", "Downloaded", "TotalSize",//16
                    "Author", "UDID", "isArchived", "TotalContent", "SupportedOrientations", "modified_date", "Subject","RenderMetadata",
                    "GradeFrom", "GradeTo", "ProductAuth", "SysDate", "SubStartDate", "SubExpiryDate", "Subject2", "isProductExtracted", "ProductOrder",
                    "OptionalUpdate", "ForceUpdate", "Version", "KeyWords", "ReaderThemeId", "ResourceType", "ThumbnailVersion",
                    "LaunchToolId", "LaunchToolType", "Parent", "Folder", "Favourite", "Assigned", "Genre",
                    "LexileLevel", "DraReadingLevel", "GuidedReadingLevel", "Language", "GradeLevel", "BookType",
                    "Publisher", "ReadingEarly", "TCMReadingLevel", "AgeFrom", "AgeTo"};
                strType = new string[] { "TEXT", "TEXT DEFAULT (null)", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", //10
                    "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT",//20
                    "TEXT", "TEXT", "string DEFAULT (null)", "TEXT", "string DEFAULT (null)", "TEXT",//26
                    "TEXT", "TEXT DEFAULT (null)", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "INTEGER",//34
                    "TEXT DEFAULT false", "TEXT DEFAULT false", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT DEFAULT 0", "TEXT", "TEXT", "BOOL",//45
                    "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT",
                    "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT"};
                // No key constraint; the update and delete methods affect every row with the given
                // ProductId.
                AddTable(PRODUCTS_TABLE, strFields, strType, "", strDbPath);

                // Create PurchaseProducts table
                strFields = new string[] { "ID" };
                strType = new string[] { "String" };
                AddTable(PURCHASED_PRODUCTS_TABLE, strFields, strType, "", strDbPath);

                // Create ReaderThemeInfo table
                strFields = new string[] { "ReaderThemeId", "ReaderThemeVersion" };
                strType = new string[] { "TEXT NOT NULL", "TEXT NOT NULL" };
                // The key is ReaderThemeId, so InsertReaderThemeInfo fails for an ID that is
                // already stored.
                AddTable(READER_THEME_INFO, strFields, strType, "PRIMARY KEY(ReaderThemeId)", strDbPath);

                // Create Reader_Types table
                strFields = new string[] { "Reader_Name", "Reader_Version" };
                strType = new string[] { "TEXT", "FLOAT" };
                AddTable(READER_TYPES_TABLES, strFields, strType, "PRIMARY KEY(Reader_Name)", strDbPath);

                //Create TeacherResponseDetails table
                strFields = new string[] { "AssignmentID", "LoginID", "Response" };
                strType = new string[] { "TEXT NOT NULL", "TEXT NOT NULL", "TEXT NOT NULL" };
                AddTable(TEACHER_RESPONSE_DETAILS, strFields, strType, "", strDbPath);

                // Create Version Table
                strFields = new string[] { "VersionNumber" };
                strType = new string[] { "TEXT" };
                // The Version table holds the schema version row. Creation ends by inserting
                // 2.2.0, the last step UpgradeDatabase knows, so UpgradeDatabase on a freshly
                // created database runs no steps.
                AddTable("Version", strFields, strType, "", strDbPath);

                strFields = new string[] { "StatusValue" };
                strType = new string[] { "TEXT" };
                AddTable("Version", strFields, strType, "", strDbPath);

                // Insert version
                InsertVersion("2.2.0", strDbPath);
            }
            catch (Exception exc)
            {
                // Most helpers swallow their own errors without logging, so this catch mainly sees
                // failures of the directory and file creation.
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager :: CreateDatabase() " + exc.Message, exc.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Brings an existing database up to 2.2.0 by running, in order, every step newer than the
        /// stored version. Each step ends by writing the version it produces. All work goes through
        /// short-lived connections to strDbPath, not the shared connection.
        /// </summary>
        public void UpgradeDatabase(string strDbPath)
        {
            try
            {
                string strVersion = "0";
                string[] strFields;
                string[] strType;
                string[] strValues;

                // A missing Version table makes FetchAllInfo return a DataSet without it, which
                // leaves strVersion at 0.
                DataSet ds = FetchAllInfo("Version", strDbPath);
                if ((ds.Tables["Version"] != null) && (ds.Tables["Version"].Rows.Count > 0))
                {
                    foreach (DataRow dr in ds.Tables["Version"].Rows)
                    {
                        // If several rows exist, the last one read wins; an empty VersionNumber
                        // also counts as 0.
                        strVersion = string.IsNullOrEmpty(dr["VersionNumber"].ToString()) ? "0" : dr["VersionNumber"].ToString();
                    }
                }

                // The flags cascade: each is true whenever any earlier one is. A database at 1.8.1
                // therefore runs every step below, while one at 1.16.3 starts at bUpgradeFrom1163.
                // Versions named by no flag, including 2.2.0, run nothing.
                bool bUpgradeFrom181 = strVersion == "1.8.1";
                bool bUpgradeFrom182 = bUpgradeFrom181 || strVersion == "1.8.2";
                bool bUpgradeFrom191 = bUpgradeFrom182 || strVersion == "1.9.1" || strVersion == "1.9.2" || strVersion == "1.9.3";
                bool bUpgradeFrom1114 = bUpgradeFrom191 || strVersion == "1.11.4";
                bool bUpgradeFrom1121 = bUpgradeFrom1114 || strVersion == "1.12.1" || strVersion == "1.12.2" || strVersion == "1.14.1" || strVersion == "1.14.2" || strVersion == "1.14.3" || strVersion == "1.14.4";
                bool bUpgradeFrom1161 = bUpgradeFrom1121 || strVersion == "1.16.1";
                bool bUpgradeFrom1163 = bUpgradeFrom1161 || strVersion == "1.16.3";
                // Version 0, a database with no usable version, is treated like 1.17.2 and gets
                // only the 2.0.0 and 2.2.0 column additions.
                bool bUpgradeFrom1172 = bUpgradeFrom1163 || strVersion == "0" || strVersion == "1.17.2";
                // 2.0.0 and 2.1.1 take only the final step to 2.2.0.
                bool bUpgradeFrom200 = bUpgradeFrom1172 || strVersion == "2.0.0" || strVersion == "2.1.1";

                // Creates the Version table for databases that never had one; if the table exists
                // but is empty, AddTable ignores the create error.
                if (strVersion == "0")
                {
                    strFields = new string[] { "VersionNumber" };
                    strType = new string[] { "TEXT" };
                    AddTable("Version", strFields, strType, "", strDbPath);
                }

                if (bUpgradeFrom181)
                {
                    // AddColumn swallows errors, so re-adding a column that already exists leaves
                    // the table unchanged and the step carries on.
                    AddColumn(PRODUCTS_TABLE, "OptionalUpdate", "TEXT", "False", strDbPath);
                    AddColumn(PRODUCTS_TABLE, "ForceUpdate", "TEXT", "False", strDbPath);
                    AddColumn(PRODUCTS_TABLE, "Version", "TEXT", "", strDbPath);
                    // The version is written only after the step's changes. If the process stops
                    // partway, the next run repeats the step, which the helpers tolerate by
                    // ignoring already-exists errors.
                    UpdateVersion("1.8.2", strDbPath);
                }

                if (bUpgradeFrom182)
                {
                    strFields = new string[] {"userID", "productID", "objectID", "transactionID", "hotSpotID", "resourceTitle", "resourceDescription", "resourceDuration", "resourceStatus", "visibilityToTeacher",
                "pageTitle", "fileDownloadPath", "fileLocalPath", "fileChecksum", "actionType", "resourceRecordingDataType", "resourceRecordingType","resourceType", "isDirty" };
                    strType = new string[] { "TEXT NOT NULL", "TEXT NOT NULL", "TEXT NOT NULL", "TEXT", "TEXT NOT NULL", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT NOT NULL", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT", "TEXT NOT NULL DEFAULT false" };
                    // Same definition as in CreateDatabase; keep the two in line when changing
                    // either one.
                    AddTable(ANNOTATION_FILES_DATA_TEACHER_SUBMISSION, strFields, strType, "PRIMARY KEY(userID,productID,objectID,hotSpotID)", strDbPath);

                    // Existing rows get no default for KeyWords, because an empty default adds no
                    // DEFAULT clause.
                    AddColumn(PRODUCTS_TABLE, "KeyWords", "TEXT", "", strDbPath);
                    UpdateVersion("1.9.1", strDbPath);
                }

                if (bUpgradeFrom191)
                {
                    strFields = new string[] { "ProductID", "FilterName", "FilterRange" };
                    strType = new string[] { "TEXT NOT NULL", "TEXT NOT NULL", "TEXT NOT NULL" };
                    // Creates ProductFilters with the same key used in CreateDatabase.
                    AddTable(PRODUCT_FILTERS, strFields, strType, "PRIMARY KEY(ProductID,FilterName)", strDbPath);

                    UpdateVersion("1.9.3", strDbPath);
                }

                if (bUpgradeFrom1114)
                {
                    strFields = new string[] { "ReaderThemeId", "ReaderThemeVersion" };
                    strType = new string[] { "TEXT NOT NULL", "TEXT NOT NULL" };
                    AddTable(READER_THEME_INFO, strFields, strType, "PRIMARY KEY(ReaderThemeId)", strDbPath);

                    // Existing rows get ReaderThemeId '0' through the quoted TEXT default.
                    AddColumn(PRODUCTS_TABLE, "ReaderThemeId", "TEXT", "0", strDbPath);
                    UpdateVersion("1.11.4", strDbPath);
                }

                if (bUpgradeFrom1121)
                {
                    // Create the table for language
                    strFields = new string[] { "Name", "Language" };
                    strType = new string[] { "TEXT", "TEXT" };
                    strValues = new string[] { "en-US", "EnglishUS" };
                    AddTable(LANGUAGE_APPLIED_TABLE, strFields, strType, "", strDbPath);
                    // Seeds the same default language row that CreateDatabase inserts. InsertInfo
                    // runs whether or not AddTable succeeded.
                    InsertInfo(LANGUAGE_APPLIED_TABLE, strFields, strType, strValues, strDbPath);

                    AddColumn(PRODUCTS_TABLE, "ResourceType", "TEXT", "", strDbPath);
                    AddColumn(PRODUCTS_TABLE, "ThumbnailVersion", "TEXT", "", strDbPath);
                    UpdateVersion("1.16.1", strDbPath);
                }

                if (bUpgradeFrom1161)
                {
                    // Adds the StatusValue column that UpdateAssignmentStatus writes and
                    // InsertAssignmentDetails fills.
                    AddColumn(ASSIGNMENTS_DETAILS, "StatusValue", "TEXT", "", strDbPath);
                    UpdateVersion("1.16.3", strDbPath);
                }

                if (bUpgradeFrom1163)
                {
                    // LaunchToolId defaults to '0' for existing rows; LaunchToolType gets no
                    // default.
                    AddColumn(PRODUCTS_TABLE, "LaunchToolId", "TEXT", "0", strDbPath);
                    AddColumn(PRODUCTS_TABLE, "LaunchToolType", "TEXT", "", strDbPath);
                    UpdateVersion("1.17.2", strDbPath);
                }

                // Minor versions >= 2.0.0
                if (bUpgradeFrom1172)
                {
                    AddColumn(PRODUCTS_TABLE, "Parent", "TEXT", "0", strDbPath);
                    // BOOL with an empty default gets no DEFAULT clause, so existing rows hold
                    // NULL in Folder.
                    AddColumn(PRODUCTS_TABLE, "Folder", "BOOL", "", strDbPath);
                    UpdateVersion("2.0.0", strDbPath);
                    // Log entry tagged appupgrade with step marker 1. AddColumn, InsertVersion and
                    // UpdateVersion write markers 2, 3 and 5 under the same tag.
                    HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager :: UpgradeDatabase() appupgrade", "1", Config.WriteLog);
                }

                if (bUpgradeFrom200)
                {
                    // Where Subject or Subject2 already exist, as in databases built by
                    // CreateDatabase, those two additions fail quietly and the rest still apply.
                    AddColumn(PRODUCTS_TABLE, "Favourite", "TEXT", "", strDbPath);
                    AddColumn(PRODUCTS_TABLE, "Assigned", "TEXT", "", strDbPath);
                    AddColumn(PRODUCTS_TABLE, "Genre", "TEXT", "", strDbPath);
                    AddColumn(PRODUCTS_TABLE, "LexileLevel", "TEXT", "", strDbPath);
                    AddColumn(PRODUCTS_TABLE, "DraReadingLevel", "TEXT", "", strDbPath);
                    AddColumn(PRODUCTS_TABLE, "GuidedReadingLevel", "TEXT", "", strDbPath);
                    AddColumn(PRODUCTS_TABLE, "Language", "TEXT", "", strDbPath);
                    AddColumn(PRODUCTS_TABLE, "GradeLevel", "TEXT", "", strDbPath);
                    AddColumn(PRODUCTS_TABLE, "BookType", "TEXT", "", strDbPath);
                    AddColumn(PRODUCTS_TABLE, "Publisher", "TEXT", "", strDbPath);
                    AddColumn(PRODUCTS_TABLE, "Subject", "TEXT", "", strDbPath);
                    AddColumn(PRODUCTS_TABLE, "Subject2", "TEXT", "", strDbPath);
                    AddColumn(PRODUCTS_TABLE, "ReadingEarly", "TEXT", "", strDbPath);
                    AddColumn(PRODUCTS_TABLE, "TCMReadingLevel", "TEXT", "", strDbPath);
                    AddColumn(PRODUCTS_TABLE, "AgeFrom", "TEXT", "", strDbPath);
                    AddColumn(PRODUCTS_TABLE, "AgeTo", "TEXT", "", strDbPath);
                    UpdateVersion("2.2.0", strDbPath);
                    HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager :: UpgradeDatabase() appupgrade", "1", Config.WriteLog);
                }
            }
            catch (Exception exc)
            {
                // Only errors outside the helpers reach this catch, for example from reading the
                // version; the helpers swallow their own.
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager :: UpgradeDatabase() " + exc.Message, exc.StackTrace, Config.WriteLog);
            }
        }

        /// <summary>
        /// Adds one column through ALTER TABLE on its own connection. With a default, a TEXT type
        /// gets it quoted and other types raw: ('Products','ReaderThemeId','TEXT','0') gives alter
        /// table Products add column ReaderThemeId TEXT default '0'. An empty default adds no
        /// DEFAULT clause. Every error is swallowed.
        /// </summary>
        private static void AddColumn(string strTable, string strColumn, string strType, string strDefaultValue, string strDbPath)
        {
            try
            {
                SQLiteConnection sqlConnection = new SQLiteConnection("Data Source=" + strDbPath);
                sqlConnection.Open();
                SQLiteCommand command = sqlConnection.CreateCommand();
                if (string.IsNullOrEmpty(strDefaultValue))
                {
                    command.CommandText = "alter table " + strTable + " add column " + strColumn + " " + strType;
                }
                else
                {
                    // The quote decision compares the trimmed type with exactly TEXT, so text or
                    // TEXT NOT NULL would take the unquoted branch.
                    if (strType.Trim().Equals("TEXT"))
                    {
                        command.CommandText = "alter table " + strTable + " add column " + strColumn + " " + strType + " default '" + strDefaultValue + "'";
                    }
                    else
                    {
                        command.CommandText = "alter table " + strTable + " add column " + strColumn + " " + strType + " default " + strDefaultValue;
                    }
                }
                // Logged before the statement runs, so the marker appears even when the ALTER
                // fails.
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager :: UpgradeDatabase() appupgrade", "2", Config.WriteLog);
                command.ExecuteNonQuery();
                command.Dispose();
                sqlConnection.Dispose();
            }
            catch
            {
            }
        }

        private static void AddColumns(string strTable, string[] strColumns, string[] strTypes, string[] strDefaultValue, string strDbPath)
        {
            try
            {
                SQLiteConnection sqlConnection = new SQLiteConnection("Data Source=" + strDbPath);
                sqlConnection.Open();
                SQLiteCommand objCommand = sqlConnection.CreateCommand();
                objCommand.CommandText = "alter table " + strTable + " add column ";
                for (int iLoop = 0; iLoop < strColumns.Count() - 1; iLoop++)
                {
                    if (string.IsNullOrEmpty(strDefaultValue[iLoop]))
                    {
                        objCommand.CommandText = objCommand.CommandText + "'" + strColumns[iLoop] + "' " + strTypes[iLoop];
                    }
                    else
                    {
                        if (strTypes[iLoop].Trim().Equals("TEXT"))
                        {
                            objCommand.CommandText = objCommand.CommandText + "'" + strColumns[iLoop] + "' " + strTypes[iLoop] + " default '" + strDefaultValue[iLoop] + "', ";
                        }
                        else
                        {
                            objCommand.CommandText = objCommand.CommandText + "'" + strColumns[iLoop] + "' " + strTypes[iLoop] + " default " + strDefaultValue[iLoop] + ", ";
                        }
                    }
                }

                if (strTypes[(strColumns.Count() - 1)].Trim().Equals("TEXT"))
                {
                    objCommand.CommandText = objCommand.CommandText + "'" + strColumns[(strColumns.Count() - 1)] + "' " + strTypes[(strColumns.Count() - 1)] + " default '" + strDefaultValue[(strColumns.Count() - 1)] + "'";
                }
                else
                {
                    objCommand.CommandText = objCommand.CommandText + "'" + strColumns[(strColumns.Count() - 1)] + "' " + strTypes[(strColumns.Count() - 1)] + " default " + strDefaultValue[(strColumns.Count() - 1)];
                }

                objCommand.ExecuteNonQuery();
                objCommand.Dispose();
                sqlConnection.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// If strVersion is already stored, nothing changes. Otherwise every row is deleted and
        /// strVersion is inserted, leaving it as the only row. The local named insert becomes true
        /// when a match is found, meaning no insert is needed.
        /// </summary>
        private static void InsertVersion(string strVersion, string strDbPath)
        {
            try
            {
                bool insert = false;
                SQLiteConnection sqlConnection = new SQLiteConnection("Data Source=" + strDbPath);
                sqlConnection.Open();
                SQLiteCommand command = sqlConnection.CreateCommand();

                //To version available or not
                command.CommandText = "select " + "VersionNumber" + " from " + "Version";
                SQLiteDataAdapter versionAdapter = new SQLiteDataAdapter() { SelectCommand = command };
                DataSet ds = new DataSet();
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager :: UpgradeDatabase() appupgrade", "3", Config.WriteLog);
                versionAdapter.Fill(ds, "Version");
                // A match on any row, compared as exact text, skips the insert.
                for (int iLoop = 0; iLoop < ds.Tables["Version"].Rows.Count; iLoop++)
                {
                    if (ds.Tables["Version"].Rows[iLoop]["VersionNumber"].ToString().Equals(strVersion))
                    {
                        insert = true;
                        break;
                    }
                }

                //Make a single version available all the time
                if (!insert)
                {
                    // DeleteVersion opens a second connection to the same file while this one is
                    // still open; its delete completes before the insert below runs.
                    DeleteVersion(strDbPath);
                    command.CommandText = "insert into '" + "Version" + "' " + "values" + "('" + strVersion + "');";
                    command.ExecuteNonQuery();
                }

                command.Dispose();
                sqlConnection.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes every Version row over its own connection; errors are swallowed.
        /// </summary>
        private static void DeleteVersion(string strDbPath)
        {
            try
            {
                SQLiteConnection sqlConnection = new SQLiteConnection("Data Source=" + strDbPath);
                sqlConnection.Open();
                SQLiteCommand command = sqlConnection.CreateCommand();
                command.CommandText = "delete from Version;";
                command.ExecuteNonQuery();
                command.Dispose();
                sqlConnection.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets VersionNumber on every existing row. An empty table stays empty, because UPDATE
        /// adds no rows.
        /// </summary>
        private static void UpdateVersion(string strVersion, string strDbPath)
        {
            try
            {
                SQLiteConnection sqlConnection = new SQLiteConnection("Data Source=" + strDbPath);
                sqlConnection.Open();
                SQLiteCommand command = sqlConnection.CreateCommand();
                command.CommandText = "update " + "'" + "Version" + "'" + " set VersionNumber=" + "'" + strVersion + "'";
                command.ExecuteNonQuery();
                HandleException.ExceptionLogging(Config.LogFile, "DatabaseManager :: UpgradeDatabase() appupgrade", "5", Config.WriteLog);
                command.Dispose();
                sqlConnection.Dispose();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds and runs CREATE TABLE, quoting each field name and following it with the type at
        /// the same index, then the optional constraint text. For ProductFilters this gives create
        /// table 'ProductFilters' ('ProductID' TEXT NOT NULL, 'FilterName' TEXT NOT NULL,
        /// 'FilterRange' TEXT NOT NULL, PRIMARY KEY(ProductID,FilterName)). Errors, including an
        /// existing table, are swallowed, which lets upgrade steps call it for tables that may
        /// already exist.
        /// </summary>
        private static void AddTable(string strTable, string[] strFields, string[] strTypes, string strConstraints, string strDbPath)
        {
            try
            {
                SQLiteConnection sqlConnection = new SQLiteConnection("Data Source=" + strDbPath);
                sqlConnection.Open();
                SQLiteCommand command = sqlConnection.CreateCommand();
                command.CommandText = "create table " + "'" + strTable + "'" + " (";
                for (int iLoop = 0; iLoop < (strFields.Length - 1); iLoop++)
                {
                    command.CommandText = command.CommandText + "'" + strFields[iLoop] + "'" + " " + strTypes[iLoop] + ", ";
                }
                // The last field is appended outside the loop so that no trailing comma comes
                // before the constraint or the closing parenthesis; it takes the last entry of
                // strTypes.
                if (string.IsNullOrEmpty(strConstraints))
                {
                    command.CommandText = command.CommandText + "'" + strFields[(strFields.Length - 1)] + "'" + " " + strTypes[(strTypes.Length - 1)] + ")";
                }
                else
                {
                    command.CommandText = command.CommandText + "'" + strFields[(strFields.Length - 1)] + "'" + " " + strTypes[(strTypes.Length - 1)] + ", " + strConstraints + ")";
                }
                command.ExecuteNonQuery();
                command.Dispose();
                sqlConnection.Dispose();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Inserts one row over its own connection. A value is quoted when its type is string or
        /// text, in any case, and written bare when the type is int. The LanguageApplied seed
        /// becomes insert into 'LanguageApplied' (Name, Language)values('en-US', 'EnglishUS');.
        /// Errors are swallowed.
        /// </summary>
        private static void InsertInfo(string strTable, string[] strFields, string[] strTypes, string[] strValues, string strDbPath)
        {
            try
            {
                SQLiteConnection sqlConnection = new SQLiteConnection("Data Source=" + strDbPath);
                sqlConnection.Open();
                SQLiteCommand command = sqlConnection.CreateCommand();
                command.CommandText = "insert into " + "'" + strTable + "'" + " (";
                for (int iLoop = 0; iLoop < (strFields.Length - 1); iLoop++)
                {
                    command.CommandText = command.CommandText + strFields[iLoop] + ", ";
                }
                // Field names go in unquoted and comma-separated, with the last one closing the
                // list and opening the values part.
                command.CommandText = command.CommandText + strFields[(strFields.Length - 1)] + ")" + "values" + "(";
                for (int iLoop = 0; iLoop < (strFields.Length - 1); iLoop++)
                {
                    if (strTypes[iLoop].ToLower().Equals("string") || strTypes[iLoop].ToLower().Equals("text"))
                    {
                        command.CommandText = command.CommandText + "'" + strValues[iLoop] + "', ";
                    }
                    else if (strTypes[iLoop].ToLower().Equals("int"))
                    {
                        command.CommandText = command.CommandText + strValues[iLoop] + ", ";
                    }
                }
                if (strTypes[(strFields.Length - 1)].ToLower().Equals("string") || strTypes[(strFields.Length - 1)].ToLower().Equals("text"))
                {
                    command.CommandText = command.CommandText + "'" + strValues[(strFields.Length - 1)] + "');";
                }
                else if (strTypes[(strFields.Length - 1)].ToLower().Equals("int"))
                {
                    command.CommandText = command.CommandText + strValues[(strFields.Length - 1)] + ");";
                }
                command.ExecuteNonQuery();
                command.Dispose();
                sqlConnection.Dispose();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the whole table into a DataSet table of the same name. On any failure, such as a
        /// missing table, it returns an empty DataSet rather than null, which UpgradeDatabase
        /// relies on when it checks for the Version table.
        /// </summary>
        private static DataSet FetchAllInfo(string strTable, string strDbPath)
        {
            DataSet ds = new DataSet();
            try
            {
                SQLiteConnection sqlConnection = new SQLiteConnection("Data Source=" + strDbPath);
                sqlConnection.Open();
                SQLiteCommand command = sqlConnection.CreateCommand();
                command.CommandText = "select * from " + strTable;

                SQLiteDataAdapter adapter = new SQLiteDataAdapter() { SelectCommand = command };
                adapter.Fill(ds, strTable);
            }
            catch
            {
            }
            return ds;
        }

        private static bool TableExists(string strTable, string strDbPath)
        {
            bool bTableExits = false;
            try
            {
                SQLiteConnection sqlConnection = new SQLiteConnection("Data Source=" + strDbPath);
                sqlConnection.Open();
                SQLiteCommand command = sqlConnection.CreateCommand();
                command.CommandText = "SELECT name FROM sqlite_master WHERE type IN ('table','view') AND name NOT LIKE 'sqlite_%' UNION ALL SELECT name FROM sqlite_temp_master WHERE type IN ('table','view') ORDER BY 1";
                SQLiteDataAdapter versionAdapter = new SQLiteDataAdapter() { SelectCommand = command };
                DataSet ds = new DataSet();
                versionAdapter.Fill(ds, "sqlite_master");
                foreach (var dt in ds.Tables)
                {
                    bTableExits = dt.Equals(strTable);
                }
            }
            catch (Exception)
            {
            }
            return bTableExits;
        }
        #endregion
    }
}
