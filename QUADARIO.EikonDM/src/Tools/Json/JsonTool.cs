using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Update;
using static QUADARIO.EikonUpdater.WriteUpgradeData;

namespace QUADARIO.EikonDM.Tools.Json
{
    /// <summary>
    /// Json tool
    /// </summary>
    internal class JsonTool : IJsonTool
    {
        /// <summary>
        /// logger instance
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// initializes a new instance of Json tool
        /// </summary>
        internal JsonTool()
        {
            _logger = ObjectProvider.GetInstance<ILogger>();
        }

        /// <summary>
        /// serialize an object T to string type instance
        /// </summary>
        /// <typeparam name="T">object type</typeparam>
        /// <param name="updatesData">T object</param>
        /// <returns>serialize string instance value</returns>
        public string Get<T>(T updatesData)
        {
            // On failure the empty string is returned, so callers see "" rather than an exception.
            var jsonString = string.Empty;

            try
            {
                // The using block allows the runtime to dispose the object. 
                // which is required by the DataContractJsonSerializer 
                using (var ms = new MemoryStream())
                {
                    var serializer = new DataContractJsonSerializer(typeof(T));

                    // Serialize the data contract object to a JSON file.
                    serializer.WriteObject(ms, updatesData);
                    // The serializer writes UTF-8, so the bytes are decoded with the same
                    // encoding.
                    jsonString = Encoding.UTF8.GetString(ms.ToArray());
                }

                // Return serialize result
                return jsonString;
            }
            catch (Exception e)
            {
                _logger.Trace("Cannot convert to json string, error:" + e.Message);

                // Return fail status
                return jsonString;
            }
        }

        /// <summary>
        /// deserialize a string instance to a WriteUpgradeInfo object
        /// </summary>
        /// <param name="jsonString">string instance which need to deserialize</param>
        /// <returns>WriteUpgradeInfo object</returns>
        public WriteUpgradeInfo JsonDeserializeWriteUpgradeInfo(string jsonString)
        {
            // Callers always get an object; on empty input or any error its fields keep their
            // defaults.
            WriteUpgradeInfo updateInfo = new WriteUpgradeInfo();

            try
            {
                // Validate message
                if (string.IsNullOrEmpty(jsonString))
                {
                    return updateInfo;
                }

                // Covert jsonString to UpdatePipeMessageObject
                UpdatePipeMessageObject messageValue = UpdatePipeMessageObject.LoadFromString(jsonString);

                // Prepare information
                updateInfo.CookieName = messageValue.message.parameter.cookiename;
                updateInfo.CookieValue = messageValue.message.parameter.cookievalue;
                updateInfo.ProxyPassword = messageValue.message.parameter.proxypassword;
                updateInfo.ProxyServer = messageValue.message.parameter.proxyserver;
                updateInfo.ProxyUsername = messageValue.message.parameter.proxyusername;
                updateInfo.UpdateServerUrl = messageValue.message.parameter.updaterserverurl;
                updateInfo.Uuid = messageValue.message.parameter.uuid;

                // Return updateInfo
                return updateInfo;
            }
            catch (Exception e)
            {
                _logger.Trace("Cannot convert to WriteUpgradeInfo json string, error:" + e.Message);

                // Return fail status
                return updateInfo;
            }
        }

        /// <summary>
        /// deserialize a string instance to a type T instance
        /// </summary>
        /// <typeparam name="T">object type</typeparam>
        /// <param name="jsonString">string instance which need to deserialize</param>
        /// <returns>T instance</returns>
        public T JsonDeserialize<T>(string jsonString)
        {
            try
            {
                var serializer = new DataContractJsonSerializer(typeof(T));

                // A null input makes GetBytes throw, and the catch gives a default instance.
                var ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonString));
                var tInstance = (T)serializer.ReadObject(ms);

                return tInstance;
            }
            catch (Exception)
            {
                // Needs a public parameterless constructor; otherwise this throws out of the
                // catch. For a string type, it throws.
                return (T)Activator.CreateInstance(typeof(T));
            }
        }
    }
}
