/*
 * One resource item, with lowercase property names.
 */
using Newtonsoft.Json.Linq;

namespace evranex.com.magic.vo
{
    public class MyResource
    {
        public string productId { get; set; }
        public string productType { get; set; }
        public string title { get; set; }
        public string thumnailImage { get; set; }
        public string cartImage { get; set; }
        public string coverImage { get; set; }
        /// <summary>
        /// An int here, whereas Product.ThumbnailVersion is a string, so moving values between them
        /// needs a conversion.
        /// </summary>
        public int thumbnailVersion { get; set; }
        public string parent { get; set; }
        public bool folder { get; set; }
        /// <summary>
        /// Newtonsoft's JArray, so the filter list stays as untyped JSON rather than typed objects.
        /// </summary>
        public JArray filterList { get; set; }
        public string downloadPath { get; set; }
        public string contentAesKey { get; set; }
        public string contentVersion { get; set; }
        public bool forceUpdate { get; set; }
        public string createdBy { get; set; }
        public string lastModified { get; set; }
    }
}
