using System;
using System.Security.Cryptography;
using System.Text;
using QUADARIO.EikonDM.Tools;

namespace QUADARIO.EikonDM.Tools.Security
{
    /// <summary>
    /// RSA Cryptographer class
    /// </summary>
    internal class RSACryptographer
    {
        /// <summary>
        /// The key pair is made once per process, so the data can only be decrypted in the same
        /// process that encrypted it.
        /// </summary>
        private static readonly RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();

        /// <summary>
        ///  Encrypts a clear string and returns it encrypted.
        /// </summary>
        /// <param name="data">clear data</param>
        /// <returns>encrypted data</returns>
        internal static byte[] Encrypt(string data)
        {
            try
            {
                var encoder = new UnicodeEncoding();
                // UTF-16 bytes; with PKCS#1 v1.5 padding a 1024-bit key fits at most 117 bytes,
                // i.e. 58 characters.
                byte[] bytesToEncrypt = encoder.GetBytes(data);
                return Encrypt(bytesToEncrypt);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Decrypts an encrypted byte array into a clear string.
        /// </summary>
        /// <param name="DataToDecrypt">encrypted data</param>
        /// <returns>clear data</returns>
        internal static string Decrypt(byte[] DataToDecrypt)
        {
            try
            {
                byte[] RawDecryptedContent = DecryptToBytes(DataToDecrypt);
                var encoder = new UnicodeEncoding();

                // A null from DecryptToBytes makes GetString throw, and the outer catch returns
                // null.
                string decryptedContent = encoder.GetString(RawDecryptedContent);
                // An all-whitespace result comes back as empty; a failure gives null.
                return string.IsNullOrWhiteSpace(decryptedContent) ? string.Empty : decryptedContent;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Encrypts a byte array and returns the encrypted byte array.
        /// </summary>
        /// <param name="DataToEncrypt">byte array instance to be encrypted</param>
        /// <returns>encrypted byte array</returns>
        private static byte[] Encrypt(byte[] DataToEncrypt)
        {
            try
            {
                // Create a new instance of RSACryptoServiceProvider.
                // Export the key information to an RSAParameters object.

                RSAParameters RSAKeyInfo = RSA.ExportParameters(false);

                byte[] encryptedBytes;

                using (var RSAservice = new RSACryptoServiceProvider())
                {
                    // Import key parameters into RSA and encrypt data
                    RSAservice.ImportParameters(RSAKeyInfo);

                    // False selects PKCS#1 v1.5 padding instead of OAEP; Decrypt must use the same
                    // setting.
                    encryptedBytes = RSAservice.Encrypt(DataToEncrypt, false);
                }

                return encryptedBytes;
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        /// <summary>
        /// Decrypts a byte array and returns the decrypted byte array.
        /// </summary>
        /// <param name="DataToDecrypt">byte array instance to be decrypted</param>
        /// <returns>decrypted byte array</returns>
        private static byte[] DecryptToBytes(byte[] DataToDecrypt)
        {
            try
            {
                // Export the private key information to an RSAParameters object.

                RSAParameters RSAKeyInfo = RSA.ExportParameters(true);

                byte[] decryptedBytes;

                using (var RSAservice = new RSACryptoServiceProvider())
                {
                    // Import key parameters into RSA and decrypt data
                    RSAservice.ImportParameters(RSAKeyInfo);

                    decryptedBytes = RSAservice.Decrypt(DataToDecrypt, false);
                }

                return decryptedBytes;
            }
            catch (CryptographicException)
            {
                return null;
            }
        }
    }
}
