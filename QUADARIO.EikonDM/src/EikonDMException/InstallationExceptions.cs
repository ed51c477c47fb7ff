/*
 * Exception types that installer code throws for specific installation failures; every type here
 * derives from InstallationException, so one catch of that base handles them all. Several carry an
 * integer ErrorCode that only their constructor sets. PreprationFailedException has a side effect:
 * building it records a step status through the object provider.
 */
namespace QUADARIO.EikonDM.EikonDMException
{
    class ManageDirectWorkflowExcecption : InstallationException
    {
        public int ErrorCode { get; private set; }

        public ManageDirectWorkflowExcecption(int errorCode, string errorMessage) : base(errorMessage) { ErrorCode = errorCode; }
    }

    class PreprationFailedException : InstallationException
    {
        public int ErrorCode { get; private set; }

        /// <summary>
        /// Chains to the message-only constructor first, which sets ErrorCode to -125 and records
        /// the step status; this body then overwrites the code, so new PreprationFailedException(7,
        /// msg) ends with ErrorCode 7.
        /// </summary>
        public PreprationFailedException(int errorCode, string errorMessage) : this(errorMessage) { ErrorCode = errorCode; }
        public PreprationFailedException(string errorMessage) : base(errorMessage) 
        {
            this.ErrorCode = -125;
            // Resolves the step-status collector from the object provider on every construction. A
            // status already recorded is kept, and only an empty or null one is replaced with the
            // error text.
            Controller.ICollectOpsConsoleDataInstallInfo collectOpsConsoleData = Factory.ObjectProvider.GetInstance<Controller.ICollectOpsConsoleDataInstallInfo>();
            if( string.IsNullOrEmpty(collectOpsConsoleData.GetStepStatus("EKNUPGPRST")))
            {
                collectOpsConsoleData.SetStepStatus("EKNUPGPRST", "Error (Others)");
            }
        }
    }

    class DirectWorkflowInvalidException : InstallationException
    {
        public int ErrorCode { get; private set; }

        /// <summary>
        /// The parameterless and message-only constructors leave ErrorCode at its default of 0.
        /// </summary>
        public DirectWorkflowInvalidException() : base("") { }
        public DirectWorkflowInvalidException(string errorMessage) : base(errorMessage) { }
        public DirectWorkflowInvalidException(int errorCode, string errorMessage) : base(errorMessage) { ErrorCode = errorCode; }
    }

    class DirectWorkflowNotFoundException : InstallationException
    {
        public DirectWorkflowNotFoundException() : base("") { }
        public DirectWorkflowNotFoundException(string errorMessage) : base(errorMessage) { }
    }

    class ExtractEikException : InstallationException
    {
        public ExtractEikException() : base("") { }
        public ExtractEikException(string errorMessage) : base(errorMessage) { }
    }

    class InstallationMutexException : InstallationException
    {
        public InstallationMutexException() : base("") { }
        public InstallationMutexException(string errorMessage) : base(errorMessage) { }
    }

    class InvalidEikException : InstallationException
    {
        public InvalidEikException(string errorMessage) : base(errorMessage) { }
    }

    class SmallEikonDmException : InstallationException
    {
        public int ErrorCode { get; private set; }

        public SmallEikonDmException(int errorCode, string errorMessage) : base(errorMessage) { ErrorCode = errorCode; }
    }

    class SystemTestExcpetion : InstallationException
    {
        public SystemTestExcpetion(int errorCode) : base("") { ErrorCode = errorCode; }

        public int ErrorCode { get; private set; }

        /// <summary>
        /// Not set by the constructor; the thrower assigns it afterwards, so it is null unless set.
        /// </summary>
        public SystemTest.ISystemTester Tester { get; set; }
    }

    class UpdateServiceException : InstallationException
    {
        public UpdateServiceException(string errorMessage) : base(errorMessage) { }
    }
}
