/*
 * Independent Windows desktop helpers. They open a URL, binary-serialise an object, and prompt for
 * credentials through the credui native dialog, splitting the typed name into user and domain.
 * They also read and write XML files with XmlSerializer and locate the folder of this assembly.
 * The only shared state is the buffer-size constants used by the credential prompt.
 */
namespace QUADARIO.SystemTest.Advisor.Utils
    {

    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Text;
    using System.IO;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Xml;
    using System.Xml.Serialization;

    public class Tools
        {
        #region Constants
        // Maximum length of each string component.
        private const int MAX_USER_NAME = 100;
        /// <summary>
        /// This value is both the capacity of the password buffer and the maximum length given to
        /// the native call.
        /// </summary>
        private const int MAX_PASSWORD = 100;
        private const int MAX_DOMAIN = 100;
        #endregion Constants


        #region Native methods imports
        // Import CredUIPromptForCredentials, CredUIParseUserName
        [DllImport("credui", EntryPoint = "CredUIPromptForCredentialsW", CharSet = CharSet.Unicode)]
        private static extern CredUIReturnCodes CredUIPromptForCredentials
            (
            ref CREDUI_INFO creditUR,
            string targetName,
            IntPtr reserved1,
            int iError,
            StringBuilder userName,
            int maxUserName,
            StringBuilder password,
            int maxPassword,
            [MarshalAs(UnmanagedType.Bool)] ref bool pfSave,
            CREDUI_FLAGS flags
            );

        /// <summary>
        /// Splits a full typed user name into separate user and domain parts, written into
        /// caller-supplied buffers of the given maximum sizes.
        /// </summary>
        [DllImport("credui", EntryPoint = "CredUIParseUserNameW", CharSet = CharSet.Unicode)]
        private static extern CredUIReturnCodes CredUIParseUserName(
            string userName,
            StringBuilder user,
            int userMaxChars,
            StringBuilder domain,
            int domainMaxChars
            );

        /// <summary>
        /// Opens a web browser to the specified URL
        /// </summary>
        /// <param name="url">The URL to open</param>
        public static void OpenUrl(string url)
            {
            // The URL is handed to Process.Start as the file to start, so what opens depends on
            // how the system resolves it.
            Process.Start(new ProcessStartInfo(url));
            }
        #endregion

        #region byte <-> object conversion
        /// <summary>
        /// Null input returns null rather than throwing. Otherwise the whole object graph is
        /// written with BinaryFormatter, so every type in it must be serialisable or Serialize
        /// throws.
        /// </summary>
        public static byte[] ObjectToByteArray(object obj)
            {
            if (obj == null)
                return null;
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();
            bf.Serialize(ms, obj);
            return ms.ToArray();
            }
        #endregion

        #region CredUIPromptForCredentials test code
        // These are the various flags that you can specify to modify the behavior
        // of CredUIPromtForCredentials. 
        //
        [Flags]
        public enum CREDUI_FLAGS
            {
            INCORRECT_PASSWORD = 0x1,
            DO_NOT_PERSIST = 0x2,
            REQUEST_ADMINISTRATOR = 0x4,
            EXCLUDE_CERTIFICATES = 0x8,
            REQUIRE_CERTIFICATE = 0x10,
            SHOW_SAVE_CHECK_BOX = 0x40,
            ALWAYS_SHOW_UI = 0x80,
            REQUIRE_SMARTCARD = 0x100,
            PASSWORD_ONLY_OK = 0x200,
            VALIDATE_USERNAME = 0x400,
            COMPLETE_USERNAME = 0x800,
            PERSIST = 0x1000,
            SERVER_CREDENTIAL = 0x4000,
            EXPECT_CONFIRMATION = 0x20000,
            GENERIC_CREDENTIALS = 0x40000,
            USERNAME_TARGET_CREDENTIALS = 0x80000,
            KEEP_USERNAME = 0x100000,
            }

        // Settings passed by reference to CredUIPromptForCredentials.
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CREDUI_INFO
            {
            /// <summary>
            /// PromptForCredentials fills this in itself from Marshal.SizeOf, so callers need not
            /// set it.
            /// </summary>
            public Int32 cbSize;
            public IntPtr hwndParent;
            public String pszMessageText;
            public String pszCaptionText;
            public IntPtr hbmBanner;
            }

        // Return codes from CredUIPromptForCredentials
        public enum CredUIReturnCodes
            {
            /// <summary>
            /// These values are Win32 error codes returned directly by the credui functions.
            /// </summary>
            NO_ERROR = 0,
            ERROR_CANCELLED = 1223,
            ERROR_NO_SUCH_LOGON_SESSION = 1312,
            ERROR_NOT_FOUND = 1168,
            ERROR_INVALID_ACCOUNT_NAME = 1315,
            ERROR_INSUFFICIENT_BUFFER = 122,
            ERROR_INVALID_PARAMETER = 87,
            ERROR_INVALID_FLAGS = 1004,
            ERROR_BAD_ARGUMENTS = 160
            }

        /// <summary>
        /// Prompt the user for credentials to be returned.
        /// </summary>
        /// <param name="parentWindow">The parent window (not used).</param>
        /// <param name="creditUI">A CREDUI_INFO structure with settings for this dialog call</param>
        /// <param name="targetName">Indicates the unique targetname for identification
        ///  of a credential</param>
        /// <param name="netError">A network error code.</param>
        /// <param name="domainName">Output domain name</param>
        /// <param name="userName">Output user name</param>
        /// <param name="password">Output password</param>
        /// <param name="save">Indicates whether or not to savea password</param>
        /// <param name="flags">Flags to control the credentials gathering</param>
        /// <returns>Returns the result code of the dialog.</returns>
        public static CredUIReturnCodes PromptForCredentials(Window parentWindow, ref CREDUI_INFO creditUI, string targetName, int netError, out string domainName, out string userName, out string password, ref bool save, CREDUI_FLAGS flags)
            {
            // The out values start empty, so every return path leaves them assigned, including
            // cancel and error.
            domainName = string.Empty;
            userName = string.Empty;
            password = string.Empty;
            // The native API checks the structure size, so it is set on the caller's struct before
            // the call.
            creditUI.cbSize = Marshal.SizeOf(creditUI);

            StringBuilder userNameSB = new StringBuilder(MAX_USER_NAME);
            StringBuilder passwordSB = new StringBuilder(MAX_PASSWORD);

            CredUIReturnCodes result = CredUIPromptForCredentials(
                ref creditUI,
                targetName,
                IntPtr.Zero,
                netError,
                userNameSB,
                MAX_USER_NAME,
                passwordSB,
                MAX_PASSWORD,
                ref save,
                flags
                );
            // Only a successful prompt leads on to parsing the name. Cancel or any other code is
            // returned with the outputs still empty.
            if (result == CredUIReturnCodes.NO_ERROR)
                {
                string uname = userNameSB.ToString();
                string pass = passwordSB.ToString();
                StringBuilder userNameSB2 = new StringBuilder(MAX_USER_NAME);
                StringBuilder domainNameSB = new StringBuilder(MAX_DOMAIN);
            
                result = CredUIParseUserName(uname,
                    userNameSB2, MAX_USER_NAME,
                    domainNameSB, MAX_DOMAIN);

                // On parse success the user and domain parts are returned separately. On
                // ERROR_INVALID_ACCOUNT_NAME the typed name is kept whole as the user, with an
                // empty domain. For any other parse code the outputs stay empty and the typed
                // password is dropped.
                switch (result)
                    {
                    case CredUIReturnCodes.NO_ERROR:
                        userName = userNameSB2.ToString();
                        domainName = domainNameSB.ToString();
                        password = pass;
                        return result;
                    case CredUIReturnCodes.ERROR_INVALID_ACCOUNT_NAME:
                        userName = uname;
                        domainName = string.Empty;
                        password = pass;
                        return result;
                    default:
                        return result;
                    }

                }
            else // Cancelled or some error, return that code
                {
                return result;
                }
            }

        #endregion CredUIPromptForCredentialTest
        #region Serialization
        /// <summary>
        /// FileMode.Create overwrites an existing file. Serializer errors are traced and then
        /// rethrown; the stream is closed on every path, but the file may be left partly written.
        /// </summary>
        public static void SaveXml<T>(string filename, T data)
            {
            // A null or empty file name throws before any file is created or truncated.
            if (string.IsNullOrEmpty(filename))
                throw new ArgumentException("filename");
            // When T is a value type this check never triggers.
            if (data == null)
                throw new ArgumentNullException("data");
            try
            {
                using (FileStream fs = new FileStream(filename, FileMode.Create))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    serializer.Serialize(fs, data);
                    fs.Close();
                }
            }
            catch(Exception ex)
            {
                Trace.TraceError(ex.Message);
                throw;
            }
            }

        /// <summary>
        /// Returns default(T) both when the file does not exist and when reading or deserialising
        /// fails. Failures are logged, not thrown, so callers cannot tell the two cases apart.
        /// </summary>
        public static T LoadXml<T>(string filename)
            {
            if (string.IsNullOrEmpty(filename))
                throw new ArgumentException("filename");

            T results = default(T);
            if (File.Exists(filename))
                {
                StreamReader reader = new StreamReader(filename);
                try
                    {
                    XmlSerializer deserializer = new XmlSerializer(typeof(T));
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // DTDs are skipped and no resolver is set, so external DTDs and entities are
                    // never fetched while reading.
                    settings.DtdProcessing = DtdProcessing.Ignore;
                    settings.XmlResolver = null;
                    using (XmlReader xmlReader = XmlReader.Create(reader, settings))
                        results = (T)deserializer.Deserialize(xmlReader);
                    }
                catch (Exception ex)
                    {
                    CLogger.Instance.LogMessage(ex.Message, CLogger.LogLevel.Error);
                    }
                finally
                {
                    // The reader is closed in finally, so the file is released even when
                    // deserialisation fails.
                    reader.Close();
                }
                }
            return results;
            }
        #endregion

        #region Folder management
        /// <summary>
        /// This is the directory of the assembly that contains Tools, which is not necessarily the
        /// process's current directory.
        /// </summary>
        static public string GetLocalFolder()
            {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        #endregion
        }
    }
