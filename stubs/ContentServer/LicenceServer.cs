// Stand-in for the licence server that the EvraNex content server puts behind product activation
// (TeacherProductActivationURL): it always refuses.
using Newtonsoft.Json.Linq;

namespace evranex.stubs.server
{
    public static class LicenceServer
    {
        #region Public methods

        /// <summary>
        /// {"licensingSrvRes":{"code","message"}} with the refusal of the records' "licence" (1104 when they hold none);
        /// a code of 200 is never answered.
        /// </summary>
        public static object Activate(JObject objRecords)
        {
            JToken objLicence = objRecords["licence"];
            int iCode = (int?)objLicence?["code"] ?? 1104;
            return new JObject
            {
                ["licensingSrvRes"] = JObject.FromObject(new { code = iCode == 200 ? 1104 : iCode, message = (string)objLicence?["message"] ?? "No licence available" })
            };
        }

        #endregion
    }
}
