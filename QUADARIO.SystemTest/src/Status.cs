/*
 * Five Displayable subclasses whose constructors only set _title to the localized tab title for
 * their status: errors, alerts, warnings, pass and information. The class of a row is what tells
 * which section header it is.
 */
namespace QUADARIO.SystemTest
{
    /// <summary>
    /// The header rows that open each status section of a list sorted by status.
    /// </summary>
    public class StatusFailed : Displayable
    {
        public StatusFailed()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_GROUP_TAB_ERRORS;
        }
    }

    public class StatusAlert : Displayable
    {
        public StatusAlert()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_GROUP_TAB_ALERTS;
        }
    }

    public class StatusWarning : Displayable
    {
        public StatusWarning()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_GROUP_TAB_WARNINGS;
        }
    }

    public class StatusPass : Displayable
    {
        public StatusPass()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_GROUP_TAB_PASS;
        }
    }

    public class StatusInformation : Displayable
    {
        public StatusInformation()
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_GROUP_TAB_INFORMATION;
        }
    }
}
