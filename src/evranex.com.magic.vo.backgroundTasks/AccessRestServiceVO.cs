/*
 * A REST call's URL, parameter string and content type.
 */
namespace evranex.com.magic.vo.backgroundTasks
{
    public class AccessRestServiceVO
    {
        public string URL { get; set; }
        public string Params { get; set; }
        public string ContentType { get; set; }
    }
}
