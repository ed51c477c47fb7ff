/*
 * Holds the proxy settings and component list for an install or update, and can load them from a
 * JSON file. The proxy password is kept in memory only as RSA-encrypted bytes and is decrypted on
 * each read. LoadFromFile gets its file access from ObjectProvider and returns null when the file
 * is absent or yields no bytes.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using AdminPortal.ModelsClient;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Security;

namespace QUADARIO.EikonDM.Model
{
    [DataContract]
    public class InstallUpdateParameter
    {
        [DataMember]
        public string ProxyServer { get; set; }
        [DataMember]
        public string ProxyUsername { get; set; }

        /// <summary>
        /// This field is not a data member, so JSON goes through ProxyPassword: writing calls the
        /// getter and emits plaintext, while reading calls the setter, which encrypts again.
        /// </summary>
        private byte[] _encrytedPassword;
        [DataMember]
        public string ProxyPassword
        {
        	get
        	{
                return RSACryptographer.Decrypt(_encrytedPassword);
        	}
        	set
        	{
                _encrytedPassword = RSACryptographer.Encrypt(value);
        	}
        }

        [DataMember]
        public List<PackageInfoForGetNewAddonsWithResult> Component{ get; set; }

        public static InstallUpdateParameter LoadFromFile(string path)
        {
            IFile file = ObjectProvider.GetInstance<IFile>();
            if (!file.Exists(path))
            {
                return null;
            }
            byte[] bytes = file.ReadAllBytes(path);
            if (bytes == null)
            {
                return null;
            }
            DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(InstallUpdateParameter));
            MemoryStream memoryStream = new MemoryStream(bytes);
            // The as cast gives null instead of throwing when the result is not an
            // InstallUpdateParameter.
            InstallUpdateParameter parameter = json.ReadObject(memoryStream) as InstallUpdateParameter;
            memoryStream.Close();
            return parameter;
        }
    }
}
