/*
 * Reports how long the first process named Eikon has been running, as an XML duration string. If
 * no such process exists, the result is an empty string. If reading its start time fails, the
 * error is logged and the result is also empty.
 */
using System;
using System.Diagnostics;
using System.Xml;
using QUADARIO.SystemTest.OpsConsole.Core;

namespace QUADARIO.SystemTest.OpsConsole.TestCases
{
    internal class EikonSessionTimeTestcase : BaseTestCase<string>
    {

        //Initialize with test name
        public EikonSessionTimeTestcase() : base("EKNSESTIME")
        {
        }

        //OperationSystemConsoleHost.exe EKNSESTIME 

        protected override string RunTestCase()
        {
            string output = string.Empty;

            Process[] eikonProcesses = Process.GetProcessesByName("Eikon");
            if (eikonProcesses.Length <= 0)
            {
                return string.Empty;
            }

            try
            {
                // When several processes share the name, only the first entry returned by
                // GetProcessesByName is used. The time is measured from its start to the local
                // clock now.
                DateTime eikonStartTime = eikonProcesses[0].StartTime;
                TimeSpan sessionTime = DateTime.Now.Subtract(eikonStartTime);
                    
                // XmlConvert writes an ISO 8601 duration. For example, 1 hour 30 minutes becomes
                // "PT1H30M".
                output = XmlConvert.ToString(TimeSpan.FromMilliseconds(sessionTime.TotalMilliseconds));
            }
            catch (Exception ex)
            {
                Logger.Trace("EikonSessionTimeTestCase.RunTestCase(): Error occur while getting session time = " + ex.Message, new object[0]);
            }

            return output;
        }
    }
}
