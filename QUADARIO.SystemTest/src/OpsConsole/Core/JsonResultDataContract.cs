/*
 * Serializes a stat name and a typed value with DataContractJsonSerializer into a JSON object with
 * the keys Name and value, then decodes the written bytes as UTF-8 text.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace QUADARIO.SystemTest.OpsConsole.Core
{
    [DataContract]
    public class JsonResultDataContract<TResult>
    {
        [DataMember(Name = "Name")]
        public string StatName { get; set; }

        [DataMember(Name = "value")]
        public TResult Value { get; set; }

        public string ToJsonString()
        {
            using (var memoryStream = new MemoryStream())
            {
                var ser = new DataContractJsonSerializer(typeof(JsonResultDataContract<TResult>));
                ser.WriteObject(memoryStream, this);

                return Encoding.UTF8.GetString(memoryStream.ToArray());
            }
        }
    }
}
