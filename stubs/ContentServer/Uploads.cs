// Stand-in for the EvraNex content server's file upload (FileUploader): keeps each posted file in a temp folder
// and serves it back at <base>uploads/<name>.
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace evranex.stubs.server
{
    public class Uploads
    {
        #region Fields

        private readonly string _strFolder = Path.Combine(Path.GetTempPath(), "evranex-uploads-" + Guid.NewGuid().ToString("N"));

        #endregion

        #region Public methods

        /// <summary>
        /// Keeps the file of a multipart POST (WebClient.UploadFile; else the whole body) under its name:
        /// {"object":{"code":200,"fileURL":"<base>uploads/<name>"}}.
        /// </summary>
        public object Keep(Call objCall)
        {
            byte[] bFile = objCall.Bytes;
            string strName = "upload.bin";
            Match objBoundary = Regex.Match(objCall.ContentType, "boundary=\"?([^\";]+)");
            if (objBoundary.Success)
            {
                Encoding objLatin1 = Encoding.GetEncoding("ISO-8859-1");
                string strBody = objLatin1.GetString(bFile);
                string strBoundary = "--" + objBoundary.Groups[1].Value;
                int iPart = strBody.IndexOf(strBoundary, StringComparison.Ordinal);
                int iData = strBody.IndexOf("\r\n\r\n", iPart, StringComparison.Ordinal) + 4;
                int iEnd = strBody.IndexOf("\r\n" + strBoundary, iData, StringComparison.Ordinal);
                Match objName = Regex.Match(strBody.Substring(iPart, iData - iPart), "filename=\"([^\"]*)\"");
                if (objName.Success && objName.Groups[1].Value.Length > 0)
                {
                    strName = objName.Groups[1].Value;
                }
                bFile = objLatin1.GetBytes(strBody.Substring(iData, iEnd - iData));
            }
            strName = Path.GetFileName(strName.Replace('\\', '/'));
            Directory.CreateDirectory(_strFolder);
            File.WriteAllBytes(Path.Combine(_strFolder, strName), bFile);
            return Answers.Wrap(new { code = 200, fileURL = objCall.Base + "uploads/" + Uri.EscapeDataString(strName) });
        }

        /// <summary>The bytes kept for uploads/<name>, or null (404).</summary>
        public object Serve(Call objCall)
        {
            string strFile = Path.Combine(_strFolder, Path.GetFileName(Uri.UnescapeDataString(objCall.Path.Substring("uploads/".Length))));
            return File.Exists(strFile) ? File.ReadAllBytes(strFile) : null;
        }

        /// <summary>Deletes the kept files.</summary>
        public void Clear()
        {
            if (Directory.Exists(_strFolder))
            {
                Directory.Delete(_strFolder, true);
            }
        }

        #endregion
    }
}
