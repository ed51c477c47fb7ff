namespace QUADARIO.EikonDM.Tools.System
{
	#region IEncoding Interface
	/// <summary>
	/// IEncoding Interface
	/// </summary>
	interface IEncoding
    {
        /// <summary>
        /// Returns the system default code page number for text conversion.
        /// </summary>
        int GetDefaultCodePage();

        /// <summary>
        /// Used to convert input into base64 for password handling
        /// </summary>
        /// <param name="textToEncrypt"></param>
        /// <param name="encryptedString"></param>
        /// <returns></returns>
        bool ConvertStringToBase64(string textToEncrypt, out string encryptedString);

        /// <summary>
        /// Used to convert input from base64 for password handling
        /// </summary>
        /// <param name="cipherText"></param>
        /// <param name="decryptedString"></param>
        /// <returns></returns>
        bool ConvertStringFromBase64(string cipherText, out string decryptedString);
    }
	#endregion
}
