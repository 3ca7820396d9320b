/*
 * A flat record of everything kept about one product: identity and type, thumbnails and paths,
 * download state and dates, shelf flags and descriptive metadata. It holds no logic. Any value not
 * set stays at its default: null for strings and the filter list, false for flags, zero for
 * numbers, and the zero member for enums.
 */
using System.Collections.Generic;
using evranex.com.magic.enums;

namespace evranex.com.magic.vo
{
    public class Product
    {
        #region Identity and type

        public string ID { get; set; }
        public string Name { get; set; }
        public string Author { get; set; }
        public string Description { get; set; }
        public string ISBN10 { get; set; }
        public string ISBN13 { get; set; }
        public string UDID { get; set; }
        public ProductType Type { get; set; }
        /// <summary>
        /// Defaults to NONE, the zero member of ResourceType, until set.
        /// </summary>
        public ResourceType ResourceType { get; set; }
        /// <summary>
        /// Defaults to UPDATE_NORMAL, the zero member, when it is not assigned.
        /// </summary>
        public ContentUpdateType UpdateType { get; set; }
        public string LaunchToolId { get; set; }
        public string LaunchToolType { get; set; }
        public string Key { get; set; }
        public string Version { get; set; }
        public string KeyWords { get; set; }
        public string ProductOrder { get; set; }
        public string ReaderThemeID { get; set; }
        public string ReaderThemeVersion { get; set; }
        public string RenderMetadata { get; set; }
        /// <summary>
        /// Null until assigned. Each entry pairs a filter name with a range string.
        /// </summary>
        public List<ProductFilters> ListProductFilters { get; set; }

        #endregion

        #region Thumbnails and paths

        public string ListImagePath { get; set; }
        public string GridImagePath { get; set; }
        public int ThumbnailHeight { get; set; }
        public int ThumbnailWidth { get; set; }
        /// <summary>
        /// A string here, while MyResource.thumbnailVersion is an int.
        /// </summary>
        public string ThumbnailVersion { get; set; }
        public string ProductServerPath { get; set; }
        public string ProductPath { get; set; }

        #endregion

        #region Download and dates

        public bool IsDownloaded { get; set; }
        public bool IsProductExtracted { get; set; }
        /// <summary>
        /// DownloadedSize, TotalSize and DownloadedPercentage are separate fields; the percentage
        /// is not worked out from the sizes here, so 25 of 100 must be stored as 25 by whoever sets
        /// it.
        /// </summary>
        public double DownloadedSize { get; set; }
        public double TotalSize { get; set; }
        public int DownloadedPercentage { get; set; }
        public bool OptionalUpdate { get; set; }
        public bool ForceUpdate { get; set; }
        /// <summary>
        /// These dates are plain strings; no format is checked here.
        /// </summary>
        public string ModifiedDate { get; set; }
        public string SysDate { get; set; }
        public string SubStartDate { get; set; }
        public string SubExpiryDate { get; set; }

        #endregion

        #region Shelf flags

        public bool ShowReadingLevelInfo { get; set; }
        public bool ProductMenuVisibility { get; set; }
        public bool PssUpdatePswdVisibility { get; set; }
        public bool BookInfoAnalyticsVisbility { get; set; }
        public bool IsArchivable { get; set; }
        public bool ManageSessionData { get; set; }
        public bool CollectionChangable { get; set; }
        /// <summary>
        /// Folder is a flag and Parent a string, the same types as in MyResource.
        /// </summary>
        public bool Folder { get; set; }
        public string Parent { get; set; }
        public bool Favourite { get; set; }
        public bool Assigned { get; set; }

        #endregion

        #region Metadata

        /// <summary>
        /// All metadata, including the grade and age bounds, are strings, so comparing ranges needs
        /// parsing first.
        /// </summary>
        public string ReadingLevel { get; set; }
        public string Subject { get; set; }
        public string Subject2 { get; set; }
        public string Genre { get; set; }
        public string LexileLevel { get; set; }
        public string DraReadingLevel { get; set; }
        public string GuidedReadingLevel { get; set; }
        public string TCMReadingLevel { get; set; }
        public string Language { get; set; }
        public string GradeFrom { get; set; }
        public string GradeTo { get; set; }
        public string GradeLevel { get; set; }
        public string BookType { get; set; }
        public string Publisher { get; set; }
        public string ReadingEarly { get; set; }
        public string AgeFrom { get; set; }
        public string AgeTo { get; set; }

        #endregion
    }
}
