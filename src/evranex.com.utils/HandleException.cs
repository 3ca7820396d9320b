using System;
using System.IO;

namespace evranex.com.utils
{
    /// <summary>
    /// Writes the back end's errors to its log file.
    /// </summary>
    public static class HandleException
    {
        private static readonly object _objLock = new object();

        public static void ExceptionLogging(string strLogFile, string strMessage, string strStackTrace, bool bWriteLog)
        {
            if (!bWriteLog || string.IsNullOrEmpty(strLogFile))
            {
                return;
            }
            try
            {
                lock (_objLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(strLogFile));
                    File.AppendAllText(strLogFile, CommonUtil.GetCurrentDateTime() + " " + strMessage + Environment.NewLine + strStackTrace + Environment.NewLine);
                }
            }
            catch
            {
            }
        }
    }
}
