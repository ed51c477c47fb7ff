/*
 * Measures download throughput from the connected platform by posting a SOAP request for a large
 * noise payload, reading the whole response body, and dividing the bits received by the elapsed
 * time. GetValue turns the measured or mocked figure into RawValue and a formatted value_desc
 * variable, with WARNING when no positive rate was obtained. RunTestCase reuses the same TestLogic
 * but returns the rate divided by 1024 as an integer. Each real measurement also publishes its raw
 * time and byte count as the downloadTimeMs and downloadSizeByte variables.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Xml;
using QUADARIO.SystemTest.Core.Utils;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Network
{
    /// <summary>
    /// TC95: Download Bandwidth
    /// Test description: Measures the download bandwidth available on the machine.
    /// </summary>
    public class DownloadBandwidth : BaseTestCase<int>
    {
        /// <summary>
        /// Request template; the first measurement replaces [SIZE] with 100000 in the field itself,
        /// so later runs send the same size.
        /// </summary>
        private string _soapEnvelope = @"<soap:Envelope xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:xsd='http://www.w3.org/2001/XMLSchema' xmlns:soap='http://schemas.xmlsoap.org/soap/envelope/'>
                                            <soap:Body>
                                                <DownloadNoiseString xmlns='http://www.calleria.com/RST/TSG/Service/RequestAnalyzerService'>
                                                <size>[SIZE]</size>
                                                </DownloadNoiseString>
                                            </soap:Body>
                                        </soap:Envelope>";


        private readonly Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// Byte count of the last response body, reset to 0 before each read.
        /// </summary>
        private int _readSize;

        public string DownloadBandwidthMock { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public DownloadBandwidth()
            : base("BWIDTHDOWN")
        {
            // Title
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_95;

            // Group id
            _groupId = "#group.networking.connected";

            // Test id
            _testId = "95";

            _groupName = "network";

            // Create results list
            CreateResultsList();
            // Starts empty so the variable exists before GetValue fills it.
            SetVariable("value_desc", "");
        }

        /// <summary>
        /// Get Raw Value
        /// </summary>
        protected override void GetValue()
        {
            try
            {                
                // It's to support mock test for unit test
                double bandwidth = TestLogic();

                // Get RawValue
                if (bandwidth > 0)
                {
                    // Invariant culture keeps a dot as the decimal separator whatever the machine
                    // locale.
                    RawValue = bandwidth.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    RawValue = "WARNING";
                }

                
                Logger.Trace("DownloadBandwidth.GetValue(): RawValue = " + RawValue);
            }
            catch (Exception ex)
            {
                Logger.Error("DownloadBandwidth:testDownloadloadBandwidth(): Error occurred - " + ex.Message);
                RawValue = "WARNING";
            }

            // Runs after the try/catch, so value_desc is formatted even when RawValue is WARNING.
            SetVariable("value_desc", Format.FormatNumeric(RawValue, "bps,kbps,Mbps", 1000, 1));

        }

        private double TestLogic()
        {
            if (!string.IsNullOrEmpty(DownloadBandwidthMock))
            {
                return Convert.ToDouble(DownloadBandwidthMock);
            }
            else
            {
                // Measuring download bandiwdth
                return TestDownloadBandwidth();
            }
        }

        /// <summary>
        /// Creates the results list
        /// </summary>
        private void CreateResultsList()
        {
            AddTestResult(new TestResult("WARNING", "test.95.warning", 
                TestStatus.Warning, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_95_1));

            AddTestResult(new TestResult("*", "test.95.info", TestStatus.Information,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_95));
        }

        private double TestDownloadBandwidth()
        {
            var xmlDocument = new XmlDocument();
            try
            {
                string url = URLProvider.GetConnectedPlatformUrl();
                _soapEnvelope = _soapEnvelope.Replace("[SIZE]", 100000.ToString(CultureInfo.InvariantCulture));

                HttpWebRequest httpReq = (HttpWebRequest)Internet.CreateWebRequest(url);
                httpReq.Timeout = 5000;

                httpReq.Method = "POST";
                httpReq.ContentType = "text/xml; charset=utf-8";
                httpReq.Headers.Add("Cache-Control", "no-cache|no-transform");
                httpReq.Headers.Add("Pragma", "no-cache");
                httpReq.Headers.Add("SOAPAction", "http://www.calleria.com/RST/TSG/Service/RequestAnalyzerService/DownloadNoiseString");
                Internet.SetCookies(httpReq);


                xmlDocument.LoadXml(_soapEnvelope);
                // 16 KB read buffer; its size only affects how many Read calls the loop needs.
                var data = new byte[16384];
                using (Stream stm = httpReq.GetRequestStream())
                {
                    xmlDocument.Save(stm);
                }
                
                // The clock starts after the request body is sent and before GetResponse, so it
                // covers the server's response time plus the full body download.
                _stopwatch.Restart();
                _readSize = 0;
                using (Stream httpResponse = httpReq.GetResponse().GetResponseStream())
                {
                    int read;
                    // A null stream leaves _readSize at 0, which yields a rate of 0 and so a
                    // WARNING.
                    if (httpResponse != null)
                        while ((read = httpResponse.Read(data, 0, data.Length)) > 0)
                        {
                            _readSize += read;
                        }

                    _stopwatch.Stop();
                }

                SetVariable("downloadTimeMs", _stopwatch.ElapsedMilliseconds.ToString(CultureInfo.InvariantCulture));
                SetVariable("downloadSizeByte", _readSize.ToString(CultureInfo.InvariantCulture));

                Logger.Trace("DownloadBandwidth.TestDownloadBandwidth(): Receive {0} Bytes in {1} milliseconds", _readSize,
                                  _stopwatch.ElapsedMilliseconds);
                // Bits per second: 120000 bytes in 400 ms give 120000 × 8 × 2.5 = 2,400,000; a 0
                // ms reading returns 0 instead of dividing by zero.
                var bandwidth = _stopwatch.ElapsedMilliseconds == 0 ? 0 : _readSize * 8 * (1000.0 / _stopwatch.ElapsedMilliseconds);
                return bandwidth;
            }
            catch (Exception ex)
            {
                // Any failure, including the 5-second timeout, returns 0, which GetValue reports
                // as WARNING.
                Logger.Error("DownloadBandwidth:TestDownloadBandwidth(): Error occurred while testing download bandwidth - " + ex.Message);
                return 0;
            }
        }

        protected override int RunTestCase()
        {
            // Divides the bits-per-second figure by 1024, so 2,400,000 becomes 2343 after
            // truncation; this path sets neither RawValue nor value_desc.
            try
            {
                //Convert back to kbps from bits
                return (int)(TestLogic() / 1024);
            }
            catch 
            {
                // Only a mock that cannot be parsed throws here, and it yields 0.
                return 0;
            }
        }
    }
}
