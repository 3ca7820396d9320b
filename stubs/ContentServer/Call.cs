// Stand-in for the EvraNex content server: one request as its answers read it.
using System.Collections.Specialized;
using System.Text;
using Newtonsoft.Json.Linq;

namespace evranex.stubs.server
{
    public class Call
    {
        #region Properties

        /// <summary>Path without the query, leading slashes stripped and "//" taken as "/".</summary>
        public string Path { get; }
        public NameValueCollection Query { get; }
        public byte[] Bytes { get; }
        public string Body { get; }
        public string ContentType { get; }
        /// <summary>The server's base URL, ending in "/".</summary>
        public string Base { get; }

        /// <summary>The posted body as JSON, or null when it is none.</summary>
        public JToken Json
        {
            get
            {
                try { return string.IsNullOrWhiteSpace(Body) ? null : JToken.Parse(Body); }
                catch { return null; }
            }
        }

        public string this[string strName] { get { return Query[strName]; } }

        #endregion

        public Call(string strPath, NameValueCollection objQuery, byte[] bBody, string strContentType, string strBase)
        {
            Path = strPath;
            Query = objQuery;
            Bytes = bBody;
            Body = Encoding.UTF8.GetString(bBody);
            ContentType = strContentType ?? string.Empty;
            Base = strBase;
        }
    }
}
