using System;
using System.IO;

namespace QUADARIO.SystemTest.AutoFix
{
    /// <summary>
    /// Serves what repairs work on: "EikonEnvironment", "Office", "Registry", and a .reg file by
    /// its name, loaded from the Registration folder of the product's setup folder, where the
    /// deployment manager keeps them.
    /// </summary>
    public class ResourceProvider : IResourceProvider
    {
        private readonly IEikonEnvironment _eikonEnvironment;

        public ResourceProvider(IEikonEnvironment eikonEnvironment)
        {
            _eikonEnvironment = eikonEnvironment;
        }

        public T Get<T>(string name)
        {
            object resource;
            switch (name)
            {
                case "EikonEnvironment":
                    resource = _eikonEnvironment;
                    break;
                case "Office":
                    resource = new InstalledOffice();
                    break;
                case "Registry":
                    resource = new RegistryResource();
                    break;
                default:
                    if (!name.EndsWith(".reg", StringComparison.OrdinalIgnoreCase))
                    {
                        throw new ArgumentException("Unknown resource: " + name);
                    }
                    var regFile = new RegFile();
                    regFile.Load(Path.Combine((string)_eikonEnvironment.GetValue("SetupCacheFolder"), "Registration", name));
                    resource = regFile;
                    break;
            }
            return (T)resource;
        }
    }
}
