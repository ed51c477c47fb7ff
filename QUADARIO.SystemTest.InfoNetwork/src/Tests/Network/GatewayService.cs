/*
 * Checks that the gateway service answers. A helper builds the request URL and web request, sends
 * it and reads the reply, and the test passes when the reply XML contains a WhoAmI_Response_1
 * element. TestLogic returns one of two result texts, which CreateResultsList registers with their
 * result ids and statuses. GetValue stores that text as the raw value, and RunTestCase compares it
 * with the pass text.
 */
using System;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Network
{
    public class GatewayService : BaseTestCase<bool>
    {
        private const string PassResultText = "PASS";
        private const string FailedResultText = "FAILED";
        
        public GatewayService() : base("GATEWAYUP")
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_1001;
            _groupId = "#group.serviceAvailability";
            _testId = "1001";
            _groupName = "network";
            // Registers the two texts TestLogic can return, each with its result id, status and
            // message.
            CreateResultsList();
        }

        private string TestLogic()
        {
            Logger.Trace("[Gateway Service] Translate CPURL");
            var result = FailedResultText;

            try
            {                
                var requestUrl = GatewayServiceCommonTest.GetGatewayRequestUrl(); //Get RequestUrl, Check and translate HTTPURL from Kobra
                // A null URL or a null request ends the test as failed before anything is sent.
                if (requestUrl == null)
                {
                    return FailedResultText;
                }

                var webRequest = GatewayServiceCommonTest.CreateGatewayWebRequest(requestUrl);
                if (webRequest == null)
                {
                    return FailedResultText;
                }

                var resultFromGateway = (string)null;
                // The request URL becomes the first error parameter whether or not the call
                // succeeds.
                _errorParameter1 = requestUrl;

                try
                {
                    GatewayServiceCommonTest.SendRequestToGateway(webRequest);                    
                    HttpStatusCode httpStatusCode;
                    resultFromGateway = GatewayServiceCommonTest.ReadResultFromGateway(webRequest, out httpStatusCode);
                }
                catch (Exception ex)
                {
                    // A failed send or read is only logged and leaves the result failed instead of
                    // propagating.
                    resultFromGateway = null;
                    Logger.Trace("Error occurred while getting Eikon Gateway Service status.");
                    Logger.Trace("Error message: " + ex.Message);
                }

                if (resultFromGateway != null)
                {
                    // Parsing throws on a reply that isn't XML; the outer catch turns that into
                    // the failed text.
                    var xElement = XDocument.Parse(resultFromGateway);
                    // Matches by local name so the element is found in any namespace. An empty
                    // element value still passes, since only a missing element (null) fails.
                    var whoAmI_Response1 = xElement.Descendants().Where(d => d.Name.LocalName == "WhoAmI_Response_1").Select(d => d.Value).FirstOrDefault();
                    result = (whoAmI_Response1 != null) ? PassResultText : FailedResultText;

                    _errorParameter2 = whoAmI_Response1;
                }


                return result;
            }
            catch(Exception ex)
            {
                Logger.Error("Error: " + ex.Message);
                return FailedResultText;
            }            
        }
        
        protected override void GetValue()
        {
            RawValue = TestLogic();
        }

        private void CreateResultsList()
        {
            AddTestResult(new TestResult(PassResultText, "test.1001.accessible", TestStatus.Pass, Messages.Messages.TESTMSG_RUN_DESCRIPTION_1_TEST_1001, null));
            AddTestResult(new TestResult(FailedResultText, "test.1001.not_accessible", TestStatus.Fail, Messages.Messages.TESTMSG_RUN_DESCRIPTION_0_TEST_1001, null));            
        }
        protected override bool RunTestCase()
        {
            return (TestLogic() == PassResultText);        
        }
    }
}
