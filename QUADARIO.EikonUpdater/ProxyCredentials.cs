using System;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text;

namespace QUADARIO.EikonUpdater
{
    /// <summary>
    /// Proxy server and account for the update server. The account given by the update message
    /// may be missing; the product's own proxy account is used then.
    /// </summary>
    public class ProxyCredentials
    {
        public string Server { get; private set; }
        public string Username { get; private set; }
        public string Password { get; private set; }
        /// <summary>
        /// The domain is not used: the proxy account carries none.
        /// </summary>
        public ProxyCredentials(string server, string username, string password, string domain)
        {
            Server = server;
            Username = username;
            Password = password;
        }

        /// <summary>
        /// When user name or password is empty, both are taken from the product's proxy account
        /// ("user password" in the shared memory "FDM_ProxyUserFileMapping"), or left empty when
        /// there is none. The server is kept.
        /// </summary>
        public void TryToUseEikonCredentials()
        {
            if (!string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password))
            {
                return;
            }
            Username = string.Empty;
            Password = string.Empty;
            try
            {
                using (var map = MemoryMappedFile.OpenExisting("FDM_ProxyUserFileMapping"))
                using (var reader = new StreamReader(map.CreateViewStream(), Encoding.Unicode))
                {
                    var account = reader.ReadToEnd().Split('\0')[0].Split(' ');
                    if (account.Length == 2)
                    {
                        Username = account[0];
                        Password = account[1];
                    }
                }
            }
            catch (Exception)
            {
                // No product proxy account: the credentials stay empty.
            }
        }
    }
}
