/*
 * Drives TestHost.Service, a ServiceManager, against the stub server, checking what each call
 * hands back and what the server recorded. Answers come back asynchronously, so the tests wait:
 * On, WaitFor and WaitCallback wait for the named event or callback, and Until polls for side
 * effects such as a written file. Reads of Server.Requests and Server.Records are taken under
 * their lock. The Jobs region checks one answer per call, using the data the stub server holds for
 * learner1. The Rules region checks branches: each single sign-on body, the offline path, when the
 * white list file is written, upload failures, a resumed download, and the text-or-empty REST
 * answer.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using evranex.com.magic.config;
using evranex.com.magic.events;
using evranex.com.magic.model;
using evranex.com.magic.vo;
using evranex.com.utils;
using evranex.stubs.server;
using Newtonsoft.Json.Linq;
using Xunit;
using static Backend.Tests.TestHost;

namespace Backend.Tests
{
    public class ServiceTests
    {
        /// <summary>
        /// The token the stub server hands learner1. GetToken tests assert it, and other calls pass
        /// it.
        /// </summary>
        const string TOKEN = "tok-learner1";

        /// <summary>Makes the call and gives back the Response of the first RestServiceResponseEventArgs the named event raises.</summary>
        static dynamic On(string strEvent, Action call)
        {
            // Looks the event up by name. Callers pass nameof(ServiceManager.X), so a renamed
            // event fails to compile rather than giving null here.
            var objEvent = typeof(ServiceManager).GetEvent(strEvent);
            // The handler is attached to Service before the call runs and removed afterwards. The
            // event args' Response is returned as dynamic.
            return WaitFor<RestServiceResponseEventArgs>(h => objEvent.AddEventHandler(Service, h), h => objEvent.RemoveEventHandler(Service, h), call).Response;
        }

        /// <summary>The "object" of the raw JObject an Action&lt;object&gt; callback is handed.</summary>
        static dynamic Obj(Action<Action<object>> call) => ((JObject)WaitCallback(call))["object"];

        /// <summary>
        /// Polls fnDone until it is true, failing with "never came" after TIMEOUT.
        /// </summary>
        static void Until(Func<bool> fnDone) => Assert.True(SpinWait.SpinUntil(fnDone, TIMEOUT), "never came");

        /// <summary>
        /// Keys are request paths with their query, for example
        /// "services/user/validateToken.json?token=tok-learner1".
        /// </summary>
        static string[] Sent() { lock (Server.Requests) return Server.Requests.Select(r => r.Key).ToArray(); }

        /// <summary>
        /// Takes one string field from each element of a JSON array, for example "objectId" from
        /// each resource.
        /// </summary>
        static string[] Ids(dynamic objList, string strField = "id") => ((JArray)objList).Select(t => (string)t[strField]).ToArray();

        /// <summary>Uploads strFile to strURL: true and the server path on UploadComplete, false on UploadError.</summary>
        static Tuple<bool, string> Upload(string strURL, string strFile)
        {
            // Sends the file as "text/plain".
            FileUploader objUploader = new FileUploader(strURL, strFile, "text/plain", null);
            TaskCompletionSource<bool> objDone = new TaskCompletionSource<bool>();
            // TrySetResult lets the first of the two events decide. A later event is ignored
            // instead of throwing.
            objUploader.UploadComplete += (s, e) => objDone.TrySetResult(true);
            objUploader.UploadError += (s, e) => objDone.TrySetResult(false);
            objUploader.Upload();
            Assert.True(objDone.Task.Wait(TIMEOUT), "no upload event");
            // ServerFilePath is read only after an upload event has come.
            return Tuple.Create(objDone.Task.Result, objUploader.ServerFilePath);
        }

        #region Jobs

        [Fact]
        public void GetTokenAnswersTheSignedInUsersToken()
        {
            NewUserData();
            dynamic r = On(nameof(ServiceManager.OnGetTokenResponseReceived), () => Service.GetToken("learner1", "secret1"));
            // A JSON number or bool cast to string gives "200" or "True". That is why the expected
            // arrays throughout hold strings.
            Assert.Equal(new[] { "200", TOKEN, "Lena" }, new[] { (string)r.code, (string)r.token, (string)r.firstName });
        }

        [Fact]
        public void ValidateTokenAnswersTheTokensUser()
        {
            NewUserData();
            // Subscribes with += and -= directly instead of looking the event up by name through
            // On.
            RestServiceResponseEventArgs e = WaitFor<RestServiceResponseEventArgs>(h => Service.OnValidateTokenResponseReceived += h,
                h => Service.OnValidateTokenResponseReceived -= h, () => Service.ValidateToken("tok-learner1"));
            Assert.Equal(200, (int)e.Response.code);
            Assert.Equal("learner1", (string)e.Response.userName);
        }

        [Fact]
        public void GetProductDataGivesTheProductsMetadata()
        {
            NewUserData();
            Product p = WaitCallback<Product>(cb => Service.GetProductData("101", "learner1", cb));
            // The product key is expected to be SignIn.Hash of "content" plus the product ID, here
            // "content101".
            Assert.Equal(new[] { "101", "River Days", "A. Stone", "Science", "Nature", SignIn.Hash("content101") }, new[] { p.ID, p.Name, p.Author, p.Subject, p.Genre, p.Key });
            Assert.True(p.Assigned && !p.Favourite && p.ThumbnailHeight == 200);
            // Dates come as month-day-year with time, for example "12-31-2030 00:00:00".
            Assert.Equal(new[] { "1", "01-01-2024 00:00:00", "12-31-2030 00:00:00" }, new[] { p.Version, p.SubStartDate, p.SubExpiryDate });
            // StartsWith leaves room for further query parameters after deviceType.
            Assert.StartsWith(Config.DomainURL + "content/101.zip?productId=101&deviceType=desktop", p.ProductServerPath);
        }

        [Fact]
        public void NotificationsAreReadAndMarkedRead()
        {
            NewUserData();
            dynamic r = On(nameof(ServiceManager.NotificationReadStatusUpdatedResponseReceived), () => Service.UpdateNotificationItemReadStatus("learner1", TOKEN, "n2", true));
            Assert.Equal(new[] { "n2", "True" }, new[] { (string)r.notificationId, (string)r.isRead });
            // After marking all as read, the listing below must show every notification, n1 to n3,
            // as read.
            r = On(nameof(ServiceManager.NotificationReadStatusUpdatedResponseReceived), () => Service.UpdateNotificationMarkasAllReadStatus("learner1", TOKEN));
            Assert.Equal(200, (int)r.code);
            r = On(nameof(ServiceManager.NotificationsResponseReceived), () => Service.GetNotifications("learner1", TOKEN));
            Assert.Equal(new[] { "n1", "n2", "n3" }, Ids(r.notifications));
            Assert.All((JArray)r.notifications, n => Assert.True((bool)n["isRead"]));
        }

        [Fact]
        public void GetAssessmentAssignmentCountCountsTheUsersAssignments()
        {
            NewUserData();
            Assert.Equal(3, (int)On(nameof(ServiceManager.GetAssessmentAssignmentCountResponseReceived), () => Service.GetAssessmentAssignmentCount(TOKEN)).count);
        }

        [Fact]
        public void SendForgetPasswordRequestNamesTheUsersAddress()
        {
            NewUserData();
            dynamic r = On(nameof(ServiceManager.ForgetPasswordResponseReceived), () => Service.SendForgetPasswordRequest("learner1", "evranex"));
            Assert.Equal("A new password was sent to lena@north.example", (string)r.message);
        }

        [Fact]
        public void ReadingDataSentIsSyncedBack()
        {
            NewUserData();
            Action objDone = () => { };
            // The body names product 105 and a note on page 4. The sync below must hand that note
            // back.
            dynamic r = On(nameof(ServiceManager.UpdateProductDataResponseRecieved), () => Service.UpdateProductDataOnServer("{\"content_id\":\"105\",\"userName\":\"learner1\",\"notes\":[{\"page\":4}]}", objDone));
            Assert.Equal(200, (int)r.code);
            RestServiceResponseEventArgs e = WaitFor<RestServiceResponseEventArgs>(h => Service.SyncProductDataWithServerResponseRecieved += h,
                h => Service.SyncProductDataWithServerResponseRecieved -= h, () => Service.SyncProductDataWithServer("learner1", "105", objDone));
            Assert.Equal(4, (int)e.Response.data[0].notes[0].page);
            // The event args carry the very delegate given to SyncProductDataWithServer, not a
            // copy.
            Assert.Same(objDone, e.OnCompleteHandler);
        }

        [Fact]
        public void FetchProfileImageWritesTheImageFile()
        {
            NewUserData();
            // Two waits are nested. The inner one waits for ProfileImageDownloadComplete while the
            // outer one already listens for FetchProfileImageResponseReceived, so neither event is
            // missed. h.Invoke adapts the handler to the event's delegate type.
            dynamic r = On(nameof(ServiceManager.FetchProfileImageResponseReceived), () => WaitFor<EventArgs>(h => Service.ProfileImageDownloadComplete += h.Invoke,
                h => Service.ProfileImageDownloadComplete -= h.Invoke, () => Service.FetchProfileImage("evranex", "64", "64", "learner1")));
            Assert.Equal("", (string)r);
            // The written file must begin with the PNG signature bytes.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(Config.ProfileImagePath).Take(4));
        }

        [Fact]
        public void DownloadLatestReaderTellsOfTheNewerReader()
        {
            NewUserData();
            // The callback's object carries the answer under "downloadSrvRes", not under "object".
            dynamic r = ((JObject)WaitCallback<object>(cb => Service.DownloadLatestReader("epub", "2.0.0", cb)))["downloadSrvRes"];
            Assert.Equal(new[] { "200", "2.1.0", "True", Config.DomainURL + "readers/epub-2.1.0.zip" }, new[] { (string)r.code, (string)r.latestVersion, (string)r.updateRequired, (string)r.downloadUrl });
        }

        [Fact]
        public void GetMasterKeyAnswersTheDevicesKey()
        {
            NewUserData();
            // The key is expected to be SignIn.Hash of the MAC address followed by the tenant.
            Assert.Equal(SignIn.Hash(Network.MACAddress + Config.Tenant), (string)On(nameof(ServiceManager.OnMasterKeyReceived), Service.GetMasterKey).key);
        }

        [Fact]
        public void ProductResourcesAreListedAndDeleted()
        {
            NewUserData();
            dynamic r = On(nameof(ServiceManager.OnProductResourcesSubmitToTeacherInfoReceived), () => Service.GetProductResourcesSubmitToTeacherInfo("101", TOKEN, "learner1"));
            Assert.Equal(new[] { "s1" }, Ids(r.resources, "objectId"));
            // Deletion is addressed by a full URL carrying objectId r1. Afterwards the product's
            // resource list is expected to hold only r2.
            r = On(nameof(ServiceManager.OnProducteResoureceDelete), () => Service.DeleteProductResourceFromServer(Config.DomainURL + "services/resource/deleteResource.json?objectId=r1&token=" + TOKEN));
            Assert.Equal(new[] { "200", "r1" }, new[] { (string)r.code, (string)r.objectId });
            r = On(nameof(ServiceManager.OnProductResourcesInfoReceived), () => Service.GetProductResourcesInfo("101", TOKEN));
            Assert.Equal(new[] { "r2" }, Ids(r.resources, "objectId"));
        }

        [Fact]
        public void GetFilterInfoFromServerGivesTheFilters()
        {
            NewUserData();
            Assert.Equal(new[] { "subject", "productType" }, Ids(On(nameof(ServiceManager.OnFilterInfoFetched), () => Service.GetFilterInfoFromServer(TOKEN)).filters, "name"));
        }

        [Fact]
        public void FetchExternalLinkInfoFromServerGivesTheLinks()
        {
            NewUserData();
            Assert.Equal(new[] { "School site", "Dictionary" }, Ids(On(nameof(ServiceManager.OnExternalLinkResponseReceived), () => Service.FetchExternalLinkInfoFromServer(TOKEN)).links, "title"));
        }

        [Fact]
        public void ChangedWhiteListIsWrittenToItsFile()
        {
            NewUserData();
            // The versions "1" and "1" are older than the server's "2" and "3", so a new list is
            // fetched. The file is written later and off this thread.
            Service.GetWhiteListURL(TOKEN, "1", "1");
            JObject objFile = null;
            // Parsing is retried until the file exists and holds complete JSON. Any read or parse
            // error just means it is not there yet.
            Until(() => { try { objFile = JObject.Parse(File.ReadAllText(Config.WhiteListPath)); return true; } catch (Exception) { return false; } });
            Assert.Equal(new[] { "2", "3", "https://north.example,https://dictionary.example" }, new[] { (string)objFile["tenantVersion"], (string)objFile["schoolVersion"], (string)objFile["urls"] });
            // The list kept in CommonUtil.WhiteListURLVO must match the file.
            Assert.Equal((string)objFile["urls"], CommonUtil.WhiteListURLVO.urls);

            Service.CreateUpdatedWhiteListURLFile(new WhiteListURLVO { tenantVersion = "4", schoolVersion = "5", urls = "https://a.example" });
            // The file is read straight after the call, so this write is expected to finish before
            // the call returns.
            Assert.Equal("https://a.example", (string)JObject.Parse(File.ReadAllText(Config.WhiteListPath))["urls"]);
        }

        [Fact]
        public void AnalyticsGiveTheBooksReadingStatus()
        {
            NewUserData();
            // {0} takes the endpoint name, and the product ID is appended after "productId=".
            string strURL = Config.DomainURL + "services/analytics/{0}.json?token=" + TOKEN + "&productId=";
            dynamic r = On(nameof(ServiceManager.OnAnalyticsBookReadStatusReceived), () => Service.GetAnalyticsBookReadStatusFromServer(string.Format(strURL, "getBookReadStatus") + "101"));
            Assert.Equal("completed", (string)r.status);
            r = On(nameof(ServiceManager.OnAnalyticsDetailsReceived), () => Service.GetAnalyticsDetailsFromServer(string.Format(strURL, "getDetails") + "102"));
            Assert.Equal(new[] { "102", "inProgress", "12" }, new[] { (string)r.productId, (string)r.status, (string)r.pagesRead });
        }

        [Fact]
        public void ValidateLatestAppVersionFromServerAsksForTheUpgrade()
        {
            NewUserData();
            dynamic r = Obj(cb => Service.ValidateLatestAppVersionFromServer("1.0.0", cb));
            // An app at 1.0.0 against a latest of 1.2.0 must be told to upgrade.
            Assert.Equal(new[] { "1", "True", "1.2.0" }, new[] { (string)r.appId, (string)r.upgradeRequired, (string)r.latestVersion });
        }

        [Fact]
        public void ConfigurationCallsGiveTheirConfigurations()
        {
            NewUserData();
            // GetNucleiInfoFromServer takes only the callback, so it is passed as a method group.
            Assert.Equal("https://nuclei.example/", (string)Obj(Service.GetNucleiInfoFromServer).nucleiURL);
            dynamic r = Obj(cb => Service.FetchReaderConfigJSON(TOKEN, cb));
            Assert.Equal(new[] { "desktop", "True" }, new[] { (string)r.deviceType, (string)r.nightMode });
            r = Obj(cb => Service.FetchNucleiConfigJSON("learner1", cb));
            Assert.Equal(new[] { "North Primary", "True" }, new[] { (string)r.school, (string)r.lrsEnabled });
            r = Obj(cb => Service.FetchLRSDetailsJSON(TOKEN, cb));
            Assert.Equal(new[] { Config.DomainURL + "lrs/", "learner1", "1.0.3" }, new[] { (string)r.endpoint, (string)r.userName, (string)r.version });
            r = On(nameof(ServiceManager.OnTenantDomainConfigInfoReceived), () => Service.GetTenantDomainConfigInfo("north"));
            Assert.Equal(new[] { "north", Config.DomainURL }, new[] { (string)r.tenant, (string)r.domainURL });
            r = On(nameof(ServiceManager.OnTenantModuleConfigInfoReceived), Service.GetTenantModuleConfigInfo);
            // Compared in order as a sequence of module names.
            Assert.Equal(new[] { "library", "myResources", "notifications" }, ((JArray)r.modules).Values<string>());
        }

        [Fact]
        public void ToolCredentialsAreSavedAndGivenBack()
        {
            NewUserData();
            string strURL = Config.DomainURL + "services/tool/{0}.json?toolId=7&token=" + TOKEN;
            // The credentials posted here are what getUserProviderInfo hands back below for tool
            // 7.
            dynamic r = Obj(cb => Service.SavePssUserNamePassword(string.Format(strURL, "saveCredentials"), "{\"userName\":\"lena7\",\"password\":\"p7\"}", cb));
            Assert.Equal("lena7", (string)r.saved.userName);
            r = Obj(cb => Service.GetuserProviderInfo(string.Format(strURL, "getUserProviderInfo"), cb));
            Assert.Equal(new[] { "7", "lena7", "p7" }, new[] { (string)r.toolId, (string)r.data.userName, (string)r.data.password });
            r = Obj(cb => Service.ValidatePssToolID(string.Format(strURL, "validateTool"), cb));
            Assert.Equal(new[] { "True", "Math Lab" }, new[] { (string)r.valid, (string)r.name });
        }

        [Fact]
        public void UpdateServerOnDownloadCompletePostsTheDownload()
        {
            NewUserData();
            // This call raises no event, so the test polls the server's records for the posted
            // product.
            Service.UpdateServerOnDownloadComplete(Config.DomainURL + "services/product/downloadComplete.json?token=" + TOKEN, "{\"productId\":\"108\"}");
            // The null-conditional steps keep the poll false until the "downloads" entry for the
            // token exists.
            Until(() => { lock (Server.Records) return Server.Records["downloads"]?[TOKEN]?.Any(t => (string)t["productId"] == "108") == true; });
        }

        [Fact]
        public void FirstAndCompanyChecksAnswer()
        {
            NewUserData();
            // The stub answers the first-login check for learner1 with firstLogin true.
            dynamic r = On(nameof(ServiceManager.GetGarletixCheckResponseReceived), () => Service.GetCampionFirstCheck(Config.DomainURL + "services/sync/firstCheck.json?userName=learner1"));
            Assert.Equal(new[] { "learner1", "True" }, new[] { (string)r.userName, (string)r.firstLogin });
            r = On(nameof(ServiceManager.GetCompanyResponseReceived), () => Service.GetCompanyCheck(Config.DomainURL + "services/sync/companyCheck.json?companyName=north"));
            Assert.Equal(new[] { "north", "north" }, new[] { (string)r.companyName, (string)r.tenant });
        }

        [Fact]
        public void UploadGivesTheServerFilePath()
        {
            // NewUserData returns a folder, used here for the file to upload. The space in the
            // name is expected to come back encoded as %20 in the server path.
            string strFile = Path.Combine(NewUserData(), "note 1.txt");
            File.WriteAllText(strFile, "my notes");
            Tuple<bool, string> objResult = Upload(Config.DomainURL + "services/upload/uploadFile.json?token=" + TOKEN, strFile);
            Assert.Equal(Tuple.Create(true, Config.DomainURL + "uploads/note%201.txt"), objResult);
            // Downloading the returned path must give back the uploaded text.
            Assert.Equal("my notes", new WebClient().DownloadString(objResult.Item2));
        }

        #endregion

        #region Rules

        [Fact]
        public void GetTokenBuildsEachSingleSignOnBody()
        {
            // Each case uses its own index into GetToken's arguments, in the order the existing
            // comments list.
            NewUserData();
            // Per argument of GetToken after the password (Clever, SalesForce, TCM Clever, Campion, Google, ClassLink, Tally): the value and where the body carries it.
            // Each answers the user's token: by the credentials, or for Campion by the user's access token.
            string[][] arrCases =
            {
                new[] { "\"code\":\"c1\"", "object.cleverSo.code", "c1" },
                new[] { "\"salesForceSO\":{\"token\":\"s1\"}", "object.salesForceSO.token", "s1" },
                new[] { "\"tcmCleverSO\":{\"code\":\"t1\"}", "object.tcmCleverSO.code", "t1" },
                new[] { "camp-learner1", "object.campionSO.accessToken", "camp-learner1" },
                new[] { "g1", "object.googleClassroomSO.accessToken", "g1" },
                new[] { "l1", "object.classLinkSO.code", "l1" },
                new[] { "yes", "object.tallySO.userName", null },
            };
            for (int i = 0; i < arrCases.Length; i++)
            {
                // Only argument i is set and the other six stay null, so each request carries one
                // sign-on kind. For example, i = 3 sends "camp-learner1" and expects it at
                // object.campionSO.accessToken.
                string[] arrArgs = new string[7];
                arrArgs[i] = arrCases[i][0];
                dynamic r = On(nameof(ServiceManager.OnGetTokenResponseReceived), () => Service.GetToken("learner1", "secret1", arrArgs[0], arrArgs[1], arrArgs[2], arrArgs[3], arrArgs[4], arrArgs[5], arrArgs[6]));
                JObject objBody;
                // Takes the newest getToken body, so the previous round's body is not read again.
                lock (Server.Requests) objBody = JObject.Parse(Server.Requests.Last(r => r.Key == "services/user/getToken.json").Value);
                // A null expected value, the Tally case, means the body must carry the user's name
                // at that path, taken from object.userName.
                Assert.Equal(arrCases[i][2] ?? (string)objBody["object"]["userName"], (string)objBody.SelectToken(arrCases[i][1]));
                Assert.Equal("evranex", (string)objBody["object"]["tenant"]);
                Assert.Equal(TOKEN, (string)r.token);
            }
            // A Campion access token the server does not know gets code 1001 rather than a token.
            Assert.Equal(1001, (int)On(nameof(ServiceManager.OnGetTokenResponseReceived), () => Service.GetToken("learner1", "secret1", strCampion: "unknown")).code);
        }

        [Fact]
        public void CallsTakeTheirOfflineBranchWithoutNetwork()
        {
            NewUserData();
            // iBefore marks how many requests were recorded before going offline, so only later
            // ones are checked.
            int iBefore = Sent().Length, iCompleted = 0, iAnswered = 0;
            Action objDone = () => iCompleted++;
            Action<object> objAnswered = o => iAnswered++;
            // Network.IsAvailable is static, and it is set back to true below before any request
            // is expected.
            Network.IsAvailable = false;
            Service.GetNotifications("learner1", TOKEN);
            Service.GetAssessmentAssignmentCount(TOKEN);
            Service.SendForgetPasswordRequest("learner1", "evranex");
            Service.UpdateNotificationItemReadStatus("learner1", TOKEN, "n1", true);
            Service.UpdateNotificationMarkasAllReadStatus("learner1", TOKEN);
            Service.UpdateProductDataOnServer("{}", objDone);
            Service.SyncProductDataWithServer("learner1", "101", objDone);
            Service.DownloadLatestReader("epub", "1.0", objAnswered);
            Service.ValidateLatestAppVersionFromServer("1.0", objAnswered);
            Service.GetNucleiInfoFromServer(objAnswered);
            Service.FetchReaderConfigJSON(TOKEN, objAnswered);
            Service.FetchNucleiConfigJSON("learner1", objAnswered);
            Service.FetchLRSDetailsJSON(TOKEN, objAnswered);
            Service.GetWhiteListURL(TOKEN, "1", "1");
            // Offline, only the two calls taking an Action call it back, which gives 2. None of
            // the Action<object> callbacks is called.
            Assert.Equal(2, iCompleted);

            Network.IsAvailable = true;
            On(nameof(ServiceManager.OnValidateTokenResponseReceived), () => Service.ValidateToken(TOKEN));
            // The only request recorded since going offline is the token check, so none of the
            // offline calls reached the server.
            Assert.Equal(new[] { "services/user/validateToken.json?token=" + TOKEN }, Sent().Skip(iBefore));
            // Checked after the online round trip, so a late offline callback would also have been
            // counted.
            Assert.Equal(0, iAnswered);
        }

        [Fact]
        public void WhiteListFileIsWrittenOnlyWhenChangedAndDefaultIsVersionOne()
        {
            NewUserData();
            CommonUtil.WhiteListURLChanged = true;
            // The versions match the server's "2" and "3". The flag is expected to be cleared
            // without the file being written.
            Service.GetWhiteListURL(TOKEN, "2", "3");
            Until(() => !CommonUtil.WhiteListURLChanged);
            Assert.False(File.Exists(Config.WhiteListPath));

            CommonUtil.WhiteListURLVO = null;
            // An unknown token is expected to leave a default of version "1", "1" with empty urls,
            // and still no file.
            Service.GetWhiteListURL("no-such-token", "2", "3");
            Until(() => CommonUtil.WhiteListURLVO != null);
            Assert.Equal(new[] { "1", "1", "" }, new[] { CommonUtil.WhiteListURLVO.tenantVersion, CommonUtil.WhiteListURLVO.schoolVersion, CommonUtil.WhiteListURLVO.urls });
            Assert.False(File.Exists(Config.WhiteListPath));
        }

        [Fact]
        public void UploadRaisesUploadErrorOnAnAnswerNot200()
        {
            string strFile = Path.Combine(NewUserData(), "note.txt");
            File.WriteAllText(strFile, "my notes");
            // Both a bad token and an unknown endpoint must end in UploadError, so the result is
            // false.
            Assert.False(Upload(Config.DomainURL + "services/upload/uploadFile.json?token=no-such-token", strFile).Item1);
            Assert.False(Upload(Config.DomainURL + "services/upload/none.json", strFile).Item1);
        }

        [Fact]
        public void ResumedDownloadOfAWholeFileReplacesThePart()
        {
            string strPath = Path.Combine(NewUserData(), "101.png");
            // A 3-byte file at the target path stands as the part already downloaded.
            File.WriteAllBytes(strPath, new byte[] { 1, 2, 3 });
            DownloadFileAsyncExtended objDownload = new DownloadFileAsyncExtended();
            long lTotal = 0;
            objDownload.DownloadProgressChanged += (s, e) => lTotal = e.TotalBytesToReceive;
            FileDownloadCompletedEventArgs e2 = WaitFor<FileDownloadCompletedEventArgs>(h => objDownload.DownloadCompleted += h, h => objDownload.DownloadCompleted -= h,
                () => objDownload.DowloadFileAsync(Config.DomainURL + "thumbnails/101.png", strPath, null, true, false));
            Assert.Null(e2.ErrorMessage);
            byte[] bFile = File.ReadAllBytes(strPath);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, bFile.Take(4));
            // The total reported in progress equals the final length, so the 3 old bytes were
            // replaced and not kept in front of the new data.
            Assert.Equal(bFile.Length, lTotal);
        }

        [Fact]
        public void RestGetHandsOnTextOrEmptyOnFailure()
        {
            NewUserData();
            // With "text/plain" the callback receives the raw response text rather than parsed
            // JSON.
            object objText = WaitCallback<object>(cb => Service.GetResponseFromRESTServices(Config.ValidateTokenURL.Replace("[TOKEN]", TOKEN), cb, "text/plain"));
            Assert.Equal("{\"object\":{\"code\":200,\"valid\":true,\"userName\":\"learner1\"}}", objText);
            // A URL the server does not serve gives "" to the callback instead of an exception.
            Assert.Equal("", WaitCallback<object>(cb => Service.GetResponseFromRESTServices(Config.DomainURL + "no/such.json", cb)));
        }

        #endregion
    }
}
