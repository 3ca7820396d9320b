/*
 * Serializes a white-list value object to JSON and writes it to the configured white-list path,
 * creating the resource directory first if it is missing and replacing any earlier file.
 */
using System;
using evranex.com.magic.vo;
using evranex.com.magic.config;

namespace evranex.com.magic.model
{
    public partial class ServiceManager
    {
        public void CreateUpdatedWhiteListURLFile(WhiteListURLVO whiteListURLVO)
        {
            try
            {
                // Nothing is written unless the object and its tenantVersion, schoolVersion and
                // urls strings are all non-empty, so incomplete input leaves any existing file
                // untouched.
                if (whiteListURLVO != null && !string.IsNullOrEmpty(whiteListURLVO.tenantVersion) && !string.IsNullOrEmpty(whiteListURLVO.schoolVersion) && !string.IsNullOrEmpty(whiteListURLVO.urls))
                {
                    if (!System.IO.Directory.Exists(Config.UserResourcePath))
                        System.IO.Directory.CreateDirectory(Config.UserResourcePath);

                    string whiteListJson = Newtonsoft.Json.JsonConvert.SerializeObject(whiteListURLVO);
                    if (!string.IsNullOrEmpty(whiteListJson))
                    {
                        if (System.IO.File.Exists(Config.WhiteListPath))
                            System.IO.File.Delete(Config.WhiteListPath);
                        System.IO.File.WriteAllText(Config.WhiteListPath, whiteListJson);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from directory, file or serialization calls are only logged, so callers
                // get no signal that the file was not updated.
                evranex.com.utils.HandleException.ExceptionLogging(Config.LogFile, "ServiceManager ==> CreateUpdatedWhiteListURLFile() ::: " + ex.Message, string.Empty, Config.WriteLog);
            }
        }
    }
}
