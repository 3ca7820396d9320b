/*
 * Uploads one local file to a URL with WebClient and reports the outcome through the
 * UploadComplete or UploadError events. Upload starts an asynchronous transfer, and
 * OnUploadFileCompleted later parses the server's JSON reply. A reply is a success if it carries a
 * fileURL, which is stored in ServerFilePath, or a code of 200. A cancelled upload raises neither
 * event.
 */
using System;
using System.Collections;
using System.Text;
using System.Net;
using Newtonsoft.Json;
using evranex.com.utils;
using evranex.com.magic.config;

namespace evranex.com.magic.model
{
	public class FileUploader
	{
		public event EventHandler UploadComplete;
		public event EventHandler UploadError;

		public string URL { get; private set; }
		public string FilePath { get; private set; }
		public string ServerFilePath { get; private set; }
		public string ContentType { get; private set; }
		public Hashtable Data { get; private set; }
		public string Key { get; private set; }

		/// <summary>
		/// Replaced on each Upload call, so Cancel and the completion handler act on the most
		/// recent transfer.
		/// </summary>
		private WebClient _objClient;

		public FileUploader(string strURL, string strFilePath, string strContentType, Hashtable objData, string strKey = "")
		{
			URL = strURL;
			Key = strKey;
			Data = objData;
			FilePath = strFilePath;
			ContentType = strContentType;
		}

		public void Upload()
		{
			// Cleared first so that a failed or cancelled run does not expose the path from an
			// earlier upload.
			ServerFilePath = null;

			try
			{
				_objClient = new WebClient();

				_objClient.UploadFileCompleted += new UploadFileCompletedEventHandler(OnUploadFileCompleted);
				if (ContentType != null) {
					_objClient.Headers.Add("Content-Type", ContentType);
				}
				_objClient.UploadFileAsync(new Uri(URL), FilePath);
			}
			catch (Exception e)
			{
				HandleException.ExceptionLogging(
					Config.LogFile,
					"FileUploader Upload() :: " + e.Message,
					e.StackTrace,
					Config.WriteLog
				);

				ThrowUploadErrorEvent();
			}
		}

		/// <summary>
		/// Requires a prior Upload call, because the client is only created there.
		/// </summary>
		public void Cancel()
		{
			_objClient.CancelAsync();
		}

		private void OnUploadFileCompleted(object sender, UploadFileCompletedEventArgs e)
		{
			// Detaching works even with a new delegate instance, since delegates compare equal by
			// target and method.
			_objClient.UploadFileCompleted -= new UploadFileCompletedEventHandler(OnUploadFileCompleted);

			if (!e.Cancelled)
			{
				try
				{
					// Encoding for handling special characters (e.g. smart quotes)
					string result = Encoding.UTF8.GetString(e.Result);

					// Because object is a C# keyword, the wrapper key is renamed so it can be read
					// as a dynamic member. For example, {"object":{"fileURL":"a"}} becomes
					// {"JSONobject":{...}} and unwraps to the inner object, giving ServerFilePath
					// "a".
					result = result.Contains("{\"object\"") ?
						result.Replace("{\"object\"", "{\"JSONobject\"") : result;

					dynamic json = JsonConvert.DeserializeObject(result);

					json = result.Contains("{\"JSONobject\"") ?
						json.JSONobject : json;

					// fileURL is checked before code, so a reply with both counts as a success and
					// records the path.
					if (json.fileURL != null) {

						ServerFilePath = json.fileURL;

						if (UploadComplete != null)
						{
							UploadComplete(this, new EventArgs());
						}
					} else if (json.code == 200) {
						if (UploadComplete != null)
						{
							UploadComplete(this, new EventArgs());
						}
					} else if (e.Error != null || json.code != 200) {
						ThrowUploadErrorEvent();
					}
				}
				catch (Exception ex)
				{
					HandleException.ExceptionLogging(
						Config.LogFile,
						"FileUploader OnUploadFileCompleted() :: " + ex.Message,
						ex.StackTrace,
						Config.WriteLog
					);

					ThrowUploadErrorEvent();
				}
			}
		}

		private void ThrowUploadErrorEvent()
		{
			if (UploadError != null)
			{
				UploadError(this, new EventArgs());
			}
		}
	}
}
