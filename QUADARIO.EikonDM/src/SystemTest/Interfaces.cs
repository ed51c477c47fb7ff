/*
 * Contracts for the prerequisite system test: a tester that runs checks and lists failed cases, a
 * test that says whether its window is needed, an engine raising start, progress and complete
 * events, and a result with display lists and a summary status.
 */
using System;

using QUADARIO.EikonDM.UI;
using QUADARIO.SystemTest;

namespace QUADARIO.EikonDM.SystemTest
{
    interface ISystemTester
    {
        /// <summary>
        /// Set-only, so the UI object is handed in and cannot be read back.
        /// </summary>
        IUIObject UIObject { set; }

        int RunPrerequisitesCheck();
        System.Collections.Generic.List<string> GetFailedCases();
    }

    interface ISystemTest
    {
        void Initialize();
        bool IsSystemTestWindowRequired();
    }

    interface ISystemTestEngine
    {
        // Events
        event EventHandler<TestStartEventArgs> TestStartEvent;
        event EventHandler<TestCompleteEventArgs> TestCompleteEvent;
        event EventHandler<TestProgressEventArgs> TestProgressEvent;

        // Methods
        void RunTest();
        void SelectTest(SystemTestSuite suite = SystemTestSuite.None);
    }

    interface ISystemTestResult
    {
        DisplayableList List { get; }
        TestStatus SummaryResult { get; }
        DisplayableList AllList { get; }
    }
}
