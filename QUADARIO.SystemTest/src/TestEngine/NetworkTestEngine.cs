/*
 * Measures network performance by posting SOAP requests built from embedded XML templates and
 * timing the reply. Both tests resolve the URL through GetUrl and get a preconfigured
 * HttpWebRequest from GetTheRequest. Each fills one template element, a requested size for
 * download or a block of filler text for upload, then sends it and turns the elapsed milliseconds
 * into bits per second. The download test also serves as a latency probe, which TestLatency
 * repeats to keep the smallest positive reading. A missing URL, an expired wait and any exception
 * all produce -1.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.TestEngine
{
    public class NetworkTestEngine
    {
        private static NetworkTestEngine _instance;

        /// <summary>
        /// Created on first access and reused afterwards. The engine holds no per-test state,
        /// because each test builds its own request.
        /// </summary>
        public static NetworkTestEngine Instance => _instance ??= new NetworkTestEngine();

        /// <summary>
        /// Applies settings shared by both tests: HTTP/1.1 keep-alive, a cookie container, no
        /// 100-continue handshake, no Nagle delay, and 5000 ms Timeout and ReadWriteTimeout. Any
        /// exception is swallowed, so the caller can receive null when creation fails, or a request
        /// configured only up to the step that threw.
        /// </summary>
        private HttpWebRequest GetTheRequest(string url)
        {
            HttpWebRequest webRequest = null;
            try
            {
                webRequest = (HttpWebRequest)Internet.CreateWebRequest(url);
                webRequest.ProtocolVersion = HttpVersion.Version11;
                webRequest.KeepAlive = true;

                // This line has been added to avoid problem with Windows XP
                // the same trick is used by the browser to avoid cache problems when redirected
                if (webRequest.CookieContainer == null)
                {
                    webRequest.CookieContainer = new CookieContainer();
                }
                webRequest.CookieContainer.Add(new Uri(url), new Cookie("EIKON_USER_AGENT", ""));

                webRequest.ServicePoint.Expect100Continue = false;
                webRequest.ServicePoint.UseNagleAlgorithm = false;
                webRequest.ServicePoint.MaxIdleTime = 0;
                webRequest.ServicePoint.ConnectionLimit = 300;
                webRequest.Timeout = 5000;
                webRequest.ReadWriteTimeout = 5000;

                // Hack to have HttpBehaviour properly set for pooling
                // Note: For some reason should not set it to 2 in order to pass the request
                var sp = webRequest.ServicePoint;
                var prop = sp.GetType().GetProperty("HttpBehaviour", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                // If the non-public property is not found, prop is null and SetValue throws. The
                // empty catch then keeps the settings already applied.
                prop.SetValue(sp, (byte)0, null);
            }
            catch (Exception)
            {
            }

            return webRequest;
        }

        /// <summary>
        /// Asks the server for NbBytesToDownload bytes, which is inserted as text without parsing.
        /// Returns bits per second, or half the elapsed milliseconds when IsLatencyTest is set.
        /// Returns 0 when the measured time is 0 ms, and -1 when no URL resolves, the 30-second
        /// wait expires or anything throws.
        /// </summary>
        public int TestBandwidthForDownloading(string UrlType, string NbBytesToDownload, bool IsLatencyTest, string datacenter = null)
        {
            int BandWidth = 0;
            var url = string.Empty;
            if (!string.IsNullOrWhiteSpace(UrlType))
            {
               url = GetUrl(UrlType, datacenter);
            }
            
            if (string.IsNullOrWhiteSpace(url))
                return -1;

            string soapAction = SOAPACTION_RAS_ROOTURL + '/' + DOWNLOADBANDWITH_XPATH;

            // Create request
            HttpWebRequest webRequest;
            long bytesDownloaded = 0;

            try
            {             
                //Reads the xml request for download bandwidth test
                var xmlRequest = new XmlDocument();
                // If the embedded resource name does not match, GetManifestResourceStream returns
                // null and the StreamReader constructor throws, which ends in -1.
                using (var streamReader = new StreamReader(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("QUADARIO.SystemTest.Resources.DownloadNoiseString.xml")))
                {
                    var nsmgr = new XmlNamespaceManager(xmlRequest.NameTable);
                    nsmgr.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
                    nsmgr.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
                    nsmgr.AddNamespace("xsd", "http://www.w3.org/2001/XMLSchema");
                    nsmgr.AddNamespace("my", "http://www.calleria.com/RST/TSG/Service/RequestAnalyzerService/DownloadNoiseString");
                    nsmgr.AddNamespace("my1", "http://www.calleria.com/RST/TSG/Service/RequestAnalyzerService");

                    xmlRequest.LoadXml(streamReader.ReadToEnd());

                    //get the size element, change the value according to the number of bytes to download and save it
                    var element = xmlRequest.SelectSingleNode("/soap:Envelope/soap:Body/my1:DownloadNoiseString/my1:size", nsmgr);
                    element.InnerText = NbBytesToDownload;
                }
                
                webRequest = GetTheRequest(url);

                // Replaces the 5000 ms set in GetTheRequest. It bounds the synchronous
                // GetRequestStream call, while the response wait is capped separately by WaitOne
                // below.
                webRequest.Timeout = 10000;
                webRequest.ContentType = "text/xml; charset=utf-8";
                webRequest.Headers.Add("Cache-Control", "no-cache|no-transform");
                webRequest.Headers.Add("Pragma", "no-cache");

                webRequest.Headers.Add("SOAPAction", soapAction);
                webRequest.Method = "POST";

                try
                {
                    //save the modified xmlrequest
                    using (var reqStream = webRequest.GetRequestStream())
                    {
                        xmlRequest.Save(reqStream);
                    }

                     //Send the command and time it
                    var content = string.Empty;
                    // Timing starts after the body has been written, so it covers waiting for the
                    // response and reading the whole body.
                    System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
                    var rs = webRequest.BeginGetResponse(null, null);
                    bool success = rs.AsyncWaitHandle.WaitOne(30000);
                        
                    if (!success)
                    {
                        webRequest.Abort();
                        return -1;
                    }
                    using (var webResponse = webRequest.EndGetResponse(rs))
                    {
                        using (var sreader = new StreamReader(webResponse.GetResponseStream()))
                        {
                            content = sreader.ReadToEnd();
                        }

                        stopwatch.Stop();
                        // The byte count comes from the Content-Length header, not from the length
                        // of content. When the header is absent the property reports -1.
                        bytesDownloaded = webResponse.ContentLength;
                        var time = (int)stopwatch.ElapsedMilliseconds;
                        //division by zero ?
                        if (time != 0)
                        {
                            if (IsLatencyTest)
                            {
                                // Half the round-trip milliseconds, e.g. 84 ms gives 42. A
                                // reported length of 0 gives 0.
                                return (bytesDownloaded != 0) ? (time / 2) : 0; 
                            }
                            // Bits per ms, truncated, then scaled to bits per second. For example,
                            // 1,000,000 bytes in 800 ms gives 8,000,000 / 800 = 10,000, times 1000
                            // = 10,000,000. Because the division truncates first, every result is
                            // a multiple of 1000.
                            BandWidth = (int)((bytesDownloaded * 8) / (time)) * 1000;

                            return BandWidth;
                        }
                    }
                }
                catch (Exception)
                {
                    return -1;
                }                
            }
            catch (Exception)
            {
                return -1;
            }
            // Reached only when the elapsed time was 0 ms, so it returns 0.
            return BandWidth;
        }

        /// <summary>
        /// Sends NbBytesToUpload filler bytes and times the server's reply. Returns bits per second
        /// based on the whole serialized request body, 0 when the measured time is 0 ms, and -1
        /// when no URL resolves, the wait expires or anything throws.
        /// </summary>
        public int TestBandwidthForUploading(string UrlType, string NbBytesToUpload, bool IsLatencyTest, string dataCenter = null)
        {
            int BandWidth = 0;
            var url = string.Empty;
            if (!string.IsNullOrWhiteSpace(UrlType))
            {
                url = GetUrl(UrlType, dataCenter);
            }

            if (string.IsNullOrWhiteSpace(url))
                return -1;


            string soapAction = string.Concat(SOAPACTION_RAS_ROOTURL, "/", UPLOADBANDWITH_XPATH);
            //build the request
            HttpWebRequest webRequest;

            try
            {
                var xmlDoc = new XmlDocument();
                using (var streamReader = new StreamReader(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("QUADARIO.SystemTest.Resources.UploadNoiseString.xml")))
                {
                    var manager = new XmlNamespaceManager(xmlDoc.NameTable);
                    manager.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
                    manager.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
                    manager.AddNamespace("xsd", "http://www.w3.org/2001/XMLSchema");
                    manager.AddNamespace("my1", "http://www.calleria.com/RST/TSG/Service/RequestAnalyzerService");
                    manager.AddNamespace("my", "http://www.calleria.com/RST/TSG/Service/RequestAnalyzerService/UploadNoiseString");
                    xmlDoc.LoadXml(streamReader.ReadToEnd());
                    webRequest = GetTheRequest(url);
                    webRequest.ContentType = "text/xml; charset=utf-8";
                    webRequest.Headers.Add("Cache-Control", "no-cache|no-transform");
                    webRequest.Headers.Add("Pragma", "no-cache");

                    
                    webRequest.Headers.Add("SOAPAction", soapAction);
                    webRequest.Method = "POST";

                    //pre completes the element
                    var uploadDataSize = int.Parse(NbBytesToUpload);
                    // int.Parse above throws FormatException for non-numeric text, which ends in
                    // -1. A negative size makes this allocation throw as well.
                    var uploadData = new byte[uploadDataSize];

                    // Every filler byte gets the same value. The array is then turned into text
                    // with the system default encoding and becomes the element's content.
                    for (var i = 0; i < uploadData.Length; i++)
                    {
                        uploadData[i] = 68;
                    }
                    var element = xmlDoc.SelectSingleNode("/soap:Envelope/soap:Body/my1:UploadNoiseString/my1:noiseData", manager);
                    element.InnerText = System.Text.Encoding.Default.GetString(uploadData);

                    //set the timeout for the webrequest, if the size is bigger than 1mo then set it to 2 minutes
                    var timeout = 30000;
                    // The same timeout is used for the request Timeout and the response wait. For
                    // example, 500,000 bytes keeps 30000 ms, while 2,000,000 bytes gets 120000 ms.
                    if (uploadDataSize > 1000000)
                    {
                        timeout = 120000;
                    }

                    try
                    {
                        webRequest.Timeout = timeout;
                        // The document is serialized to memory first so its exact length is known,
                        // since ContentLength must be set before GetRequestStream is called.
                        var body = new MemoryStream();
                        xmlDoc.Save(body);
                        webRequest.ContentLength = body.Length;
                        using (var reqStream = webRequest.GetRequestStream())
                        {
                            // WriteTo copies the whole buffer regardless of Position, which Save
                            // left at the end, so no rewind is needed.
                            body.WriteTo(reqStream);
                        }
                        //Send the command and time it
                        var stopwatch = System.Diagnostics.Stopwatch.StartNew();
                        var rs = webRequest.BeginGetResponse(null, null);
                        bool success = rs.AsyncWaitHandle.WaitOne(timeout);

                        if (!success)
                        {
                            webRequest.Abort();
                            return -1;
                        }

                        long bytesUploaded = 0;
                        using (var webResponse = webRequest.EndGetResponse(rs))
                        {
                            var responseStream = webResponse.GetResponseStream();
                            if (responseStream != null)
                            {
                                using (var sreader = new StreamReader(responseStream))
                                {
                                    sreader.ReadToEnd();
                                }
                            }
                            // The upload size is the length of the full serialized envelope, so it
                            // includes the markup around the filler, not only NbBytesToUpload.
                            bytesUploaded = webRequest.ContentLength;

                            stopwatch.Stop();
                            int time = (int)stopwatch.ElapsedMilliseconds;

                            //division by zero ?
                            if (time != 0)
                            {
                                // Same formula as the download test. For example, 2,000,000 bytes
                                // in 4000 ms gives 16,000,000 / 4000 = 4000, times 1000 =
                                // 4,000,000 bits per second.
                                BandWidth = (int)((bytesUploaded * 8) / (time)) * 1000;

                                return BandWidth;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        return -1;
                    }
                }
               
            }
            catch (Exception)
            {
                return -1;
            }
            return BandWidth;
        }

        /// <summary>
        /// Runs the download test up to three times and keeps the smallest positive result. If the
        /// first run returns 0 or -1, that value is returned at once with no retries. With
        /// IsLatencyTest set, readings of 120, 95 and 140 return 95. Retries returning 0 or -1
        /// never replace the kept value.
        /// </summary>
        public int TestLatency(string UrlType, string NbBytes, bool IsLatencyTest, string dataCenter = null)
        {
            int latency = 0;
            latency = TestBandwidthForDownloading(UrlType, NbBytes, IsLatencyTest, dataCenter);
            if (latency > 0)
            {
                int tmp = 0;
                for (int i = 0; i < 2; i++)
                {
                    tmp = TestBandwidthForDownloading(UrlType, NbBytes, IsLatencyTest, dataCenter);
                    //to ensure cpu fluctuation to not have impacted on latency test
                    if (tmp > 0 && tmp < latency)
                    {
                        latency = tmp;
                    }
                }
            }

            return latency;
        }

        /// <summary>
        /// DT_CONNECTED selects the connected-platform URL and ignores the data center. Any other
        /// UrlType is looked up in the given data center, falling back to the proxy's current one
        /// when none is passed.
        /// </summary>
        private string GetUrl(string UrlType, string datacenter = null)
        {
            var currentDataCenter = datacenter ?? SystemTestProxy.Instance.DataCenter;
            var retUrl = "";
            if (UrlType != "DT_CONNECTED")
            {
                retUrl = URLProvider.GetNotConnectedPlatformUrl(currentDataCenter, UrlType);
            }
            else
            {
                retUrl = URLProvider.GetConnectedPlatformUrl();
            }
            return retUrl;
        }

        //root part of the soap action(for POST request)
        private string SOAPACTION_RAS_ROOTURL = "http://www.calleria.com/RST/TSG/Service/RequestAnalyzerService";

        //xpath to find the right element
        private string DOWNLOADBANDWITH_XPATH = "DownloadNoiseString";
        private string UPLOADBANDWITH_XPATH = "UploadNoiseString";
    }
}
