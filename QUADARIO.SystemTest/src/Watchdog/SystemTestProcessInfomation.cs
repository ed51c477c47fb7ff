/*
 * A Test whose identity, texts, group and passed status are all constants assigned in its
 * parameterless constructor.
 */
using System.ServiceProcess;
using QUADARIO.SystemTest.Messages;

namespace QUADARIO.SystemTest.Watchdog
{
    public class SystemTestProcessInfomation : Test
    {
        public SystemTestProcessInfomation() : base()
        {
            // These assignments run after base(), so they replace whatever defaults the base
            // constructor set.
            _title = Messages.Messages.TESTMSG_DC_TITLE_TEST_140;
            _groupId = "#group.information.rde";
            _testId = "140";
            _rawValue = "TBD";
            _description = Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_140;
            _defaultRecommendation = Messages.Messages.TESTMSG_DEFAULT_RECOMMENDATION_TEST_140;
            _groupName = "information";
            _status = TestStatus.PASSED;
        }
    }
}
