using System;
using System.Diagnostics;
using System.IO;
using QUADARIO.SystemTest.Core;

namespace QUADARIO.SystemTest.Watchdog
{
    /// <summary>
    /// The file that keeps the results of a run as its tests finish, so that the watchdog process
    /// can still submit them when the run ends without doing so itself.
    /// </summary>
    public class TestResultWatchDog
    {
        private static readonly TestResultWatchDog _instance = new TestResultWatchDog();
        private readonly object _syncLock = new object();
        private string _watchDogFile;
        private TestResultDocument _document;

        public static TestResultWatchDog Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Chooses the file of this run, in the log folder, named after this process; the file is
        /// written once the tests start.
        /// </summary>
        public string CreateTestResultWatchdogFile()
        {
            lock (_syncLock)
            {
                _document = null;
                _watchDogFile = Path.Combine(SystemTestProxy.Instance.EikonDMInfo.LogPath,
                    string.Format("SystemTestWatchdog_{0}.xml", Process.GetCurrentProcess().Id));
                return _watchDogFile;
            }
        }

        /// <summary>
        /// Writes the result header of the run's test list, with no test case yet.
        /// </summary>
        public void CreateWatchDogFile(DisplayableList testList, bool silent)
        {
            lock (_syncLock)
            {
                if (_watchDogFile == null)
                {
                    return;
                }
                _document = new TestResultDocument(testList, silent);
                if (_document.GenerateWatchDogFile(_watchDogFile, silent) == null)
                {
                    _document = null;
                }
            }
        }

        /// <summary>
        /// Adds a finished test to the file, once.
        /// </summary>
        public void WriteOneTestCase(Test test)
        {
            lock (_syncLock)
            {
                if (_document == null || !test.IsIncludeInReport || _document.IsTestCaseContained(test))
                {
                    return;
                }
                try
                {
                    _document.AppendTestCase(test);
                    _document.SaveAsXml(_watchDogFile);
                }
                catch (Exception e)
                {
                    Logger.Warning("TestResultWatchDog.WriteOneTestCase(): cannot write {0}: {1}", _watchDogFile, e.Message);
                }
            }
        }

        /// <summary>
        /// The run has taken care of its results: nothing is left for the watchdog.
        /// </summary>
        public void DeleteWatchDogFile()
        {
            lock (_syncLock)
            {
                _document = null;
                try
                {
                    if (_watchDogFile != null && File.Exists(_watchDogFile))
                    {
                        File.Delete(_watchDogFile);
                    }
                }
                catch (Exception e)
                {
                    Logger.Warning("TestResultWatchDog.DeleteWatchDogFile(): cannot delete {0}: {1}", _watchDogFile, e.Message);
                }
            }
        }
    }
}
