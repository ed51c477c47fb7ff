using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.AutoFix
{
    /// <summary>
    /// The installed product's values that .reg files refer to as [NAME], and its setup folder, read
    /// at Initialize from the product as it stands: the Eikon.xml that TRD_Location.xml beside the
    /// exe names, as the deployment manager's Parameters finds it. With no product they are empty.
    /// </summary>
    public class EikonEnvironment : IEikonEnvironment
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void Initialize()
        {
            var location = AssemblyLoader.GetFullPath("TRD_Location.xml");
            var eikonXml = File.Exists(location) ? AssemblyLoader.GetFullPath((string)XDocument.Load(location).Root.Element("Location") ?? string.Empty) : string.Empty;
            var product = File.Exists(eikonXml) ? XDocument.Load(eikonXml).Root : new XElement("Product");
            _values["ProductCode"] = (string)product.Element("MSIProductCode") ?? string.Empty;
            _values["ProductName"] = (string)product.Element("Name") ?? string.Empty;
            // As the deployment manager reads it, an empty target means no Excel.
            var excelTarget = (string)product.Element("ExcelTarget");
            _values["EXCELTARGET"] = string.IsNullOrEmpty(excelTarget) ? "Noexcel" : excelTarget;
            _values["SetupCacheFolder"] = (string)product.Element("SetupCacheFolder") ?? string.Empty;
            // Like an installer directory property, the parent folder ends with a separator.
            var installFolder = ((string)product.Element("InstallFolder") ?? string.Empty).TrimEnd('\\', '/');
            var parent = installFolder.Length == 0 ? null : Path.GetDirectoryName(installFolder);
            _values["PARENTINSTALLDIR"] = string.IsNullOrEmpty(parent) ? string.Empty : parent + "\\";
        }

        /// <summary>
        /// Null for a name Initialize did not set. An environment the auto-fix resources hand out
        /// uninitialized is filled at its first read.
        /// </summary>
        public object GetValue(string name)
        {
            if (_values.Count == 0)
            {
                Initialize();
            }
            object value;
            return _values.TryGetValue(name, out value) ? value : null;
        }
    }
}
