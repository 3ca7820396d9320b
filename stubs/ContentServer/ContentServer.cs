// Stand-in for the EvraNex content server: an HttpListener on 127.0.0.1 that answers the paths of Config's URL
// templates from its records (one data file) and from what each request carries.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace evranex.stubs.server
{
    public class ContentServer
    {
        #region Fields

        private readonly Answers _objAnswers;
        private HttpListener _objListener;

        #endregion

        #region Properties

        /// <summary>The records, which tests may edit (under lock(Records)); POSTs add what they keep.</summary>
        public JObject Records { get; }

        /// <summary>Every request received, in order: (path+query, body). Read it under lock(Requests).</summary>
        public List<KeyValuePair<string, string>> Requests { get; } = new List<KeyValuePair<string, string>>();

        #endregion

        #region Public methods

        public ContentServer(string strDataFile)
        {
            using (JsonTextReader objReader = new JsonTextReader(File.OpenText(strDataFile)) { DateParseHandling = DateParseHandling.None })
            {
                Records = JObject.Load(objReader);
            }
            _objAnswers = new Answers(Records);
        }

        /// <summary>Listens on iPort (0: a free port); returns the base URL "http://127.0.0.1:PORT/".</summary>
        public string Start(int iPort)
        {
            if (iPort == 0)
            {
                TcpListener objProbe = new TcpListener(IPAddress.Loopback, 0);
                objProbe.Start();
                iPort = ((IPEndPoint)objProbe.LocalEndpoint).Port;
                objProbe.Stop();
            }
            string strBase = "http://127.0.0.1:" + iPort + "/";
            HttpListener objListener = _objListener = new HttpListener();
            objListener.Prefixes.Add(strBase);
            objListener.Start();
            new Thread(() =>
            {
                while (objListener.IsListening)
                {
                    HttpListenerContext objContext = null;
                    try { Answer(objContext = objListener.GetContext(), strBase); }
                    catch (Exception ex) when (objContext != null)
                    {
                        Console.Error.WriteLine(ex.Message);
                        try { objContext.Response.StatusCode = 500; objContext.Response.Close(); }
                        catch (Exception) { }
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
            return strBase;
        }

        public void Stop()
        {
            _objListener?.Stop();
            _objListener?.Close();
            _objAnswers.Uploads.Clear();
        }

        #endregion

        #region Private methods

        /// <summary>Answers one request (one at a time, in the order they come): JSON, bytes, or 404; always with Content-Length.</summary>
        private void Answer(HttpListenerContext objContext, string strBase)
        {
            MemoryStream objBody = new MemoryStream();
            objContext.Request.InputStream.CopyTo(objBody);
            string[] arrUrl = (objContext.Request.RawUrl + "?").Split(new[] { '?' }, 2);
            string strPath = Regex.Replace(arrUrl[0], "/+", "/").Trim('/');
            string strQuery = arrUrl[1].TrimEnd('?');
            Call objCall = new Call(strPath, HttpUtility.ParseQueryString(strQuery), objBody.ToArray(), objContext.Request.ContentType, strBase);
            lock (Requests)
            {
                Requests.Add(new KeyValuePair<string, string>(strQuery.Length == 0 ? strPath : strPath + "?" + strQuery, objCall.Body));
            }

            object objAnswer = null;
            Func<Call, object> fnAnswer;
            lock (Records)
            {
                if (_objAnswers.Routes.TryGetValue(strPath, out fnAnswer) || _objAnswers.Routes.TryGetValue(strPath.Split('/')[0] + "/", out fnAnswer))
                {
                    objAnswer = fnAnswer(objCall);
                }
            }

            byte[] bOut = objAnswer as byte[] ?? Encoding.UTF8.GetBytes(objAnswer == null ? "" : ((JToken)objAnswer).ToString(Formatting.None));
            HttpListenerResponse objResponse = objContext.Response;
            objResponse.KeepAlive = false;
            objResponse.StatusCode = objAnswer == null ? 404 : 200;
            objResponse.ContentType = objAnswer is JToken ? "application/json" : bOut.Length > 0 && bOut[0] == 0x89 ? "image/png" : "application/octet-stream";
            objResponse.ContentLength64 = bOut.Length;
            objResponse.OutputStream.Write(bOut, 0, bOut.Length);
            objResponse.Close();
        }

        #endregion
    }
}
