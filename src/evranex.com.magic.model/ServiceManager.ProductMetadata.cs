/*
 * Builds a Product value object from one dynamic JSON product record, copying each field and
 * substituting empty strings, zero or "0" where the record lacks a value. The record is rejected
 * with a null result when it has no productId, or when it is not a social-link type and lacks a
 * valid download URL. Dates are normalised through GetFormatedDateTimeString, tags are flattened
 * into one pipe-terminated string, and the teacher-availability flag decides the resource type.
 * Parsing the system date also updates the shared _strSysDate field as a side effect.
 */
using System;
using System.Web;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using evranex.com.utils;
using evranex.com.magic.vo;
using evranex.com.magic.config;
using evranex.com.magic.enums;
using System.Runtime.Serialization.Json;
using System.Net.Security;

namespace evranex.com.magic.model {
    public partial class ServiceManager {
        /// <summary>
        /// Callers must handle a null return, which signals a record that cannot be turned into a
        /// usable product.
        /// </summary>
        private Product GetProductMetadata(dynamic data, bool bUpdateKey) {
            string str = string.Empty;
            Product product = new Product();
            // The product ID is the one mandatory field; without it nothing else is read.
            str = data.productId;
            if (string.IsNullOrEmpty(str)) {
                return null;
            }
            else {
                product.ID = str;
                str = data.title;
                product.Name = string.IsNullOrEmpty(str) ? string.Empty : str;
                str = data.author;
                product.Author = string.IsNullOrEmpty(str) ? string.Empty : str;
                // Missing thumbnail dimensions fall back to 0 rather than leaving the dynamic null
                // in place.
                product.ThumbnailHeight = data.thumbnailImgHgt != null ? data.thumbnailImgHgt : 0;
                product.ThumbnailWidth = data.thumbnailImgWdt != null ? data.thumbnailImgWdt : 0;
                str = data.description;
                product.Description = string.IsNullOrEmpty(str) ? string.Empty : str;
                str = data.isbn10;
                product.ISBN10 = string.IsNullOrEmpty(str) ? string.Empty : str;
                str = data.isbn13;
                product.ISBN13 = string.IsNullOrEmpty(str) ? string.Empty : str;
                str = data.readingLevel;
                product.ReadingLevel = string.IsNullOrEmpty(str) ? string.Empty : str;
                // The device identifier is the machine's MAC address, and the same value is later
                // passed into the download path.
                product.UDID = Network.MACAddress;
                // Only the raw Value of the JSON token is taken, so a missing downloadPath becomes
                // an empty string for the checks below.
                str = data.downloadPath != null ? data.downloadPath.Value : string.Empty;
                // Social-link products carry no downloadable file, so they skip URL validation and
                // keep an empty server path.
                if (product.Type == ProductType.SocialLink || product.Type == ProductType.SocialLinkImage || product.Type == ProductType.SocialLinkVideo) {
                    product.ProductServerPath = string.Empty;
                }
                else if (string.IsNullOrEmpty(str) || !CommonUtil.IsValidUrl(str)) {
                    return null;
                }
                else {
                    // The server path combines the product ID, the device MAC and the raw URL with
                    // the configured app, device type, tenant and download settings.
                    product.ProductServerPath = string.IsNullOrEmpty(data.downloadPath.Value) ? string.Empty : CreateProductDownloadPath(product.ID, Network.MACAddress, data.downloadPath.Value, Config.AppID, Config.DeviceType, Config.Tenant, Config.DownloadPath);
                }


                str = data.renderMetadata;
                product.RenderMetadata = string.IsNullOrEmpty(str) ? string.Empty : str;
                DateTime result;
                // Each date is converted only when present, so an absent date leaves that Product
                // property at its initial value.
                if (data.sysDate != null) {
                    result = data.sysDate;
                    product.SysDate = string.IsNullOrEmpty(result.ToString()) ? string.Empty : GetFormatedDateTimeString(result);
                    // The formatted system date is also stored on the manager, overwriting
                    // whatever an earlier record left there.
                    _strSysDate = product.SysDate;
                }
                if (data.subStartDate != null) {
                    result = data.subStartDate;
                    product.SubStartDate = string.IsNullOrEmpty(result.ToString()) ? string.Empty : GetFormatedDateTimeString(result);
                }
                if (data.subExpiryDate != null) {
                    result = data.subExpiryDate;
                    product.SubExpiryDate = string.IsNullOrEmpty(result.ToString()) ? string.Empty : GetFormatedDateTimeString(result);
                }
                str = data.contentAesKey;
                product.Key = (!string.IsNullOrEmpty(str) ? str : string.Empty);
                str = data.contentVersion;
                str = string.IsNullOrEmpty(str) ? string.Empty : str;
                product.Version = str;
                string strKeyWords = string.Empty;
                // Presence is tested on the serialized text of the record, and then each tag has
                // CRLF removed and gets a trailing pipe, so tags "a" and "b" give "a|b|".
                if (data.ToString().Contains("listTagName")) {
                    foreach (dynamic obj in data.listTagName) {
                        string strTag = obj.Value.ToString();
                        strKeyWords = strKeyWords + strTag.Replace("\r\n", "") + "|";
                    }
                }
                product.KeyWords = string.IsNullOrEmpty(strKeyWords) ? string.Empty : strKeyWords;

                str = data.readerThemeId;
                // Theme ID and version default to the string "0", not to an empty string like most
                // other fields.
                product.ReaderThemeID = string.IsNullOrEmpty(str) ? "0" : str;

                str = data.readerThemeVersion;
                product.ReaderThemeVersion = string.IsNullOrEmpty(str) ? "0" : str;

                str = data.isAvlToTeachers;

                // Only "1" or a case-insensitive "true" marks the product premium; for example
                // "True" gives premium, while "0", "yes" or a missing value all give free.
                if (string.IsNullOrEmpty(str)) {
                    product.ResourceType = ResourceType.free;
                }
                else if (str.Equals("1") || str.ToLower().Equals("true")) {
                    product.ResourceType = ResourceType.premium;
                }
                else {
                    product.ResourceType = ResourceType.free;
                }
                str = data.thumbnailVersion;
                product.ThumbnailVersion = string.IsNullOrEmpty(str) ? "0" : str;
                // Products built here are always leaf items at the root, never folders.
                product.Folder = false;
                product.Parent = "";
                product.Favourite = IsFavourite(data);
                product.Assigned = IsAssigned(data);
                // Each optional field is copied only after HasJsonProperty confirms the key
                // exists, otherwise it defaults to an empty string.
                product.Genre = HasJsonProperty(data, "genreNames") ? GetGenreNames(data) : string.Empty;
                product.LexileLevel = HasJsonProperty(data, "readingLevel") ? data.readingLevel : string.Empty;
                product.DraReadingLevel = HasJsonProperty(data, "draLevelDisplayName") ? data.draLevelDisplayName : string.Empty;
                product.GuidedReadingLevel = HasJsonProperty(data, "guidedReadingLevelTitle") ? data.guidedReadingLevelTitle : string.Empty;
                product.Language = HasJsonProperty(data, "languageTitle") ? data.languageTitle : string.Empty;
                product.GradeFrom = HasJsonProperty(data, "gradeFromName") ? data.gradeFromName : string.Empty;
                product.GradeTo = HasJsonProperty(data, "gradeToName") ? data.gradeToName : string.Empty;
                product.GradeLevel = HasJsonProperty(data, "gradeLevel") ? data.gradeLevel : string.Empty;
                product.BookType = HasJsonProperty(data, "bookType") ? data.bookType : string.Empty;
                product.Publisher = HasJsonProperty(data, "publisherTitle") ? data.publisherTitle : string.Empty;
                product.ReadingEarly = HasJsonProperty(data, "readingEarly") ? data.readingEarly : string.Empty;
                product.TCMReadingLevel = HasJsonProperty(data, "tcmReadingLevel") ? data.tcmReadingLevel : string.Empty;
                product.Subject = HasJsonProperty(data, "subject") ? data.subject : string.Empty;
                product.Subject2 = HasJsonProperty(data, "subject2") ? data.subject2 : string.Empty;
                product.AgeFrom = HasJsonProperty(data, "ageFrom") ? data.ageFrom : string.Empty;
                product.AgeTo = HasJsonProperty(data, "ageTo") ? data.ageTo : string.Empty;
            }
            return product;
        }
    }
}
