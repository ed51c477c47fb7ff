/*
 * Estimates latency to the connected platform by posting a SOAP request with a zero size, timing
 * from when the request body is written until the response arrives, and halving that round trip.
 * GetValue takes three samples and keeps the smallest non-zero one, or parses a mock value
 * instead. It stores the result as display text in RawValue and as an integer in _latency.
 * RunTestCase calls GetValue and then returns _latency, so the integer result depends on GetValue
 * having filled that field first.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Xml;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Network
{
    /// <summary>
    /// TC112: Average Latency
    /// Test description: Measures latency by sending DownloadNoiseString
    /// calls with a 0 byte payload. The time taken for the response is calculated vs
    /// the time taken to make the request. This value is then divided by 2.
    /// Its a 3 tier test - For this test we push 3 samples the lowest of which being returned
    /// as the test result
    /// </summary>
    public class AverageLatency : BaseTestCase<int>
    {
        /// <summary>
        /// Request template; the first TestLatency call replaces [SIZE] in the field itself, so
        /// later calls find no placeholder and send the same zero size.
        /// </summary>
        string _soapEnvelope = @"<soap:Envelope xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:xsd='http://www.w3.org/2001/XMLSchema' xmlns:soap='http://schemas.xmlsoap.org/soap/envelope/'>
                                        <soap:Body>
                                            <DownloadNoiseString xmlns='http://www.calleria.com/RST/TSG/Service/RequestAnalyzerService'>
                                            <size>[SIZE]</size>
                                            </DownloadNoiseString>
                                        </soap:Body>
                                    </soap:Envelope>";

        /// <summary>
        /// Shared by every sample; TestLatency restarts it for each request, so samples must not
        /// overlap.
        /// </summary>
        private readonly Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// Last positive latency in milliseconds; stays 0 until a sample succeeds and is not reset
        /// when a later run ends in WARNING.
        /// </summary>
        private int _latency;
       
        /// <summary>
        /// When set, its text is parsed as the latency in place of any network request.
        /// </summary>
        public string AverageLatencyMock { get; set; }

        
        public AverageLatency()
            : base("AVGLATENCY")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_112;

            _groupId = "#group.networking.connected";
            _testId = "112";
            _groupName = "network";
            
            _latency = 0;

            // Create results list
            CreateResultsList();
        }

        protected override void GetValue()
        {
            try
            {                               
                {
                    long aLatency = 0;
                    if (string.IsNullOrEmpty(AverageLatencyMock))
                    {
                        aLatency = TestLatency();
                        Logger.Trace("AverageLatency.GetValue(): 1.) latency is " + aLatency);                                               

                        for (int i = 0; i < 2; i++)
                        {
                            long latency = TestLatency();
                            Logger.Trace("AverageLatency.GetValue(): " + (i + 2) + ".) latency is " + latency);

                            // Keeps the smallest non-zero sample, with 0 meaning a failed request:
                            // samples 40, 0, 35 give 40, then skip 0, then end at 35; samples 0,
                            // 30, 0 give 30, since a zero current value is replaced by any sample.
                            if ((latency != 0 && latency < aLatency) || aLatency == 0)
                                aLatency = latency;                            
                        }
                    }
                    else                    
                        aLatency = Convert.ToInt32(AverageLatencyMock);

                    // Zero means every sample failed, or the mock was 0 or negative, and is
                    // reported as WARNING rather than as a time.
                    if (aLatency > 0)
                    {
                        RawValue = aLatency + " ms";
                        _latency = (int)aLatency;
                    }
                    else
                    {
                        RawValue = "WARNING";
                    }

                    Logger.Trace("AverageLatency.GetValue(): RawValue = " + RawValue);
                }
            }
            catch (Exception ex)
            {
                Logger.Error("AverageLatency.GetValue(): Error occurred - " + ex.Message);
                // A non-numeric or out-of-range mock makes Convert.ToInt32 throw, which lands
                // here.
                RawValue = "WARNING";
            }
        }

        /// <summary>
        /// Creates the results list
        /// </summary>
        private void CreateResultsList()
        {
            AddTestResult(new TestResult("WARNING", "test.112.warning", 
                TestStatus.Warning, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_112_1));

            AddTestResult(new TestResult("*", "test.112.info", TestStatus.Information,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_112));
        }

        protected override int RunTestCase()
        {
            GetValue();
            return _latency;
        }

        /// <summary>
        /// Returns half the measured round trip in milliseconds, or 0 if any step throws, including
        /// the 5-second timeout.
        /// </summary>
        private long TestLatency()
        {
            var xmlDocument = new XmlDocument();
            string url = URLProvider.GetConnectedPlatformUrl();
           
            try
            {
                _soapEnvelope = _soapEnvelope.Replace("[SIZE]", 0.ToString());
                HttpWebRequest httpReq = (HttpWebRequest)Internet.CreateWebRequest(url);
                httpReq.Timeout = 5000;
                httpReq.Method = "POST";
                httpReq.ContentType = "text/xml; charset=utf-8";
                httpReq.Headers.Add("Cache-Control", "no-cache|no-transform");
                httpReq.Headers.Add("Pragma", "no-cache");
                httpReq.Headers.Add("SOAPAction", "http://www.calleria.com/RST/TSG/Service/RequestAnalyzerService/DownloadNoiseString");
                Internet.SetCookies(httpReq);

                xmlDocument.LoadXml(_soapEnvelope);
                using (Stream stm = httpReq.GetRequestStream())
                {
                    xmlDocument.Save(stm);
                    stm.Close();
                    // Timing starts only after the request body is written and the stream closed,
                    // so it covers the wait for the response rather than the upload.
                    _stopwatch.Restart();
                }
                using (Stream responseStream = httpReq.GetResponse().GetResponseStream())
                {
                    // Stops as soon as the response stream is obtained; the body is never read, so
                    // only the time to the response headers counts.
                    _stopwatch.Stop();
                }

                // Integer division halves the round trip: 85 ms elapsed gives 42.
                var latency = _stopwatch.ElapsedMilliseconds / 2;

                return latency;
            }
            catch (Exception ex)
            {
                Logger.Warning("AverageLatency.TestLatency(): Exception occurred while testing average latency - " + ex.Message);
            }
            return 0;
        }
    }
}
