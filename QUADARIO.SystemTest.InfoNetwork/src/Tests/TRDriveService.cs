/*
 * Checks the document store service by posting a directory listing SOAP request for the configured
 * user UUID and scanning the reply for ErrorInfo_1 entries. GetResultFromXML reduces the reply to
 * a return code, which is "0" when no severe entry carries a non-zero code. GetValue maps that
 * code to PASS, FAIL or ERROR, the keys of the three registered results. CreateWebRequest builds
 * the POST from the configured routing URL, and CreateDirListExSoapenvelope supplies the body. The
 * errorcode variable is cleared at the start of each GetValue and set by GetResultFromXML when a
 * severe code is found.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using QUADARIO.SystemTest.Core.Utils;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.Tests;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests
{
    /// <summary>
    /// TC16: Drive Service
    /// Test description: Verify that the document store service replies without errors
    /// </summary>
    public class TRDriveService : Test
    {
        /// <summary>
        /// Static, so the timeout in milliseconds is shared by all instances; _httptimeout copies
        /// it when the type is initialised.
        /// </summary>
        private static int _defaulttimeout = 5000;
        private static int _httptimeout = _defaulttimeout;

        /// <summary>
        /// When non-null, it replaces the parsed reply code after the real request has run; the
        /// text "No response", after trimming, becomes null.
        /// </summary>
        internal string ResultFromXMLMock { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public TRDriveService()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_16;
            _groupId = "#group.serviceAvailability";
            _testId = "16";
            _groupName = "network";

            // Create results list
            CreateResultsList();
        }

        /// <summary>
        /// Use the provider to send a dummy request and check if the reply is fine
        /// </summary>
        protected override void GetValue()
        {
            string uuid = "";
            string resultfromxml = null;

            // Cleared first so a return code from an earlier run does not carry over into this
            // one.
            SetVariable("errorcode", "");

            // Get UUID
            uuid = Kobra.GetKobraConfigPropertyValue("USERDETAILS.UUID");
            Logger.Trace("TRDriveService.GetValue(): uuid = " + uuid);

            try
            {
                // The SOAPAction value names the DirectoryListEx_1 operation; CreateWebRequest
                // looks up the endpoint itself.
                HttpWebRequest httpReq = CreateWebRequest("http://www.calleria.com/ns/2008/01/15/webservices/DocumentStore_1/DirectoryListEx_1");
                httpReq.Timeout = _httptimeout;

                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(CreateDirListExSoapenvelope(uuid));

                using (Stream stm = httpReq.GetRequestStream())
                {
                    xmlDoc.Save(stm);
                }

                string result = string.Empty;
                using (var response = httpReq.GetResponse())
                {
                    var rsp = response.GetResponseStream();
                    // A null stream leaves resultfromxml null, which ends as ERROR.
                    if (rsp != null)
                    {
                        using (var reader = new StreamReader(rsp))
                        {
                            result = reader.ReadToEnd();
                            // Malformed XML or a non-numeric ErrorCode throws inside
                            // GetResultFromXML and is caught below, also giving ERROR.
                            resultfromxml = GetResultFromXML(result);
                        }
                    }
                    // Keeps the address that answered, after redirects.
                    _errorParameter1 = response.ResponseUri.ToString();
                }
            }
            catch (Exception ex)
            {
                resultfromxml = null;

                Logger.Trace("TRDriveService.GetValue() Error occurred while getting Eikon Cloud Service status.");
                Logger.Trace("TRDriveService.GetValue() Error message: " + ex.Message);
            }


            //***** UT ****
            if (ResultFromXMLMock != null)
            {
                if (ResultFromXMLMock.Trim() == "No response")
                {
                    ResultFromXMLMock = null;
                }
                // The mock overrides whatever the network request produced, including a failure.
                resultfromxml = ResultFromXMLMock;
            }
            //***** UT ****


            if (resultfromxml == null)
            {
                // A null here means there was no usable reply: an exception, no response stream,
                // or the No response mock.
                RawValue = "ERROR";
            }
            else if (resultfromxml == "0")
            {
                // Only the exact code "0" passes; any other code from GetResultFromXML is a FAIL.
                RawValue = "PASS";
            }
            else
            {
                RawValue = "FAIL";
            }

        }

        /// <summary>
        /// Creates the results list
        /// </summary>
        private void CreateResultsList()
        {
            AddTestResult(new TestResult("PASS", "test.16.pass",
                TestStatus.Pass, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_16_1));
            // FAIL and ERROR both carry TestStatus.Error and differ only in key and description.
            AddTestResult(new TestResult("FAIL", "test.16.fail",
                TestStatus.Error, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_16_2));
            AddTestResult(new TestResult("ERROR", "test.16.error",
                TestStatus.Error, Messages.Messages.TESTMSG_RUN_DESCRIPTION_TO_16_3));
        }

        /// <summary>
        /// Creates the Web Request.
        /// </summary>
        /// <param name="soapaction">The soapaction.</param>
        /// <returns>The Web Request.</returns>
        /// <exception cref="System.Exception">If the Webrequest is failed to create.</exception>
        private HttpWebRequest CreateWebRequest(string soapaction)
        {
            var CPURL = "";
            var url = "";

            // The configured address is a cpurl that must be translated to HTTP before use.
            CPURL = Kobra.GetKobraConfigPropertyValue("COMMON.WEBSERVICES.URL.ROUTINGSERVICE_DOCUMENTSTORE");
            url = Kobra.CpUrlToHttpUrl(CPURL);

            Logger.Trace("TRDriveService.GetValue(): CPURL = " + CPURL);
            Logger.Trace("TRDriveService.GetValue(): HTTPURL = " + url);

            var request = (HttpWebRequest)Internet.CreateWebRequest(url);

            try
            {
                // A null request is returned without the SOAP settings; GetValue then throws when
                // setting its timeout, and the run ends as ERROR.
                if (request != null)
                {
                    request.Method = "POST";
                    request.ContentType = "text/xml; charset=utf-8";
                    // Compressed replies are accepted, and AutomaticDecompression unpacks them
                    // before GetValue reads the text.
                    request.Headers.Add("Accept-Encoding", "gzip,deflate");
                    request.Headers.Add("SOAPAction", soapaction);
                    Internet.SetCookies(request);
                    request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                }
                Logger.Trace("TRDriveService.GetValue(): Created Webrequest successfully.");
                return request;
            }
            catch (Exception ex)
            {
                Logger.Trace("TRDriveService.GetValue(): Cannot create WebRequest.");
                // Rethrows to GetValue, whose catch turns the failure into ERROR.
                throw ex;
            }
        }

        /// <summary>
        /// Creates the dir list ex soapenvelope.
        /// </summary>
        /// <param name="uuid">The uuid.</param>
        /// <returns>The xml in string format.</returns>
        public string CreateDirListExSoapenvelope(string uuid)
        {
            // The UUID goes in the header's UUID element; the body asks for three paths, each
            // recursive, with returnContent false.
            string soapenvelope = @"<soap:Envelope xmlns:soap='http://schemas.xmlsoap.org/soap/envelope/' xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:xsd='http://www.w3.org/2001/XMLSchema'>
                                      <soap:Header>
                                        <userIdentity MyAttribute='' xmlns='http://schemas.calleria.com/ns/2005/08/infrastructure/tornado_soap'>
                                          <UUID xmlns='http://schemas.calleria.com/ns/2007/10/cp/user_identity'>%UUID%</UUID>
                                        </userIdentity>
                                      </soap:Header>
                                      <soap:Body>
                                        <DirectoryListEx_1_Request xmlns='http://www.calleria.com/ns/2008/01/15/webservices/DocumentStore_1/RequestResponseTypes/'>
                                          <pathList>
                                            <string>/customers/Xtra</string>
                                            <string>/shares/fileshares</string>
                                            <string>/shares/copyshares</string>
                                          </pathList>
                                          <recursive>
                                            <boolean>true</boolean>
                                            <boolean>true</boolean>
                                            <boolean>true</boolean>
                                          </recursive>
                                          <filterList>
                                            <Filter_1>
                                              <Ops xmlns='http://www.calleria.com/ns/2008/01/15/webservices/DocumentStore_1/types/'>EQ</Ops>
                                              <Filters xmlns='http://www.calleria.com/ns/2008/01/15/webservices/DocumentStore_1/types/'>
                                                <Key/>
                                                <Value/>
                                              </Filters>
                                            </Filter_1>
                                          </filterList>
                                          <productNum/>
                                          <productStr/>
                                          <productID/>
                                          <modifiedDateSince xsi:nil='true'/>
                                          <returnContent>false</returnContent>
                                        </DirectoryListEx_1_Request>
                                      </soap:Body>
                                    </soap:Envelope>";

            // A null UUID removes the placeholder, since String.Replace treats a null replacement
            // as empty.
            soapenvelope = soapenvelope.Replace("%UUID%", uuid);
            return soapenvelope;
        }

        /// <summary>
        /// Gets the value with specified tag from xml.
        /// </summary>
        /// <param name="xml">The xml.</param>
        /// <returns>The value.</returns>
        public string GetResultFromXML(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);

            // Finds every ErrorInfo_1 element at any depth; if none is found, resultCode stays 0.
            var errorInfoNodeList = document.GetElementsByTagName("ErrorInfo_1");
            int resultCode = 0;
            string message = "";
            // Set by an ERROR or FATAL Level in any letter case and cleared only after an entry
            // that has an ErrorCode, so a severe Level on an entry without a code carries over to
            // the next entry.
            bool isFetalError = false;

            for (var i = 0; i < errorInfoNodeList.Count; i++)
            {
                string errorMessage = "";
                // The indexer returns the first child element with that name, or null when there
                // is none.
                XmlElement levelNode = errorInfoNodeList[i]["Level"];
                if (levelNode != null)
                {
                    string errorLevel = levelNode.InnerText;
                    if ((errorLevel.ToUpper() == "ERROR") || (errorLevel.ToUpper() == "FATAL"))
                    {
                        isFetalError = true;
                    }
                }
                XmlElement errorCodeNode = errorInfoNodeList[i]["ErrorCode"];
                if (errorCodeNode != null)
                {
                    // A non-numeric code throws FormatException, which escapes to GetValue.
                    int errorCode = Convert.ToInt32(errorCodeNode.InnerText);
                    XmlElement messageNode = errorInfoNodeList[i]["Message"];
                    if (messageNode != null)
                    {
                        errorMessage = messageNode.InnerText;
                    }
                    Logger.Trace("TRDriveService.GetResultFromXML(): XML ErrorInfo_1 = (" + i + ") " + errorMessage);
                    Logger.Trace("TRDriveService.GetResultFromXML(): Return Code = (" + i + ") " + errorCode);

                    var messagePart = "";
                    // A non-zero code counts only on a severe entry, and later qualifying entries
                    // overwrite earlier ones. For example, a Warning entry with code 5 is ignored,
                    // then an Error entry with code 12 and message Denied gives resultCode 12 and
                    // errorcode " (Return Code 12 Denied )".
                    if (errorCode != 0)
                    {
                        if (isFetalError)
                        {
                            resultCode = errorCode;
                            if (errorMessage != "")
                            {
                                messagePart = " " + errorMessage + " ";
                            }
                            SetVariable("errorcode", " (Return Code " + resultCode.ToString() + messagePart + ")");
                        }
                    }

                    isFetalError = false;
                }
            }

            // Returns "0" when no entry qualified, which GetValue reports as PASS.
            return resultCode.ToString();
        }
    }
}
