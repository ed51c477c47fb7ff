/*
 * Data contract for one selected test case in the metadata JSON: its name and its list of
 * parameter objects.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QUADARIO.SystemTest.OpsConsole.Core
{
    [DataContract]
    public class TestCaseWithParams
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "params")]
        public List<object> ParamsObjects { get; set; }
    }
}
