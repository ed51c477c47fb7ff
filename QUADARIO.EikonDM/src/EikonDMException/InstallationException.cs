/*
 * An exception that carries an installation error code, which defaults to -125 when only a message
 * is given. Setting CollectDataBlockedByState also raises CollectDataIsNeeded. SetStatusOpsConsole
 * forwards OpsConsoleStep and OpsConsoleStatus to the ICollectOpsConsoleDataInstallInfo instance
 * from ObjectProvider, so both should be set before it is called. The two subclasses pass only a
 * message and keep the default code.
 */
using System;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Model;

namespace QUADARIO.EikonDM.EikonDMException
{
    internal class InstallationException : Exception
    {
        private UpgradeBlockedByState _collectDataBlockedByState;

        public InstallationException(string errorMessage) : base(errorMessage)
        {
            ErrorCode = -125;
        }

        /// <summary>
        /// Chains to the message constructor, which sets -125, and then overwrites that with the
        /// given code.
        /// </summary>
        public InstallationException(int errorCode, string errorMessage)
            : this(errorMessage)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }

        public bool CollectDataIsNeeded { get; set; }

        public UpgradeBlockedByState CollectDataBlockedByState
        {
            get { return _collectDataBlockedByState; }
            set
            {
                // Raised on any assignment, even null; only a direct assignment to
                // CollectDataIsNeeded lowers it again.
                CollectDataIsNeeded = true;
                _collectDataBlockedByState = value;
            }
        }

        public string OpsConsoleStep { get; set; }

        public string OpsConsoleStatus { get; set; }

        public void SetStatusOpsConsole()
        {
            var collectOpsConsoleData = ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>();
            collectOpsConsoleData.SetStepStatus(OpsConsoleStep, OpsConsoleStatus);
        }
    }

    internal class BuildToBeInstalledProductException : InstallationException
    {
        public BuildToBeInstalledProductException(string errorMessage) : base(errorMessage)
        {
        }
    }

    internal class CheckRunningProcessesException : InstallationException
    {
        public CheckRunningProcessesException(string errorMessage) : base(errorMessage)
        {
        }
    }
}
