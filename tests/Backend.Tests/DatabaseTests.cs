/*
 * Tests DatabaseManager.Instance, one shared object, against its SQLite file, group by group:
 * products, filters, purchases, collections, reading data, analytics, assignments, master key,
 * resources, language and reader themes. Every test except the upgrade test starts with
 * TestHost.NewUserData(), writes through Db and reads back through Db's own Fetch or Get methods.
 * Columns the manager encrypts are read through Dec, which decrypts with TestHost.Securer. Values
 * with apostrophes and JSON quotes are asserted to come back as written. Tests that change
 * Config.ReadOnlyMode or the content securer restore them in finally, because both outlive a
 * single test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using evranex.com.magic.model;
using evranex.com.magic.vo;
using Xunit;

namespace Backend.Tests
{
    public class DatabaseTests
    {
        /// <summary>
        /// Every string property other than ID, Name, Author and the numeric-looking fields is set
        /// to "". Author carries an apostrophe, and several tests read it back as "Ann O'Hara".
        /// </summary>
        public static Product NewProduct(string strID, string strTitle)
        {
            return new Product
            {
                ID = strID, Name = strTitle, Author = "Ann O'Hara", Description = "", ListImagePath = "", GridImagePath = "",
                Version = "1", ISBN10 = "", ISBN13 = "", ReadingLevel = "", ProductServerPath = "", UDID = "", ModifiedDate = "",
                Subject = "", Subject2 = "", RenderMetadata = "", SysDate = "", SubStartDate = "", SubExpiryDate = "", ProductOrder = "1",
                KeyWords = "", ReaderThemeID = "0", ThumbnailVersion = "1", LaunchToolId = "0", LaunchToolType = "", Parent = "",
                Genre = "", LexileLevel = "", DraReadingLevel = "", GuidedReadingLevel = "", Language = "", GradeFrom = "", GradeTo = "",
                GradeLevel = "", BookType = "", Publisher = "", ReadingEarly = "", TCMReadingLevel = "", AgeFrom = "", AgeTo = "",
                Type = ProductType.PRODUCT_TYPE_EBOOK
            };
        }

        static DatabaseManager Db => DatabaseManager.Instance;
        /// <summary>
        /// Reads the first table of a result set, whatever that table is named.
        /// </summary>
        static DataRowCollection Rows(DataSet ds) => ds.Tables[0].Rows;
        /// <summary>
        /// Asserts that there is exactly one row and returns it. A test that only calls Single
        /// thereby checks that the row still exists.
        /// </summary>
        static DataRow Single(DataSet ds) => Assert.Single(Rows(ds).Cast<DataRow>());
        /// <summary>
        /// Decrypts the stored text of one column. Use it only for columns the manager encrypts,
        /// because plain columns are read with r[...] directly.
        /// </summary>
        static string Dec(DataRow r, string strColumn) => TestHost.Securer.DecryptString(r[strColumn].ToString());
        /// <summary>
        /// Sorts the values so that comparisons ignore row order. For example, rows "8" then "7"
        /// give { "7", "8" }.
        /// </summary>
        static string[] Col(DataSet ds, string strColumn) => Rows(ds).Cast<DataRow>().Select(r => r[strColumn].ToString()).OrderBy(s => s).ToArray();

        /// <summary>
        /// Has two attachments, both dirty, which is why GetDirtyAttachmentsCount starts at 2.
        /// TinCan transaction "tx1" is what GetAssignmentAndUserID looks the assignment up by.
        /// </summary>
        static AssignmentDetailVO NewAssignment() => new AssignmentDetailVO
        {
            ID = "A1", ProductID = "7", Title = "Essay", Description = "Write", TeacherProfileImagePath = "t.png",
            TinCanTransactionInfo = new TinCanTransaction { ID = "tx1", Data = "{\"name\":\"Ann's essay\"}" },
            Response = new AssignmentResponseVO { Attachments = { new AssignmentAttachment { URL = "Ann's a.png", IsDirty = true }, new AssignmentAttachment { URL = "b.png", IsDirty = true } } }
        };

        /// <summary>
        /// Data is the type plus "'1", so "note" becomes "note'1". All items share login "Ann" and
        /// product "7", so FetchDirtyData("Ann", "7") sees every item made here. IsDirty is
        /// "false", yet the reading-data test still expects both new rows from FetchDirtyData.
        /// </summary>
        static ProductData NewData(string strTransactionID, string strType) => new ProductData
        {
            TransactionID = strTransactionID, LoginID = "Ann", ProductID = "7", PageNum = "3", DataType = strType,
            Data = strType + "'1", CreatedData = "", LastModifiedDate = "", Action = "add", IsDirty = "false"
        };

        /// <summary>
        /// The local path is "c:\O'Brien\" plus the object ID, for example "c:\O'Brien\o1". The
        /// resource test expects it back as "c:/O'Brien/o1", with forward slashes.
        /// </summary>
        static void AddResource(string strObjectID, string strActionType) =>
            Db.InsertProductResourcesData("u", "7", strObjectID, "t", "Ann's page", "http://d", @"c:\O'Brien\" + strObjectID, "cs", strActionType, "note", "false");

        [Fact]
        public void CreatedDatabaseStoresProductWithEncryptedTitle()
        {
            TestHost.NewUserData();
            DatabaseManager.Instance.Add(NewProduct("7", "Moby Dick"));

            // Reads the table by its name "Products", not through Rows.
            DataRow objRow = DatabaseManager.Instance.FetchProductInfo("7").Tables["Products"].Rows[0];
            string strStored = objRow["Title"].ToString();
            // The stored Title must differ from the plain text, which shows that it was encrypted.
            // Version is compared raw because it is expected in plain text.
            Assert.NotEqual("Moby Dick", strStored);
            Assert.Equal("Moby Dick", TestHost.Securer.DecryptString(strStored));
            Assert.Equal("Ann O'Hara", TestHost.Securer.DecryptString(objRow["Author"].ToString()));
            Assert.Equal("1", objRow["Version"]);
        }

        [Fact]
        public void ProductRecordIsUpdatedAndDeleted()
        {
            TestHost.NewUserData();
            Product p = NewProduct("7", "Moby Dick");
            Db.Add(p);
            Db.Add(NewProduct("8", "Emma"));
            p.Name = "Moby-Dick";
            // The two flags are expected back, decrypted, as "True" and "False" in OptionalUpdate
            // and ForceUpdate.
            Db.UpdateProductInfo(p, true, false);
            DataRow r = Single(Db.FetchProductInfo("7"));
            Assert.Equal(new[] { "Moby-Dick", "True", "False", "Ann O'Hara" }, new[] { Dec(r, "Title"), Dec(r, "OptionalUpdate"), Dec(r, "ForceUpdate"), Dec(r, "Author") });

            p.Description = "Whale";
            p.ProductPath = "books/7";
            p.Version = "2";
            Db.UpdateSecureProductMetaData(p);
            r = Single(Db.FetchProductInfo("7"));
            // After the metadata update, Version is expected in plain text as "2", while Author is
            // unchanged.
            Assert.Equal(new[] { "Ann O'Hara", "2" }, new[] { Dec(r, "Author"), r["Version"].ToString() });
            p.Key = "k1";
            p.Version = "3";
            Db.UpdateProductEncryptionKey(p);
            Db.UpdateModifiedDate("7", "2024-01-02");
            Db.UpdateThumbnailVersion("7", "5");
            // GetProductInfo takes a comma-separated ID list and returns both products, so the row
            // for "7" is picked by ProductId.
            r = Rows(Db.GetProductInfo("8,7")).Cast<DataRow>().Single(x => x["ProductId"].ToString() == "7");
            Assert.NotEqual("k1", r["ProductAuth"]);
            // After the key update, Version is read through Dec and expected as "3". The key, the
            // modified date and the thumbnail version are also expected decrypted.
            Assert.Equal(new[] { "Whale", "books/7", "k1", "3", "2024-01-02", "5" },
                new[] { "MetaData", "ProductPath", "ProductAuth", "Version", "modified_date", "ThumbnailVersion" }.Select(c => Dec(r, c)));

            // DeleteProduct takes the ID as an int. Only product "7" should be left.
            Db.DeleteProduct(8);
            Assert.Equal(new[] { "7" }, Col(Db.FetchAllProducts(), "ProductId"));
        }

        [Fact]
        public void ProductFilterRangeIsUpdated()
        {
            TestHost.NewUserData();
            // The argument is a parenthesized tuple of product ID, filter name and range, as it
            // would appear after VALUES.
            Db.InsertProductFilterInfo("('7','Genre','Fiction')");
            // Matches on product and filter name and replaces the range. The new range carries an
            // apostrophe.
            Db.UpdateProductFilterInfo("7", new ProductFilters("Genre", "Children's Poetry"));
            Assert.Equal("Children's Poetry", Single(Db.FetchProductFilterInfo("7"))["FilterRange"]);
        }

        [Fact]
        public void DownloadStateIsStoredAndResetByNotDownloaded()
        {
            TestHost.NewUserData();
            Product p = NewProduct("7", "A");
            Db.Add(p);
            p.Key = "k1";
            Db.UpdateProductEncryptionKey(p);
            // Sizes are passed as ints and expected back decrypted as strings "40" and "80". The
            // path "c/7" is then replaced by the unzip call's "unzipped".
            Db.UpdateIsProductDownloaded("7", "YES", 40, 80, "c/7");
            Db.UpdateIsProductUpzipped("7", "YES", "unzipped");
            DataRow r = Single(Db.FetchProductInfo("7"));
            Assert.Equal(new[] { "YES", "40", "80", "YES", "unzipped", "k1" },
                new[] { "isProductDownloaded", "Downloaded", "TotalSize", "isProductExtracted", "ProductPath", "ProductAuth" }.Select(c => Dec(r, c)));

            // Setting "NO" without a path is expected to also reset isProductExtracted to "NO" and
            // clear ProductAuth to "". The key set earlier is dropped.
            Db.UpdateIsProductDownloaded("7", "NO", 0, 80);
            r = Single(Db.FetchProductInfo("7"));
            Assert.Equal(new[] { "NO", "NO", "" }, new[] { "isProductDownloaded", "isProductExtracted", "ProductAuth" }.Select(c => Dec(r, c)));
        }

        [Fact]
        public void PurchasedProductsAreCountedOnce()
        {
            TestHost.NewUserData();
            Db.AddPurchasedProducts(new[] { "1", "2" }.Select(s => new PurchasedProducts { ID = s }).ToList());
            // ID "2" is in both batches, so 1, 2, 3 must count as 3, not 4.
            Db.AddPurchasedProducts(new[] { "2", "3" }.Select(s => new PurchasedProducts { ID = s }).ToList());
            Assert.Equal(3, Db.GetPurchasedProductsCount());
        }

        [Fact]
        public void CollectionsAreRenamedFilledMovedAndDeleted()
        {
            TestHost.NewUserData();
            Assert.False(Db.IsCollectionNameExist("Mira's Picks"));
            // AddProductCollection returns the new collection's ID, which the later calls use.
            int a = Db.AddProductCollection("Mira's Picks"), b = Db.AddProductCollection("Land");
            // The lower-case query must match "Mira's Picks", so the name check is expected to
            // ignore case.
            Assert.True(Db.IsCollectionNameExist("mira's picks"));
            // Each pair maps a collection ID to its new name. Here only collection a is renamed.
            Db.UpdateEditableCollectionItems(new List<KeyValuePair<int, string>> { new KeyValuePair<int, string>(a, "Mira's Club") });
            List<string> objIDs = new List<string> { "7", "8" };
            Db.AddProductsToCollection(objIDs, a);
            // After the move, a is expected empty and b to hold both IDs. objIDs is already
            // sorted, so it matches Col's sorted output.
            Db.MoveProductsToNewCollection(objIDs, a, b);
            Assert.Empty(Rows(Db.GetProductsForCollection(a)));
            Assert.Equal(objIDs, Col(Db.GetProductsForCollection(b), "PRODUCT_ID"));
            Assert.True(Db.IsCollectionNameExist("mira's club"));
            // The old name no longer exists after the rename.
            Assert.False(Db.IsCollectionNameExist("Mira's Picks"));

            Db.DeleteProductCollection(b);
            // Deleting a collection is expected to remove its product links too, leaving only
            // "Mira's Club" listed.
            Assert.Empty(Rows(Db.GetProductsForCollection(b)));
            Assert.Equal(new[] { "Mira's Club" }, Col(Db.FetchAllProductCollections(), "COLLECTION_NAME"));
        }

        [Fact]
        public void ReadingDataIsUpdatedMarkedSyncedAndDeleted()
        {
            TestHost.NewUserData();
            ProductData n = NewData("T1", "note"), h = NewData("T2", "highlight");
            Db.InsertDataInProductsInfoTable(n);
            Db.InsertDataInProductsInfoTable(h);
            Assert.Equal("note'1", Single(Db.FetchDataFromProductsInfoTable(n))["Product_Data"]);
            n.Data = "Ann's note2";
            Db.UpdateDataInProductsInfoTable(n);
            Assert.Equal("Ann's note2", Single(Db.FetchDataFromProductsInfoTable(n))["Product_Data"]);
            // Both items count as dirty here: the updated note and the untouched highlight.
            Assert.Equal(2, Rows(Db.FetchDirtyData("Ann", "7")).Count);

            // Marks T1 as synced, so FetchDirtyData and FetchDirtyDataOfAnnotation are left with
            // T2 only.
            Db.UpdateDirtyData(new List<string> { "T1" });
            Assert.Equal("highlight'1", Single(Db.FetchDirtyData("Ann", "7"))["Product_Data"]);
            Assert.Equal("T2", Single(Db.FetchDirtyDataOfAnnotation())["Transaction_ID"]);

            // The login is given as "ANN" but must match rows stored for "Ann". Only synced T1 is
            // removed, while unsynced T2 stays.
            Db.DeleteAllSyncedDataForProduct("7", "ANN");
            Assert.Empty(Rows(Db.FetchDataFromProductsInfoTable(n)));
            Single(Db.FetchDataFromProductsInfoTable(h));
        }

        [Fact]
        public void AnalyticsStatementIsDeleted()
        {
            TestHost.NewUserData();
            Db.InsertTincanTransaction(new TinCanTransaction { ID = "x1", Data = "{}", AdditionalInfo = "i" });
            Db.InsertTincanTransaction(new TinCanTransaction { ID = "x2", Data = "{\"name\":\"Ann's book\"}", AdditionalInfo = "i" });
            // Deletes by transaction ID. The remaining row keeps its JSON, quotes and apostrophe
            // intact.
            Db.DeleteTinCanTransaction("x1");
            DataRow r = Single(Db.FetchAllAnalyticsData());
            Assert.Equal(new[] { "x2", "{\"name\":\"Ann's book\"}" }, new[] { r["Transaction_ID"], r["TinCanObject"] });
        }

        [Fact]
        public void AssignmentWithAttachmentsIsStoredMarkedAndDeleted()
        {
            TestHost.NewUserData();
            AssignmentDetailVO objAssignment = NewAssignment();
            Db.InsertAssignmentDetails("Ann", objAssignment);
            Assert.Equal(1, Db.GetAssignmentsCount("Ann"));
            // Found by the TinCan transaction ID, "tx1", given in NewAssignment.
            Assert.Equal("A1", Single(Db.GetAssignmentAndUserID("tx1"))["AssignmentID"]);
            Assert.Equal("t.png", Db.FetchTeacherProfileImagePath("A1"));
            Assert.Equal(2, Db.GetDirtyAttachmentsCount("Ann", "A1"));

            // After this call for "Ann's a.png", the dirty count is expected to drop from 2 to 1.
            Db.UpdateAttachmentInfo("Ann", "A1", "Ann's a.png", "true");
            Assert.Equal(1, Db.GetDirtyAttachmentsCount("Ann", "A1"));
            Db.UpdateAssignmentStatus("Ann", "A1", "done");
            DataRow r = Single(Db.FetchAssignmentInfo("Ann", "A1", true));
            Assert.Equal(new[] { "done", "{\"name\":\"Ann's essay\"}" }, new[] { r["StatusValue"], r["TinCanObject"] });
            // Attachments are addressed by user, assignment and URL. Only "b.png" should remain.
            Db.DeteleAttachment("Ann", "A1", "Ann's a.png");
            Assert.Equal(new[] { "b.png" }, Col(Db.FetchAllAttachmentsDetails(), "AttachmentURL"));
            // The user is given in lower case, yet the new transaction "tx2" must still lead to
            // A1, so user matching is expected to ignore case.
            Db.SetTinCanInfoForAssignment("ann", "A1", "tx2", "{\"name\":\"Ann's essay 2\"}");
            Assert.Equal("A1", Single(Db.GetAssignmentAndUserID("tx2"))["AssignmentID"]);

            // Deleting the assignment is expected to remove its remaining attachments as well.
            Db.DeleteAssignment("ann", objAssignment);
            Assert.Empty(Rows(Db.FetchAssignmentsInfo(null)));
            Assert.Empty(Rows(Db.FetchAllAttachmentsDetails()));
        }

        [Fact]
        public void MasterKeyIsSavedAndUpdated()
        {
            TestHost.NewUserData();
            Db.SaveMasterKey("k1");
            Db.UpdateMasterKey("k2");
            // The update replaces the saved key rather than adding a row, so exactly one row with
            // "k2" is left.
            Assert.Equal("k2", Single(Db.GetMasterKey())["key"]);
        }

        [Fact]
        public void ResourcesAndTeacherSubmissionsAreUpdatedUploadedAndDeleted()
        {
            TestHost.NewUserData();
            AddResource("o1", "ADD");
            // The resource is updated and then marked uploaded. The fetched row is expected to
            // keep actionType UPDATE with isDirty "true".
            Db.UpdateProductResource("u", "7", "o1", "Ann's page", "note", "UPDATE");
            Db.UpdateOnProductResourceUploaded("u", "7", "Ann's page", "UPDATE", "note", "", "o1");
            DataRow r = Single(Db.FetchProductResources("u", "7", "o1", "p1", "note"));
            Assert.Equal(new[] { "c:/O'Brien/o1", "UPDATE", "true" }, new[] { r["fileLocalPath"], r["actionType"], r["isDirty"] });
            // With isDirty "true" on its only row, the "false" filter finds nothing. The empty
            // filter used below lists every row.
            Assert.Empty(Rows(Db.FetchProductResourceData("7", "u", "false")));
            Db.DeleteProductResources("u", "7");
            Assert.Empty(Rows(Db.FetchProductResourceData("7", "u", "")));

            foreach (string o in new[] { "o1", "o2" })
                Db.InsertProductResourcesTeacherSubmissionData("u", "7", o, "h1", "t", "Ann's page", "d", "l", "cs", "ADD", "audio", "draft", "false");
            Db.UpdateResourceSubmitStatus("u", "7", "o1", "h1", "sent");
            Db.UpdateProductResourceTeacherSubmission("u", "7", "o1", "h1", "audio", "UPDATE");
            Db.UpdateOnProductResourceTeacherSubmissionUploaded("u", "7", "UPDATE", "audio", "l", "o1", "h1");
            r = Single(Db.FetchProductResourcesTeacherSubmission("u", "7", "o1", "h1", "p1", "audio"));
            Assert.Equal(new[] { "sent", "UPDATE", "true" }, new[] { r["resourceStatus"], r["actionType"], r["isDirty"] });
            Db.DeleteProductResourceTeacherSubmission("u", "7", "o1", "h1", "audio", false);
            // Only o2, still with isDirty "false", is expected in the "false" list after o1's
            // deletion call.
            Assert.Equal(new[] { "o2" }, Col(Db.FetchProductResourceTeacherSubmissionData("7", "u", "false"), "objectID"));
            Db.DeleteProductResourcesTeacherSubmission("u", "7");
            Assert.Empty(Rows(Db.FetchProductResourceTeacherSubmissionData("7", "u", "")));
        }

        [Fact]
        public void AppliedLanguageIsReplaced()
        {
            TestHost.NewUserData();
            // A fresh user's data is expected to already hold "en-US" as the applied language.
            Assert.Equal("en-US", Single(Db.FetchAppliedLanguage())["Name"]);
            // The old row is deleted before inserting, so exactly one applied language remains.
            Db.DeleteLanguage();
            Db.InsertLanguage("fr-FR", "French");
            DataRow r = Single(Db.FetchAppliedLanguage());
            Assert.Equal(new[] { "fr-FR", "French" }, new[] { r["Name"], r["Language"] });
        }

        [Fact]
        public void ReaderThemeIsStoredAndDeleted()
        {
            TestHost.NewUserData();
            Db.InsertReaderThemeInfo("3", "1.2");
            Db.InsertReaderThemeInfo("4", "2.0");
            Assert.Equal("1.2", Single(Db.FetchReaderThemeInfo("3"))["ReaderThemeVersion"]);
            // Deletes by theme ID only, leaving theme "4" in place.
            Db.DeleteReaderTheme("3");
            Assert.Empty(Rows(Db.FetchReaderThemeInfo("3")));
            Single(Db.FetchReaderThemeInfo("4"));
        }

        /// <summary>
        /// Opens its own connection to Config.DatabasePath, separate from Db's, runs the text and
        /// returns the first column of the first row. The upgrade test passes several statements
        /// joined by ';' in one string.
        /// </summary>
        static object Sql(string strSql)
        {
            using (SQLiteConnection c = new SQLiteConnection("Data Source=" + Config.DatabasePath))
            {
                c.Open();
                return new SQLiteCommand(strSql, c).ExecuteScalar();
            }
        }

        [Fact]
        public void UpgradeDatabase_FromOlderVersion_AddsLaterColumns()
        {
            // Db's connections are closed before Config.UserDataPath is moved, so
            // Config.DatabasePath then names a file in the new empty folder.
            Db.CloseAllConnections();
            Config.UserDataPath = Path.Combine(Path.GetTempPath(), "backend-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Config.UserDataPath);
            // Builds a database stamped version 1.16.3 whose Products table has only two columns.
            Sql("create table Version (VersionNumber TEXT); insert into Version values ('1.16.3');" +
                "create table Products (ProductId TEXT, Title TEXT);");
            // The upgrade runs on the file before Db reopens it. Afterwards the later product
            // columns must exist and the version must read "2.2.0".
            Db.UpgradeDatabase(Config.DatabasePath);
            Db.OpenConnection();
            DataColumnCollection objColumns = Db.FetchAllProducts().Tables[0].Columns;
            Assert.All(new[] { "LaunchToolId", "Parent", "Folder", "Favourite", "Genre", "AgeTo" }, s => Assert.True(objColumns.Contains(s), s));
            Assert.Equal("2.2.0", Sql("select VersionNumber from Version"));
        }

        [Fact]
        public void ReadOnlyMode_LeavesDatabaseAsItWas()
        {
            TestHost.NewUserData();
            int iCollection = Db.AddProductCollection("Sea");
            // Each write below is expected to leave the database untouched while the flag is set.
            Config.ReadOnlyMode = true;
            try
            {
                Db.Add(NewProduct("7", "A"));
                Db.SaveMasterKey("k1");
                Db.InsertAssignmentDetails("Ann", NewAssignment());
                Db.DeleteProductCollection(iCollection);
            }
            finally
            {
                // Restored in finally because Config.ReadOnlyMode stays set for later tests
                // otherwise.
                Config.ReadOnlyMode = false;
            }
            Assert.Empty(Rows(Db.FetchAllProducts()));
            Assert.Empty(Rows(Db.GetMasterKey()));
            Assert.Equal(0, Db.GetAssignmentsCount("Ann"));
            Assert.Empty(Rows(Db.FetchAllAttachmentsDetails()));
            // The collection made before read-only mode survives the delete that was attempted
            // during it.
            Assert.Equal(new[] { "Sea" }, Col(Db.FetchAllProductCollections(), "COLLECTION_NAME"));
        }

        [Fact]
        public void DeleteProductResource_ActionTypeBranches()
        {
            TestHost.NewUserData();
            AddResource("o1", "DELETE");
            AddResource("o2", "ADD");
            // This first pair of calls is expected to leave both rows in place. The second pair,
            // with the flags swapped per object, must remove both.
            Db.DeleteProductResource("u", "7", "o2", "note", true);
            Db.DeleteProductResource("u", "7", "o1", "note", false);
            Assert.Equal(new[] { "o1", "o2" }, Col(Db.FetchProductResourceData("7", "u", ""), "objectID"));

            Db.DeleteProductResource("u", "7", "o1", "note", true);
            Db.DeleteProductResource("u", "7", "o2", "note", false);
            Assert.Empty(Rows(Db.FetchProductResourceData("7", "u", "")));

            AddResource("o3", "DELETE");
            // With the extra false argument, a DELETE row goes at once and the call returns true.
            Assert.True(Db.DeleteProductResource("u", "7", "o3", "note", false, false));
            Assert.Empty(Rows(Db.FetchProductResourceData("7", "u", "")));
        }

        [Fact]
        public void ProductWithoutSecurer_KeepsQuotedSubjectOnUpdate()
        {
            TestHost.NewUserData();
            // Without a securer, columns are stored and read as plain text, so r["Subject"] is
            // compared directly, without Dec.
            Db.SetContentSecurer(null);
            try
            {
                Product p = NewProduct("7", "Emma");
                Db.Add(p);
                p.Subject = "Children's books";
                // The update must keep the apostrophe in "Children's books" and leave Author as it
                // was.
                Db.UpdateProductInfo(p, false, false);
                DataRow r = Single(Db.FetchProductInfo("7"));
                Assert.Equal(new[] { "Children's books", "Ann O'Hara" }, new[] { r["Subject"], r["Author"] });
            }
            finally
            {
                // Puts the shared securer back so that later tests can still decrypt with
                // TestHost.Securer.
                Db.SetContentSecurer(TestHost.Securer);
            }
        }

        [Fact]
        public void FailedAssignmentInsert_LeavesLaterWritesCommitted()
        {
            TestHost.NewUserData();
            AssignmentDetailVO objAssignment = NewAssignment();
            // A null Title makes this insert throw.
            objAssignment.Title = null;
            Assert.ThrowsAny<Exception>(() => Db.InsertAssignmentDetails("Ann", objAssignment));
            Db.InsertAssignmentDetails("Ann", NewAssignment());
            // Reopening forces the count to come from the file, so it shows that the valid insert
            // made after the failure was committed.
            Db.CloseAllConnections();
            Db.OpenConnection();
            Assert.Equal(1, Db.GetAssignmentsCount("Ann"));
        }

        [Fact]
        public void FetchProductFilterInfo_WithAndWithoutFilterName()
        {
            TestHost.NewUserData();
            // Three tuples in one insert string: two filters for product 7 and one for product 8.
            Db.InsertProductFilterInfo("('7','Genre','Fiction'),('7','Lexile','500L'),('8','Genre','Poetry')");
            Assert.Equal(new[] { "Genre", "Lexile" }, Col(Db.FetchProductFilterInfo("7"), "FilterName"));
            // With a filter name, only that filter's row for the product is returned.
            Assert.Equal("500L", Single(Db.FetchProductFilterInfo("7", "Lexile"))["FilterRange"]);
        }
    }
}
