/*
 * Gives the system's default code page and converts text to and from Base64 over UTF-8 bytes. Both
 * conversions report failure through a false result and an empty out string, logging the exception
 * message at trace level instead of throwing.
 */
using System;
using System.Text;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Tools.System
{
    internal class EncodingImpl : IEncoding
    {
        private readonly ILogger _logger;

        internal EncodingImpl()
        {
            _logger = ObjectProvider.GetInstance<ILogger>();
        }

        public int GetDefaultCodePage()
        {
            return Encoding.Default.CodePage;
        }

        public bool ConvertStringToBase64(string textToEncrypt, out string encryptedString)
        {
            try
            {
                // A null input throws here and is reported as false with an empty result.
                byte[] clearBytes = Encoding.UTF8.GetBytes(textToEncrypt);
                encryptedString = Convert.ToBase64String(clearBytes);
                return true;
            }
            catch (Exception e)
            {
                _logger.Trace("Cannot convert string to Base64String, error:" + e.Message);
                encryptedString = string.Empty;
                return false;
            }
        }

        public bool ConvertStringFromBase64(string cipherText, out string decryptedString)
        {
            try
            {
                // For example "ab" encodes to "YWI=" and decodes back; text that is not valid
                // Base64, such as one with a wrong length, fails here.
                byte[] cipherBytes = Convert.FromBase64String(cipherText);
                decryptedString = Encoding.UTF8.GetString(cipherBytes);
                return true;
            }
            catch (Exception e)
            {
                _logger.Trace("Cannot convert Base64String to string, error:" + e.Message);
                decryptedString = string.Empty;
                return false;
            }
        }
    }
}
