using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace QUADARIO.EikonDM.Tools.OpsConsole
{
    /// <summary>
    /// provides a DataContract class for OPS Console result
    /// </summary>
    /// <typeparam name="TResult">Result type</typeparam>
    [DataContract]
    public class OpsConsoleResultDataContract<TResult>
    {
        /// <summary>
        /// Gets or sets stat name
        /// </summary>
        [DataMember(Name = "Name")]
        public string StatName
        { get; set; }

        /// <summary>
        /// Gets or sets value
        /// </summary>
        [DataMember(Name = "value")]
        public TResult Value
        { get; set; }

        /// <summary>
        /// Convert to json string
        /// </summary>
        /// <returns>json string instance</returns>
        public string ToJsonString()
        {
            // The JSON keys are "Name" and "value", as set on the members.
            using (var ms = new MemoryStream())
            {
                var serializer = new DataContractJsonSerializer(typeof(OpsConsoleResultDataContract<TResult>));
                serializer.WriteObject(ms, this);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }
    }
}
