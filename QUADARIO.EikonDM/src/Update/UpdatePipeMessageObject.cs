/*
 * Parses a JSON update message into a nested object: the root's message holds a command string and
 * a parameter object of settings. LoadFromString encodes the text and lets
 * DataContractJsonSerializer fill the public fields, matching JSON keys to field names exactly.
 */
using System;
using System.Text;
using System.Runtime.Serialization.Json;
using System.IO;

namespace QUADARIO.EikonDM.Update
{
    /// <summary>
    /// Every setting is a string, so flags and timeouts arrive as text for callers to convert; a
    /// key absent from the JSON leaves its field null.
    /// </summary>
    public class UpdatePipeMessageParameter
    {
        public String cookiename;
        public String cookievalue;
        public String uuid;
        public String proxyserver;
        public String proxyusername;
        public String proxypassword;
        public String updaterserverurl;
        public String deploymentmode;
        public String downloadthrottle;
        public String enabledownloadresume;
        public String enableinterneturl;
        public String enablesha256;
        public String enablehttps;
        public String downloadinfotimeout;
        public String opsfilelocation;

    }

    public class UpdatePipeMessage
    {
        public String command;
        public UpdatePipeMessageParameter parameter;
    }

    public class UpdatePipeMessageObject
    {
        public UpdatePipeMessage message;
        
        public static UpdatePipeMessageObject LoadFromString(String registerInformation)
        {
            DataContractJsonSerializer dataContractJsonSerializer = new DataContractJsonSerializer(typeof(UpdatePipeMessageObject));
            // The reader detects UTF-16 from the bytes, so Unicode encoding matches what it reads.
            MemoryStream memoryStream = new MemoryStream(Encoding.Unicode.GetBytes(registerInformation));
            // Malformed JSON throws a SerializationException instead of returning null.
            UpdatePipeMessageObject result = (UpdatePipeMessageObject)dataContractJsonSerializer.ReadObject(memoryStream);
            memoryStream.Close();
            return result;
        }
    }
}
