/*
 * Holds the back end's process-wide settings as static properties, and builds file paths and
 * service URLs from them each time one is read. Every path comes from UserDataPath, and every URL
 * except DownloadPath comes from DomainURL. Both must be set before a path or URL is read, and a
 * later change shows up in every value read after it. The URLs keep bracketed placeholders such as
 * [TOKEN], which callers fill in.
 */
using System;
using System.IO;

namespace evranex.com.magic.config
{
    /// <summary>
    /// Settings of the back end. A host sets the server's base URL (DomainURL, ending in "/") and the user
    /// data folder; every URL template and file path is built from them.
    /// </summary>
    public static class Config
    {
        #region Settings

        /// <summary>
        /// Empty by default, so any URL read before a host sets it is relative, such as
        /// "services/user/getToken.json". The templates append without a slash, which is why
        /// Program adds a trailing "/".
        /// </summary>
        public static string DomainURL { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to an EvraNex folder under the local application data folder. Program replaces
        /// it with a full path taken from its arguments.
        /// </summary>
        public static string UserDataPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EvraNex");
        public static string Tenant { get; set; } = "evranex";
        public static string AppID { get; set; } = "1";
        public static string DeviceType { get; set; } = "desktop";
        /// <summary>
        /// Passed to the exception logger together with LogFile.
        /// </summary>
        public static bool WriteLog { get; set; } = true;
        /// <summary>
        /// False unless set, since it has no initializer.
        /// </summary>
        public static bool ReadOnlyMode { get; set; }
        public static bool ContentUpdateNotification { get; set; } = true;
        public static int ProductMetadataChunkSize { get; set; } = 50;
        public static int ImageDownloadPacketSize { get; set; } = 10;

        #endregion

        #region Paths

        /// <summary>
        /// Each path is worked out again on every read, so it follows UserDataPath if that changes.
        /// </summary>
        public static string LogFile { get { return Path.Combine(UserDataPath, "log.txt"); } }
        /// <summary>
        /// Program creates this database file when it is missing and upgrades it otherwise.
        /// </summary>
        public static string DatabasePath { get { return Path.Combine(UserDataPath, "db.sqlite"); } }
        public static string UserResourcePath { get { return Path.Combine(UserDataPath, "UserResources"); } }
        /// <summary>
        /// Nested one level deeper, for example &lt;UserDataPath&gt;/UserResources/whitelist.json.
        /// </summary>
        public static string WhiteListPath { get { return Path.Combine(UserResourcePath, "whitelist.json"); } }
        public static string ProfileImagePath { get { return Path.Combine(UserResourcePath, "profile.png"); } }
        /// <summary>
        /// Unlike the other paths, this one ends in a directory separator, so a file name can be
        /// appended straight on.
        /// </summary>
        public static string GridThumbnailPath { get { return Path.Combine(UserDataPath, "ThumbNails") + Path.DirectorySeparatorChar; } }
        public static string EvraNexContent { get { return Path.Combine(UserDataPath, "Content"); } }

        #endregion

        #region URL templates

        /// <summary>
        /// The only template not built on DomainURL. The server path is itself a placeholder,
        /// filled in together with product, device type, UUID, tenant and app ID.
        /// </summary>
        public static string DownloadPath { get { return "[DOWNLOADSERVERPATH]?productId=[PRODUCTID]&deviceType=[DEVICETYPE]&uuid=[UUID]&tenant=[TENANT]&appId=[APPID]"; } }
        /// <summary>
        /// A DomainURL of "base/" gives "base/services/user/getToken.json". Program prints this URL
        /// when no sign-in answer arrives.
        /// </summary>
        public static string GetTokenURL { get { return DomainURL + "services/user/getToken.json"; } }
        public static string ValidateTokenURL { get { return DomainURL + "services/user/validateToken.json?token=[TOKEN]"; } }
        public static string ForgetPasswordURL { get { return DomainURL + "services/user/forgetPassword.json?userName=[USERNAME]&tenant=[TENANT]"; } }
        public static string ProfileURL { get { return DomainURL + "services/user/getProfileImage.json"; } }
        public static string TeacherProductActivationURL { get { return DomainURL + "services/product/activateProducts.json"; } }
        public static string MyResourceURL { get { return DomainURL + "services/product/getMyResources.json?token=[TOKEN]"; } }
        /// <summary>
        /// The placeholders here mix cases ([productids], [tenant], [USERNAME]), so each
        /// replacement must match its spelling exactly.
        /// </summary>
        public static string ProductDetailURL { get { return DomainURL + "services/product/getProductDetails.json?productIds=[productids]&tenant=[tenant]&userName=[USERNAME]"; } }
        public static string ExternalLinkURL { get { return DomainURL + "services/product/getExternalLinks.json?token=[TOKEN]"; } }
        public static string FilterURL { get { return DomainURL + "services/product/getFilters.json?token=[TOKEN]"; } }
        public static string NotificationsURL { get { return DomainURL + "services/notification/getNotifications.json?userName=[USERNAME]&token=[TOKEN]"; } }
        public static string NotificationsReadStatusUpdateURL { get { return DomainURL + "services/notification/updateReadStatus.json"; } }
        public static string NotificationreadAllUnreadNotifications { get { return DomainURL + "services/notification/readAllUnreadNotifications.json"; } }
        public static string GetAssessmentAssignmentCount { get { return DomainURL + "services/assessment/getAssignmentCount.json?token=[TOKEN]"; } }
        public static string AnnotationSyncURL { get { return DomainURL + "services/annotation/sync.json"; } }
        public static string AnnotationGetURL { get { return DomainURL + "services/annotation/get.json"; } }
        public static string ReaderURL { get { return DomainURL + "services/reader/download.json"; } }
        public static string KeyServer { get { return DomainURL + "services/key/getMasterKey.json?deviceType=[DEVICETYPE]&uuid=[UUID]&tenant=[TENANT]&appId=[APPID]"; } }
        public static string ProductResourcesURL { get { return DomainURL + "services/resource/getProductResources.json?productId=[PRODUCTID]&token=[TOKEN]"; } }
        public static string ProductResourcesSubmitToTeacherURL { get { return DomainURL + "services/resource/getSubmitToTeacher.json?productId=[PRODUCTID]&token=[TOKEN]&userName=[USERNAME]"; } }
        public static string GetWhiteListURL { get { return DomainURL + "services/configuration/getWhiteListUrls.json?token=[TOKEN]&tenantVersion=[TENANTVERSION]&schoolVersion=[SCHOOLVERSION]"; } }
        public static string AppUpgradeURL { get { return DomainURL + "services/configuration/getAppVersion.json?appId=[APPID]&version=[VERSION]"; } }
        public static string NucleiInfoURL { get { return DomainURL + "services/configuration/getNucleiInfo.json"; } }
        /// <summary>
        /// Uses [DEVICE_TYPE] with an underscore, unlike [DEVICETYPE] in KeyServer and
        /// DownloadPath.
        /// </summary>
        public static string ReaderConfigURL { get { return DomainURL + "services/configuration/getReaderConfig.json?deviceType=[DEVICE_TYPE]&token=[TOKEN]"; } }
        /// <summary>
        /// Uses [APP_ID] with an underscore, unlike [APPID] elsewhere.
        /// </summary>
        public static string TenantConfigURL { get { return DomainURL + "services/configuration/getTenantConfig.json?appId=[APP_ID]"; } }

        #endregion
    }
}
