using System;
using QUADARIO.EikonDM.Factory;

namespace QUADARIO.EikonDM.Log
{
    /// <summary>
    /// Container for other trace methods.  Used with a using() statement to bracket other blocks of log immediate information.
    /// </summary>
    /// <example>
    /// 
    /// 	void Foo()
    /// 	{
    /// 		Logger.Warning("Great stuff is about to happen!");
    /// 		using(new BlocLog("..future stuff about to perform..")) {
    /// 			Foo();
    /// 		}
    /// 		Logger.Warning("That was great stuff!");
    /// 	}
    /// </example>
    class BlocLog : IDisposable
    {
        public BlocLog(string blocName)
        {
            this.blocName = blocName;
            ILogger logger = ObjectProvider.GetInstance<ILogger>();

            // Enter is logged before the level is raised and Leave after it is lowered, so both
            // lines of a bloc sit at the same indentation as the code around it.
            if (logger.CanLogCont(Severity.SevFuncTrace))
            {
                logger.Logf(Severity.SevFuncTrace, "Container", "Enter {0}", blocName);
            }

            logger.IncImbLevel(blocName);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each call lowers the level once, so a bloc must be disposed exactly once to keep the
        /// levels balanced.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ILogger logger = ObjectProvider.GetInstance<ILogger>();

                logger.DecImbLevel();

                if (logger.CanLogCont(Severity.SevFuncTrace))
                {
                    logger.Logf(Severity.SevFuncTrace, "Container", "Leave {0}", blocName);
                }
            }
        }

        string blocName;
    }
}
