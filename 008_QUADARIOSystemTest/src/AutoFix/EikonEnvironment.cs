using System.Collections.Generic;
using System.IO;

namespace QUADARIO.SystemTest.AutoFix
{
    /// <summary>
    /// The installed product's values that .reg files refer to as [NAME], read from the deployment
    /// manager's information at Initialize.
    /// </summary>
    public class EikonEnvironment : IEikonEnvironment
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void Initialize()
        {
            var info = SystemTestProxy.Instance.EikonDMInfo;
            _values["ProductCode"] = info.ProductCode;
            _values["ProductName"] = info.ExistingProduct.Name;
            _values["EXCELTARGET"] = info.ExistingProduct.ExcelTarget.ToString();
            // Like an installer directory property, the parent folder ends with a separator.
            var installFolder = (info.CurrentInstallFolder ?? string.Empty).TrimEnd('\\', '/');
            var parent = Path.GetDirectoryName(installFolder);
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
