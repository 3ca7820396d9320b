/*
 * Tenant and school version strings plus urls; CommonUtil keeps one instance statically.
 */
namespace evranex.com.magic.vo
{
    public class WhiteListURLVO
    {
        public string tenantVersion { get; set; }
        public string schoolVersion { get; set; }
        public string urls { get; set; }
    }
}
