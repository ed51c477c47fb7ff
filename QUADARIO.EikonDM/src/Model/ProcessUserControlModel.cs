/*
 * Builds a string of running processes for display, leaving out those named in the
 * _excludeProcesses parameter. A flag picks either the ISystemTool path or the older
 * EikonDM.Instance path, and both pass true for their two options.
 */
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Model
{
    class ProcessUserControlModel
    {
        public string ProcessListString
        {
            get
            {
                var result = string.Empty;
                if (NewEikonDmCode.ShouldBeActivatedForInstallation)
                {
                    var excludeProccess = ObjectProvider.GetInstance<IParameters>().GetValue("_excludeProcesses");
                    var systemTool = ObjectProvider.GetInstance<ISystemTool>();
                    result = systemTool.GetRunningProcesses(excludeProccess, true, true);
                }
                else
                {
                    // Fills result through ref; if nothing is written, the property returns the
                    // empty string.
                    EikonDM.Instance.systemUtilities.CheckForProcess(true, true, ref result, EikonDM.Instance.parameters.GetValue("_excludeProcesses"));
                }
                return result;
            }
        }
    }
}
