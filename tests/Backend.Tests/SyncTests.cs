/*
 * Drives the library's product sync through ServiceManager against the local content server and
 * checks its effects through the events it raises. The constructor gives each test a fresh user
 * data folder and database, sets chunk sizes and visibility flags, and subscribes handlers that
 * collect added products, errors and logouts and count saves and expiries. Dispose unsubscribes
 * them. Each test starts a sync and blocks in WaitComplete until OnSynchronizeComplete releases
 * the semaphore. It then asserts on the collected state, the request log of Server and the rows
 * DatabaseManager stored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using evranex.com.magic.config;
using evranex.com.magic.constants;
using evranex.com.magic.enums;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.magic.vo;
using evranex.com.utils;
using Newtonsoft.Json.Linq;
using Xunit;
using static Backend.Tests.TestHost;

namespace Backend.Tests
{
    /// <summary>
    /// The library sync: the stand-in licence server refuses, so the sync behind it starts from
    /// ActivateLearnerProducts with an activation response the test builds.
    /// </summary>
    public class SyncTests : IDisposable
    {
        /// <summary>
        /// The handler locks on the list itself before adding, and WaitAdded takes the same lock to
        /// read the count.
        /// </summary>
        private readonly List<Product> _lstAdded = new List<Product>();
        private readonly List<string> _lstErrors = new List<string>();
        private readonly List<string> _lstLogOuts = new List<string>();
        /// <summary>
        /// Starts at zero and gains one per OnSynchronizeComplete, so each WaitComplete consumes
        /// exactly one completion; a leftover release would let a later wait return early.
        /// </summary>
        private readonly SemaphoreSlim _objCompleted = new SemaphoreSlim(0);
        /// <summary>
        /// _iSaved and _iExpired are raised with Interlocked; _iProductsCount keeps only the latest
        /// ProductsCount.
        /// </summary>
        private int _iProductsCount, _iSaved, _iExpired;

        public SyncTests()
        {
            // Points Config.UserDataPath at a new temp folder with a new database, so no product
            // stored by an earlier test is present.
            NewUserData();
            CommonUtil._strProducts = string.Empty;
            // With the 14 products of the first test, a chunk size of 5 gives 5, 5 and 4, matching
            // the three getProductDetails requests it asserts.
            Config.ProductMetadataChunkSize = 5;
            Config.ImageDownloadPacketSize = 4;
            // Both flags start off; tests that need the getMyResources request turn
            // MyResourceVisibility on themselves.
            ComponentVisibilityManager.Instance.MyResourceVisibility = false;
            ComponentVisibilityManager.Instance.ClassResourceVisibility = false;
            // These handlers go on the shared ServiceManager.Instance, so Dispose must remove each
            // one or the handlers of finished test instances would keep collecting.
            Service.ProductAdded += OnProductAdded;
            Service.ProductsInfoReceived += OnProductsInfo;
            Service.SavePersistentLogInData += OnSaved;
            Service.DeleteExpiredProducts += OnExpired;
            Service.OnSynchronizeError += OnError;
            Service.LogOut += OnLogOut;
            Service.OnSynchronizeComplete += OnComplete;
        }

        public void Dispose()
        {
            Service.ProductAdded -= OnProductAdded;
            Service.ProductsInfoReceived -= OnProductsInfo;
            Service.SavePersistentLogInData -= OnSaved;
            Service.DeleteExpiredProducts -= OnExpired;
            Service.OnSynchronizeError -= OnError;
            Service.LogOut -= OnLogOut;
            Service.OnSynchronizeComplete -= OnComplete;
        }

        private void OnProductAdded(object sender, ProductAddedEventArgs e) { lock (_lstAdded) _lstAdded.Add(e.Data); }
        private void OnProductsInfo(object sender, ProductInfoReceivedEventArgs e) { _iProductsCount = e.ProductsCount; }
        private void OnSaved(object sender, EventArgs e) { Interlocked.Increment(ref _iSaved); }
        private void OnExpired(object sender, EventArgs e) { Interlocked.Increment(ref _iExpired); }
        private void OnError(object sender, SynchronizeErrorEventArgs e) { lock (_lstErrors) _lstErrors.Add(e.Message); }
        private void OnLogOut(object sender, LogOutEventArgs e) { lock (_lstLogOuts) _lstLogOuts.Add(e.Message); }
        private void OnComplete(object sender, EventArgs e) { _objCompleted.Release(); }

        /// <summary>
        /// Fails the test after TIMEOUT (30 seconds) instead of hanging when no completion arrives.
        /// </summary>
        private void WaitComplete()
        {
            Assert.True(_objCompleted.Wait(TIMEOUT), "no OnSynchronizeComplete");
        }

        private void WaitAdded(int iCount)
        {
            // Polls until enough products are in; the update test calls it after WaitComplete, so
            // products added after the completion signal are still awaited.
            Assert.True(SpinWait.SpinUntil(() => { lock (_lstAdded) return _lstAdded.Count >= iCount; }, TIMEOUT), "no ProductAdded");
        }

        private static string[] PathsSince(int iRequest)
        {
            lock (Server.Requests)
            {
                // Drops the query string so paths compare as plain endpoints, e.g.
                // "thumbnails/101.png?v=7" becomes "thumbnails/101.png".
                return Server.Requests.Skip(iRequest).Select(r => r.Key.Split('?')[0]).ToArray();
            }
        }

        private static JObject Activation(int iCode, IEnumerable<int> objIDs)
        {
            // Builds {"licensingSrvRes":{"code":…,"productsIds":{"listProductId":[…]}}}; the tests
            // use code 200 for a sync that goes on and 780 for one that logs out.
            return JObject.FromObject(new { licensingSrvRes = new { code = iCode, productsIds = new { listProductId = objIDs } } });
        }

        private static string Stored(string strID, string strColumn)
        {
            DataRowCollection objRows = DatabaseManager.Instance.FetchProductInfo(strID).Tables["Products"].Rows;
            // Returns null when the product has no row; stored columns are encrypted, so the value
            // is decrypted with the same SecurityManager given to DatabaseManager.
            return objRows.Count == 0 ? null : Securer.DecryptString(objRows[0][strColumn].ToString());
        }

        [Fact]
        public void SyncStoresActivatedProductsWithThumbnailsAndMyResources()
        {
            ComponentVisibilityManager.Instance.MyResourceVisibility = true;
            // A first learner sync is finished before the measured part, so its requests and its
            // completion are not counted below.
            Service.GetLearnerProducts("learner1", "tok-learner1", "1.0");
            WaitComplete();
            DateTime dtBefore = DateTime.UtcNow.AddSeconds(-1);
            // Marks where the activation's requests begin in the server log.
            int iRequests = Server.Requests.Count;

            Service.ActivateLearnerProducts(Activation(200, Enumerable.Range(101, 12)), "learner1");
            WaitComplete();

            // Twelve IDs are activated (101 to 112), but fourteen are expected, with 201 and 202
            // arriving while MyResourceVisibility is on.
            string[] arrIDs = Enumerable.Range(101, 12).Select(i => i.ToString()).Concat(new[] { "201", "202" }).ToArray();
            Assert.Equal(14, _iProductsCount);
            Assert.Equal(arrIDs.OrderBy(s => s), _lstAdded.Select(p => p.ID).OrderBy(s => s));
            foreach (string strID in arrIDs)
            {
                Assert.True(File.Exists(Config.GridThumbnailPath + strID + ".png"), strID);
                Assert.Equal(_lstAdded.First(p => p.ID == strID).Name, Stored(strID, "Title"));
            }
            Assert.Equal("Science", DatabaseManager.Instance.FetchProductFilterInfo("101", "subject").Tables["ProductFilters"].Rows[0]["FilterRange"]);
            lock (Server.Requests)
            {
                Assert.Equal(3, Server.Requests.Skip(iRequests).Count(r => r.Key.StartsWith("services/product/getProductDetails.json")));
            }
            // The activation must delete expired products exactly once and save login data at
            // least once.
            Assert.True(_iSaved >= 1 && _iExpired == 1);
            // The server date must parse as MM-dd-yyyy HH:mm:ss and fall between one second before
            // the activation and now, in UTC.
            DateTime dtServer = DateTime.ParseExact(Service.GetServerDate(), "MM-dd-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            Assert.InRange(dtServer, dtBefore, DateTime.UtcNow);
            // After a second with no further wait, no extra OnSynchronizeComplete may be pending.
            Thread.Sleep(1000);
            Assert.Equal(0, _objCompleted.CurrentCount);
        }

        [Fact]
        public void LicenceRefusalEndsEachSyncInErrorAndComplete()
        {
            string strMessage = Errors.GetMessage(27, "COD1104: ", UserType.LEARNER);
            string[] arrMyResourcesFirst = { "services/product/getMyResources.json", "services/product/activateProducts.json" };
            var arrSyncs = new[]
            {
                new { bMyResources = true, Sync = (Action)(() => Service.GetLearnerProducts("learner1", "tok-learner1", "1.0")) },
                new { bMyResources = true, Sync = (Action)(() => Service.ActivateTeacherProducts("teacher1", "tok-teacher1", "1.0")) },
                new { bMyResources = false, Sync = (Action)(() => Service.ActivateTeacherProducts("teacher1", "tok-teacher1", "1.0")) }
            };
            foreach (var objSync in arrSyncs)
            {
                // The two flags are set opposite to each other, so each run takes one of the two
                // request orders.
                ComponentVisibilityManager.Instance.MyResourceVisibility = objSync.bMyResources;
                ComponentVisibilityManager.Instance.ClassResourceVisibility = !objSync.bMyResources;
                _lstErrors.Clear();
                int iRequest = Server.Requests.Count;
                objSync.Sync();
                WaitComplete();
                Assert.Equal(new[] { strMessage }, _lstErrors);
                // With MyResources on, getMyResources comes before activateProducts; with it off,
                // only activateProducts is requested, and in both cases nothing follows the
                // refusal.
                Assert.Equal(objSync.bMyResources ? arrMyResourcesFirst : arrMyResourcesFirst.Skip(1), PathsSince(iRequest));
            }
        }

        [Fact]
        public void SecondSyncUpdatesChangedProductAndReplacesItsThumbnail()
        {
            int[] arrIDs = { 101, 102 };
            Service.ActivateLearnerProducts(Activation(200, arrIDs), "learner1");
            WaitComplete();
            WaitAdded(2);
            // The record is changed in place so the next sync sees new versions; the finally block
            // removes both keys so later tests see it as before.
            JToken objRecord = Server.Records["products"]["101"];
            lock (Server.Records)
            {
                objRecord["contentVersion"] = "5";
                objRecord["thumbnailVersion"] = "7";
            }
            try
            {
                // Cleared so the second WaitAdded counts only products added by the second sync.
                _lstAdded.Clear();
                int iRequest = Server.Requests.Count;
                Service.ActivateLearnerProducts(Activation(200, arrIDs), "learner1");
                WaitComplete();
                WaitAdded(2);

                Assert.Equal(new[] { "101", "102" }, _lstAdded.Select(p => p.ID).OrderBy(s => s));
                Assert.Equal("5", Stored("101", "Version"));
                Assert.Equal("7", Stored("101", "ThumbnailVersion"));
                Assert.Equal("River Days", Stored("101", "Title"));
                // Only 101's thumbnail is fetched again, since only its thumbnailVersion changed
                // on the server.
                Assert.Contains("thumbnails/101.png", PathsSince(iRequest));
                Assert.DoesNotContain("thumbnails/102.png", PathsSince(iRequest));
                Assert.True(File.Exists(Config.GridThumbnailPath + "101.png"));
                Assert.False(File.Exists(Config.EvraNexContent + "\\101.png"));
            }
            finally
            {
                // The thumbnail update sends one more OnSynchronizeComplete 500 ms after it: let it come to this test.
                Thread.Sleep(1000);
                lock (Server.Records)
                {
                    // The Parent of a JValue in a JObject is its JProperty, so removing it deletes
                    // the key instead of leaving a null value.
                    objRecord["contentVersion"].Parent.Remove();
                    objRecord["thumbnailVersion"].Parent.Remove();
                }
            }
        }

        [Fact]
        public void ActivationErrorCodeLogsOutWithItsMessage()
        {
            // Code 780 with no products must end the sync through LogOut with message 26, raising
            // no OnSynchronizeError.
            Service.ActivateLearnerProducts(Activation(780, new int[0]), "learner1");
            WaitComplete();
            Assert.Equal(new[] { Errors.GetMessage(26, "COD780: ", UserType.LEARNER) }, _lstLogOuts);
            Assert.Empty(_lstErrors);
        }
    }
}
