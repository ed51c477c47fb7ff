/*
 * Measures upload bandwidth by posting an embedded SOAP document to the connected platform URL and
 * timing the exchange, reported as test 96 in the connected networking group. GetValue and
 * RunTestCase both go through TestLogic, which returns the UploadBandwidthMock value when it is
 * set and otherwise runs TestUploadBandwidth. GetValue stores bits per second as RawValue, or
 * "WARNING" when the result is not positive or the call throws, and then formats it for display.
 * RunTestCase returns the same measurement divided by 1024.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Xml;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Core.Utils;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.SubGroups;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Network
{
    //METRIC-NETWORK-BANDWIDTH_DETAILS-UP-BW-DETAILS 
    public class UploadBandwidth : BaseTestCase<int>
    {
        #region Constructor

        public UploadBandwidth() : base("BWIDTHUP")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_96;
            _groupId = "#group.networking.connected";
            _testId = "96";
            _groupName = "network";
            base.SetVariable("value_desc", "");
            CreateResultsList();
        }

        #endregion

        #region Class fields

        /// <summary>
        /// A single stopwatch is reused across runs; Restart clears it before each timing.
        /// </summary>
        private readonly Stopwatch _stopwatch = new Stopwatch();
        /// <summary>
        /// Holds the SOAP text read from the embedded resource; each measurement overwrites it.
        /// </summary>
        private string _soapEnvelope = "";


        #endregion

        //flag to indicate whether to use UploadBandwidthMock
        public string UploadBandwidthMock { get; set; }

        private double TestLogic()
        {
            if (!string.IsNullOrEmpty(UploadBandwidthMock))
            {
                return Convert.ToDouble(UploadBandwidthMock);
            }
            return TestUploadBandwidth();
        }

        #region OVERRIDE FUNCTIONS

        protected override void GetValue()
        {
            try
            {
                double d = TestLogic();
                // A zero from a failed measurement and a negative mock value both become
                // "WARNING". An infinite result passes this check. A positive value is written
                // with the invariant culture, so 2000000.5 stays "2000000.5" on any locale.
                if (d > 0)
                    RawValue = d.ToString(CultureInfo.InvariantCulture);
                else
                    RawValue = "WARNING";
                Logger.Trace("UploadBandwidth:testUploadBandwidth(): RawValue = " + RawValue);
            }
            catch (Exception ex)
            {
                Logger.Error("UploadBandwidth:testUploadBandwidth(): Error occurred - " + ex.Message);
                RawValue = "WARNING";
            }
            // This runs on every path, including errors, so the description always follows
            // RawValue. The formatter receives the three unit names and a step of 1000, matching
            // the bits-per-second value.
            SetVariable("value_desc", QUADARIO.SystemTest.Core.Utils.Format.FormatNumeric(RawValue, "bps,kbps,Mbps", 1000, 1));
        }

        private void CreateResultsList()
        {
            // Two outcomes are registered. The literal "WARNING", the value GetValue writes on
            // failure, maps to a warn status. The "*" entry maps to OK.
            AddTestResult(new TestResult("WARNING",
                "test.96.warning",
                TestStatus.WARN,
                Messages.Messages.TESTMSG_RUN_DESCRIPTION_TEST_96_1));
            AddTestResult(new TestResult("*",
                "test.96.info",
                TestStatus.OK,
                Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_96));
        }

        private double TestUploadBandwidth()
        {
            try
            {
                // Any exception from here on, including the 5000 ms timeout set below, lands in
                // the catch at the end and yields 0.
                var url = URLProvider.GetConnectedPlatformUrl();
                var asm = Assembly.GetExecutingAssembly();
                using (var xmlstream = asm.GetManifestResourceStream("QUADARIO.SystemTest.InfoNetwork.UploadTest.xml"))
                {
                    // A missing embedded resource returns 0, which GetValue reports as "WARNING".
                    if (xmlstream == null)
                    {
                        Logger.Error("UploadBandwidth.TestUploadBandwidth(): cannot get stream from UploadTest.xml");
                        return 0;
                    }
                    xmlstream.Seek(0, SeekOrigin.Begin);
                    var tr = new StreamReader(xmlstream);
                    _soapEnvelope = tr.ReadToEnd();
                    xmlstream.Close();
                }

                var req = (HttpWebRequest)Internet.CreateWebRequest(url);
                req.Timeout = 5000;

                var document = new XmlDocument();
                req.Method = "POST";
                req.ContentType = "text/xml; charset=utf-8";
                req.Headers.Add("Cache-Control", "no-cache|no-transform");
                req.Headers.Add("Pragma", "no-cache");
                req.Headers.Add("SOAPAction", "http://www.vendor.example/RST/TSG/Service/RequestAnalyzerService/UploadNoiseString");
                Internet.SetCookies(req);

                // The envelope is parsed and saved back through XmlDocument rather than sent as
                // read. Malformed XML therefore throws here, and the bytes sent are the
                // re-serialized form.
                document.LoadXml(_soapEnvelope);

                const Int32 bufferSize = 16384;
                var buffer = new byte[bufferSize];

                var body = new MemoryStream();
                document.Save(body);
                // ContentLength is taken from the serialized body and is the byte count the final
                // bandwidth figure is built from, so it must match what WriteTo sends.
                req.ContentLength = body.Length;
                using (var requestStream = req.GetRequestStream())
                {
                    //Start Timer
                    body.WriteTo(requestStream);
                    requestStream.Flush();
                    // The timer starts after the body has been written and flushed. The measured
                    // span therefore runs from that point until the response is available, not
                    // over the whole write.
                    _stopwatch.Restart();
                }

                // The timer stops as soon as the response stream is obtained, before the body is
                // drained, so reading the response does not count toward the time.
                using (var responseStream = req.GetResponse().GetResponseStream())
                {
                    //Stop Timer
                    _stopwatch.Stop();

                    if (responseStream != null)
                    {
                        //Only the timing matters, so the response is drained and discarded
                        while (responseStream.Read(buffer, 0, buffer.Length) > 0)
                        {
                        }
                    }
                }
                Logger.Trace("UploadBandwidth.TestUploadBandwidth(): Sent {0} Bytes in {1} milliseconds", req.ContentLength, _stopwatch.ElapsedMilliseconds);
                // Bytes are converted to bits and milliseconds to seconds: 100000 bytes in 400 ms
                // gives 100000*8*1000/400 = 2000000 bps. Zero elapsed milliseconds gives infinity.
                return req.ContentLength*8*1000d / _stopwatch.ElapsedMilliseconds;
            }
            catch (Exception ex)
            {
                Logger.Error("UploadBandwidth:TestUploadBandwidth(): Error occurred while testing upload bandwidth - " + ex.Message);
                return 0;
            }
        }

        #endregion

        #region Overrides of BaseTestCase<int>

        protected override int RunTestCase()
        {
            try
            {
                // The bits-per-second value is divided by 1024 and truncated, so 2000000 gives
                // 1953 (from 1953.125). A mock value that fails to parse is caught here and
                // returns 0.
                return (int) (TestLogic()/1024);
            }
            catch
            {
                return 0;
            }
        }

        #endregion
    }


    //GROUP-NETWORK-NEWS
    public class News : SubGroup
    {
        /// <summary>
        /// Defines the news subgroup of the network group, which holds only the headline streaming
        /// test.
        /// </summary>
        public News(DisplayableList list) : base(list)
        {          
            _title = Messages.Messages.TESTMSG_DC_TITLE_GROUP_NETWORK_NEWS;
            _parentGroupId = "#group.network";
            _groupId = "#group.network.news";
            _groupName = "network";
            //AVAILABILITY-NEWSHEADLINES-180488 Network.RealTime.News.HeadlineStreaming
            list.Add(new NewsHeadlineStreaming());
        }
    }
}
