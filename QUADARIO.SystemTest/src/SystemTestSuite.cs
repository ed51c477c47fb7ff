/*
 * Enumerates the system test suites that can be chosen, from Prerequisite through All.
 */
using System.Windows.Forms;
using QUADARIO.SystemTest.Groups;
using QUADARIO.SystemTest.Utils.WMI;

namespace QUADARIO.SystemTest
{ 
    /// <summary>
    /// Experimental.
    /// </summary>
    public enum SystemTestSuite
    {
        Prerequisite,
        Information,
        Network,
        PrerequisiteNetwork,
        All
    }
}
