/*
 * Data contract for a component reply, carrying a refresh flag, the add-on packages with their
 * install results, response text and a timestamp; deserializing needs every member except the
 * error code.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QUADARIO.EikonDM.Model
{
   [DataContract]
   public class ComponentResponse
   {
       /// <summary>
       /// Serialized under the name IsRefreshAll, so the JSON key differs from the property name.
       /// </summary>
       [DataMember(Name = "IsRefreshAll", IsRequired = true)]
       public bool IsRefresh { get; set; }

       [DataMember(Name = "Addons", IsRequired = true)]
       public List<PackageInfoForGetNewAddonsWithResult> Addons { get; set; }

       [DataMember(Name = "ResponseText", IsRequired = true)]
       public string ResponseText { get; set; }

       [DataMember(Name = "ResponseTimestamp", IsRequired = true)]
       public string ResponseTimestamp { get; set; }

       [DataMember(Name = "ErrorCode", IsRequired = false)]
       public string ErrorCode { get; set; }
   }
}
