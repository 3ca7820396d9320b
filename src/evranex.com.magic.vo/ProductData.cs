/*
 * One stored product data record: transaction, login and product IDs, page number, data type and
 * payload, dates, an action, and an IsDirty flag kept as a string rather than a bool.
 */
namespace evranex.com.magic.vo
{
    public class ProductData
    {
        public string TransactionID { get; set; }
        public string LoginID { get; set; }
        public string ProductID { get; set; }
        public string PageNum { get; set; }
        public string DataType { get; set; }
        public string Data { get; set; }
        public string CreatedData { get; set; }
        public string LastModifiedDate { get; set; }
        public string Action { get; set; }
        public string IsDirty { get; set; }
    }
}
