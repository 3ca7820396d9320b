/*
 * An ID, a data string and an additional info string.
 */
namespace evranex.com.magic.vo
{
    public class TinCanTransaction
    {
        public string ID { get; set; }
        public string Data { get; set; }
        public string AdditionalInfo { get; set; }
    }
}
