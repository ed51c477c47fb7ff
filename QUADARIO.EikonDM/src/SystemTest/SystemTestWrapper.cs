using QUADARIO.EikonDM.Communication;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Configuration;

namespace QUADARIO.EikonDM.SystemTest
{
    /// <summary>
    /// The system test as the new code reaches it through ObjectProvider: Initialize hands the
    /// EikonDM's log and information to the system test, then the prerequisites check runs as the
    /// Tester does.
    /// </summary>
    internal class SystemTestWrapper : Tester, ISystemTest
    {
        public SystemTestWrapper() : base(ObjectProvider.GetInstance<IEikonDM>())
        {
        }

        public void Initialize()
        {
            Engine = new SystemTestEngine();
        }

        /// <summary>
        /// The tests window opens at once unless the system test was started on its own
        /// (_systemTestStandAlone=true), where the country must be chosen first.
        /// </summary>
        public bool IsSystemTestWindowRequired()
        {
            return ObjectProvider.GetInstance<IParameters>().GetValue("_systemTestStandAlone") != "true";
        }
    }
}
