/*
 * Looks up message text by id from the Messages resources and fills in its placeholders with
 * string.Format. It always uses en-US, or the current UI culture if en-US cannot be created.
 */
using System.Globalization;
using System.Threading;
using QUADARIO.EikonDM.Messages;

namespace QUADARIO.EikonDM.Controller
{
internal class MessagesMananger : IMessagesManager

{        private CultureInfo _theCultureInfo = null;

        public string GetMessage(string messageId, params object[] arg)
        {
            string returnedMessage = string.Empty;
            try
            {
                // The culture is resolved once and cached for later calls.
                if (_theCultureInfo == null)
                {
                    try
                    {
                        _theCultureInfo = new CultureInfo("en-US");
                    }
                    catch
                    {
                        _theCultureInfo = CultureInfo.CurrentUICulture;
                    }
                }
                // Sets the calling thread's UI culture as a side effect, and it stays set after
                // the call returns.
                Thread.CurrentThread.CurrentUICulture = _theCultureInfo;
                returnedMessage = Messages.Messages.ResourceManager.GetString(messageId);
            }
            catch
            {
            }
            
            // An unknown id or a failed lookup yields an empty string, which is returned without
            // formatting; an exception from Format is not caught.
            if (!string.IsNullOrWhiteSpace(returnedMessage))
            {
                returnedMessage = string.Format(returnedMessage, arg);
            }
            
            return returnedMessage;
        }
    }
}
