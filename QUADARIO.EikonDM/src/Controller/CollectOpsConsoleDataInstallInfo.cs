/*
 * Tracks elapsed time and status strings for named install steps and reports them through an
 * ops-console wrapper when one can be built. Callers pair start and stop calls for each step. Each
 * stop adds the elapsed span to a running total and stores it as an ISO 8601 duration in the
 * step-status map. SetStepStatus can overwrite that string, and the Write methods send step
 * statuses one at a time. SetStatus and FlushStatus keep a separate map that is sent as one batch.
 * Without a wrapper, values are still stored, but none are sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Utilities;

namespace QUADARIO.EikonDM.Controller
{
    internal class CollectOpsConsoleDataInstallInfo : ICollectOpsConsoleDataInstallInfo
    {
        /// <summary>
        /// Holds open timing intervals by step name. An entry exists only between a start and its
        /// matching stop.
        /// </summary>
        private readonly Dictionary<string, DateTime> _startTimeDic;
        /// <summary>
        /// Accumulated duration per step across all completed start/stop pairs.
        /// </summary>
        private readonly Dictionary<string, TimeSpan> _totalTimeDic;
        /// <summary>
        /// Holds the string written for each step: either a formatted duration or a caller's
        /// status, whichever was stored last.
        /// </summary>
        private readonly Dictionary<string, string> _dictStepStatus;
        /// <summary>
        /// Separate status map, sent only by FlushStatus and never touched by the timing methods.
        /// </summary>
        private readonly Dictionary<string, string> _dictStatus;
        /// <summary>
        /// Stays null when no location is configured, the folder cannot be made, or construction
        /// throws. Every send checks for null first.
        /// </summary>
        private readonly OpsConsoleWrapper _opsConsoleWrapper;

        public CollectOpsConsoleDataInstallInfo()
        {
            _startTimeDic = new Dictionary<string, DateTime> ();
            _totalTimeDic = new Dictionary<string, TimeSpan> ();
            _dictStepStatus = new Dictionary<string, string> ();
            _dictStatus = new Dictionary<string, string> ();

            IParameters parameters = ObjectProvider.GetInstance<IParameters>();
            string opsConsoleLocation = parameters.GetValue("_opsConsoleLocation");

            if (string.IsNullOrEmpty(opsConsoleLocation))
            {
                return;
            }

            IDirectory directory = ObjectProvider.GetInstance<IDirectory>();

            // An existing folder is used as is. Otherwise creation is attempted, and a failure
            // leaves the wrapper null.
            if (!directory.Exists(opsConsoleLocation) && !directory.CreateDirectory(opsConsoleLocation))
            {
                Logger.Instance.Trace("The _opsConsoleLocation value is invalid: {0}", opsConsoleLocation);
                return;
            }

            try
            {
                _opsConsoleWrapper = new OpsConsoleWrapper(opsConsoleLocation.EnclosedByDoubleQuote());
            }
            catch (Exception e)
            {
                // The failure is logged but not rethrown, so collecting still works without
                // reporting.
                Logger.Instance.Trace("Could not create instance of ops console with error {0}", e.Message);
            }
        }

        private static string TimeSpanToIso8601(TimeSpan timeSpan)
        {
            try
            {
                // The span is rebuilt from its total milliseconds and formatted as an XML
                // duration; for example, 90 seconds gives "PT1M30S". Any exception yields an empty
                // string.
                return XmlConvert.ToString(TimeSpan.FromMilliseconds(timeSpan.TotalMilliseconds));
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// start to collect time.
        /// </summary>
        /// <param name="stepToBeCollected">The name of the time {InstallPrerequisites_Extraction}.</param>
        public void StartCollectTimeForProcess(string stepToBeCollected)
        {
            ObjectProvider.GetInstance<ILogger>().Information("Start collect time for stat [{0}].", stepToBeCollected);
            // Starting a step that is already open overwrites its start time, which discards the
            // unfinished interval.
            _startTimeDic[stepToBeCollected] = DateTime.Now;
        }

        /// <summary>
        /// stop to collect time.
        /// If already has the KeyName in _totalTimeDic, it means it's not the first time to stop it.
        /// Then, we will add current time into the original one.
        /// </summary>
        /// <param name="stepToBeCollected">The step/process to be collected.</param>
        public void StopCollectTimeForProcess(string stepToBeCollected)
        {
            // A stop without a matching start is ignored, so a repeated stop adds nothing.
            if (!_startTimeDic.ContainsKey(stepToBeCollected))
            {
                return;
            }

            ObjectProvider.GetInstance<ILogger>().Information("Stop collect time for stat [{0}].", stepToBeCollected);
            DateTime start = _startTimeDic[stepToBeCollected];
            // Removing the start entry closes the interval, so the next stop needs a new start.
            _startTimeDic.Remove(stepToBeCollected);
            TimeSpan diff = DateTime.Now - start;
            // Example: intervals of 2 s and then 3 s give a total of 5 s, stored as "PT5S".
            if (_totalTimeDic.ContainsKey(stepToBeCollected))
            {
                _totalTimeDic[stepToBeCollected] += diff;
            }
            else
            {
                _totalTimeDic[stepToBeCollected] = diff;
            }
            // This replaces any status that SetStepStatus stored earlier for the same step.
            _dictStepStatus[stepToBeCollected] = TimeSpanToIso8601(_totalTimeDic[stepToBeCollected]);
        }

        public string GetStepStatus(string stepToBeCollected)
        {
            if (_dictStepStatus.ContainsKey(stepToBeCollected))
            {
                return _dictStepStatus[stepToBeCollected];
            }

            return string.Empty;
        }

        public void SetStepStatus(string stepToBeCollected, string status)
        {
            // Null or empty names are ignored, but whitespace names are accepted.
            if (string.IsNullOrEmpty(stepToBeCollected))
            {
                return;
            }
            _dictStepStatus[stepToBeCollected] = status;
            ObjectProvider.GetInstance<ILogger>().Information("Set Stat [{0}]: {1}", stepToBeCollected, status);
        }

        public void WriteStatResultToOpsConsole(string stepToBeCollected)
        {
            // Unknown step names do nothing, and logging happens even without a wrapper.
            if (_dictStepStatus.ContainsKey(stepToBeCollected))
            {
                string status = _dictStepStatus[stepToBeCollected];
                ObjectProvider.GetInstance<ILogger>().Information("Write Stat [{0}]: {1}", stepToBeCollected, status);
                if (_opsConsoleWrapper != null)
                {
                    _opsConsoleWrapper.WriteStatResult(stepToBeCollected, status);
                }
            }
        }

        public void SetAndWriteStatResultToOpsConsole(string stepToBeCollected, string status)
        {
            SetStepStatus(stepToBeCollected, status);
            WriteStatResultToOpsConsole(stepToBeCollected);
        }

        public void StopCollectTimeForAllSteps()
        {
            // The count is taken first because each stop removes one start entry. Taking the first
            // key each time leaves no open intervals.
            int count = _startTimeDic.Count;
            for (int i = 0; i < count; i++)
            {
                StopCollectTimeForProcess(_startTimeDic.First().Key);
            }
        }

        public void WriteStatResultToOpsConsoleForAllSteps()
        {
            foreach (var item in _dictStepStatus)
            {
                WriteStatResultToOpsConsole(item.Key);
            }
        }

        public void SetStatus(string stepToBeCollected, string status)
        {
            if (string.IsNullOrEmpty(stepToBeCollected))
            {
                return;
            }
            // Kept apart from step statuses, so these values reach the console only through
            // FlushStatus.
            _dictStatus[stepToBeCollected] = status;
            ObjectProvider.GetInstance<ILogger>().Information("Set Stat [{0}]: {1}", stepToBeCollected, status);
        }

        public void FlushStatus()
        {
            if (_opsConsoleWrapper == null)
            {
                return;
            }

            // All entries are sent in one call as a Stat sequence. The map is not cleared, so a
            // later flush sends them again.
            _opsConsoleWrapper.WriteStatAops(_dictStatus.Select(stat => new Stat { StatName = stat.Key, StatVal = stat.Value }));
        }
    }
}
