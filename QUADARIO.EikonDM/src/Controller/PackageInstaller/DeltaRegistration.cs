/*
 * Plain data holders: each RegistrationEntry pairs a registration key with a list of name/value
 * dictionaries, and DeltaRegistrationInfo keeps separate entry lists for active setup and for
 * registration.
 */
using System.Collections.Generic;

namespace QUADARIO.EikonDM.Controller.PackageInstaller
{
    internal class RegistrationEntry
    {
        public string RegistrationKey { get; set; }
        public List<Dictionary<string, string>> NameValueDict { get; set; }
    }

    internal class DeltaRegistrationInfo
    {
        public List<RegistrationEntry> DeltaActiveSetup { get; set; }
        public List<RegistrationEntry> DeltaRegistration { get; set; }
    }
}
