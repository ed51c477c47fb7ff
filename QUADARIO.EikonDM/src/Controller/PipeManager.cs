/*
 * Sends text messages to named pipes. The pipe name comes from the _pipename parameter when it is
 * set, else from a default, and the address is built as \\.\pipe\<name>. SendToAboutBox serializes
 * a ComponentResponse to JSON first, while SendToPipe sends a ready-made string. Both append a
 * null character when the message does not already end with one.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using QUADARIO.EikonDM.Communication;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Model;


namespace QUADARIO.EikonDM.Controller
{
    internal class PipeManager : IPipeManager
    {
        private const string DefaultPipeName = "UpdateManualUI";

        #region IPipeManager

        /// <summary>
        /// The parameter is read on every access, so a changed _pipename takes effect on the next
        /// send.
        /// </summary>
        public string PipeName
        {
            get
            {
                string pipeName = ObjectProvider.GetInstance<IParameters>().GetValue("_pipename");
                if (!string.IsNullOrEmpty(pipeName))
                {
                    return pipeName;
                }
                return DefaultPipeName;
            }
        }

        public void SendToAboutBox(ComponentResponse response)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                DataContractJsonSerializer s = new DataContractJsonSerializer(typeof(ComponentResponse));

                s.WriteObject(stream, response);
                // The JSON bytes are decoded back to a string because Pipe.SendData takes text.
                string bytesPipeMsg = Encoding.UTF8.GetString(stream.ToArray());
                //NOTE: We need to ensure that last character of message is '\0' as this is how client knows the msg has been completely transmitted
                string errorMessage = "";
                if (!bytesPipeMsg.EndsWith("\0"))
                {
                    bytesPipeMsg = bytesPipeMsg + '\0';
                }
                //send to pipe //
                Pipe.SendData(string.Format(@"\\.\pipe\{0}", PipeName), bytesPipeMsg, ref errorMessage);
            }
 
        }

        /// <summary>
        /// defaultPipename is used only when _pipename is empty. message must not be null, since
        /// EndsWith is called on it.
        /// </summary>
        public void SendToPipe(string defaultPipename, string message)
        {
            if (!message.EndsWith("\0")) message += '\0';

            string errorMessage = string.Empty;
            string pipename = ObjectProvider.GetInstance<IParameters>().GetValue("_pipename");
            pipename = string.IsNullOrEmpty(pipename) ? defaultPipename : pipename;
            Pipe.SendData(string.Format(@"\\.\pipe\{0}", pipename), message, ref errorMessage);               
        }

        #endregion
    }
 }
