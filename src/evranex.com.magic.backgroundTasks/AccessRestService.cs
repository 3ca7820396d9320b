namespace evranex.com.magic.backgroundTasks {
    using evranex.com.magic.config;
    using evranex.com.magic.enums;
    using evranex.com.magic.vo;
    using evranex.com.magic.vo.backgroundTasks;
    using evranex.com.utils;
    using Newtonsoft.Json;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Net;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;



    public class AccessRestService {

        // request time out.
        private const int TIMEOUT = 180000;
        private HTTPRequestMethods _requestMethod;
        private dynamic _dynObj;

        // protected service data variables.
        protected AccessRestServiceVO _objData;
        protected Delegate _onCompleteHandler;

        // constructor
        public AccessRestService(HTTPRequestMethods requestMethod) {
            _requestMethod = requestMethod;
        }

        /**
         * Start the worker task to call the web methods.
         * 
         * parameters:
         * 
         *  objData : model of type AccessRestServiceVO.
         *  onCompleteHandler : the delegate method to execute after the sevice request execution is conmpleted.
         *  
         * return:
         *  void
         * 
         */
        public void StartTask(AccessRestServiceVO objData, Delegate onCompleteHandler) {

            _dynObj = null; // ready for next call.

            BackgroundTaskVO<AccessRestServiceVO> bgVO = new BackgroundTaskVO<AccessRestServiceVO>();
            bgVO.Data = objData;
            bgVO.CompleteHandler = onCompleteHandler;

            BackgroundWorker backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += new DoWorkEventHandler(DoWork);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnExecutionComplete);
            backgroundWorker.RunWorkerAsync(bgVO);
        }

        /**
         * The worker call hanlder method.
         * Start the real execution on calling the REST WEB API.
         * 
         * parameters.
         *  sender : object of Background worker.
         *  e : event arguments.
         * 
         * return.
         *  void
         */
        private void DoWork(object sender, DoWorkEventArgs e) {

            // store the passed data & event handler method
            _objData = ((BackgroundTaskVO<AccessRestServiceVO>)e.Argument).Data;
            _onCompleteHandler = ((BackgroundTaskVO<AccessRestServiceVO>)e.Argument).CompleteHandler;

            // Access the web service asynchrounosly.
            BackgroundWorker worker = (BackgroundWorker)sender;
            Execute(worker, e);
        }

        /**
         * Call the Request based on the request method type.
         * 
         * parameters:
         * 
         *  worker: the background worker object. of type BackgroundWorker.
         *  e : event argument of type DoWorkEventArgs.
         * 
         * return :
         * 
         *  void
         * 
         * */
        protected void Execute(BackgroundWorker worker, DoWorkEventArgs e) {
            try {
                // Calling webservice with HTTP GET method.
                if (_requestMethod == HTTPRequestMethods.GET) {

                    // Call REST service with  Get request
                    this.CallServiceWithGetMethod();

                }
                else {
                    this.CallServiceWithPostMethod();

                }
            }
            catch (Exception) {
                _dynObj = string.Empty;

            }
        }

        /**
         * Perform the Http GET Request call on the specified Rest service.
         * 
         * parameter:
         * 
         *  void.
         * 
         * return:
         * 
         *  void.
         * 
         */
        private void CallServiceWithGetMethod() {


            // Get the expected response ContentType.
            string contentType = _objData.ContentType;

            // Inject the Policy Check for SSL Authentication call
            ServicePointManager.ServerCertificateValidationCallback =
                    new RemoteCertificateValidationCallback(this.ValidateServerCertificate);


            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_objData.URL);
            request.Method = "GET";  // Assigning http methode as Get / POST.
            if (contentType != null) {
                request.ContentType = contentType; // Content type. 
            }

            // Call the server explicitly with HTTP version 1.1 and without keep-alive.
            request.ProtocolVersion = HttpVersion.Version11;

            request.Timeout = TIMEOUT;
            request.KeepAlive = false;

            // OPTIMIZE GET
            request.ServicePoint.Expect100Continue = false;

            // Get the response stream.
            WebResponse res = request.GetResponse();
            System.IO.Stream resStream = res.GetResponseStream();

            // Stream reader to read the entire response.
            StreamReader resReader = new StreamReader(resStream);

            // Read to end of content data.
            string sResponse = resReader.ReadToEnd();
            res.Close();


            // Name-Value pair content with ContentType :: "application/x-www-form-urlencoded"
            // JSON responses with ContentType :: "application/json"
            if (contentType == "application/json") {
                // Convert JSON to  dynamic object
                _dynObj = JsonConvert.DeserializeObject(sResponse);
            }
            else {
                // else leave it as string.
                _dynObj = sResponse;
            }
        }

        /**
         * Perform the Http POST Request call on the specified Rest service.
         * 
         * parameter:
         * 
         *  void.
         * 
         * return:
         * 
         *  void.
         * 
         */
        private void CallServiceWithPostMethod() {

            // get encoded valid of request parameters string.
            string reqData = _objData.Params;
            byte[] inputData = System.Text.UTF8Encoding.UTF8.GetBytes(reqData);

            // Inject the Policy Check for SSL Authentication call
            ServicePointManager.ServerCertificateValidationCallback =
                    new RemoteCertificateValidationCallback(this.ValidateServerCertificate);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_objData.URL);
            request.Timeout = TIMEOUT;
            request.Method = "POST";
            request.ContentType = "application/json";

            // writing post data into stream.
            Stream reqStream = request.GetRequestStream();
            reqStream.Write(inputData, 0, inputData.Length);
            reqStream.Close();

            //Get Response Using POST Method
            WebResponse webResponse = request.GetResponse();

            StreamReader streamContentReader = new StreamReader(webResponse.GetResponseStream());
            string responseBody = streamContentReader.ReadToEnd();
            webResponse.Close();

            // Convert JSON to dynamic object
            _dynObj = JsonConvert.DeserializeObject(responseBody);
        }

        /**
         * Validate the server certification.
         * 
         * parameter:
         *  sender : the sender object.
         *  certification : the certificate object. of type X509Certificate.
         *  chain : Represents a X.509 chain. of type X509Chain.
         *  sslPolicyErrors : the SSL policy errors object. of type SslPolicyErrors.
         *  
         * return :
         *    bool. true or false.
         */
        private bool ValidateServerCertificate(object sender, X509Certificate certification, X509Chain chain, SslPolicyErrors sslPolicyErrors) {
            // true - allow the service call only when the certificate is valid.

            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /**
         * Invoked on complete execution. the call response method will be invoked from this method.
         * 
         * parameters:
         * 
         *  sender : object of sender
         *  e : Event arguments of type RunWorkerCompletedEventArgs.
         *  
         *  return..
         *  
         *  void.
         */
        private void OnExecutionComplete(object sender, RunWorkerCompletedEventArgs e) {
            try {

                // call the component method
                object[] parameters = { _dynObj };

                _onCompleteHandler.DynamicInvoke(parameters);


                // Clean the instances.
                BackgroundWorker backgroundWorker = (BackgroundWorker)sender;
                backgroundWorker.DoWork -= new DoWorkEventHandler(DoWork);
                backgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(OnExecutionComplete);
                backgroundWorker.Dispose();
            }
            catch (Exception ex) {
                HandleException.ExceptionLogging(Config.LogFile, "BackgroundTask ==> onExecutionComplete()" + ex.Message, ex.StackTrace, Config.WriteLog);

            }
            finally {
                // clean
                _objData = null;

                _onCompleteHandler = null;

            }
        }

    }
}
