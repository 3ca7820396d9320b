/*
 * A single product ID string.
 */
namespace evranex.com.magic.vo
{
    public class PurchasedProducts
    {
        public string ID { get; set; }
    }
}
