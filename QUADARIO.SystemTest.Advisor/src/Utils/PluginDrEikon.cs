/*
 * Bridges tests to a native plugin library. InitTests and TermTests forward to its Init and Term
 * entry points, while RunTest turns a test into a string with Export, passes it by reference to
 * the native Run and feeds the possibly rewritten string back through Import. Each wrapper takes
 * the same lock on the class's Type object, so only one call into the library runs at a time.
 */
using System;
using System.Runtime.InteropServices;
using QUADARIO.SystemTest.Advisor.Tests;

namespace QUADARIO.SystemTest.Advisor.Utils
{
    public class PluginDrEikon
    {
        [DllImport("EikonAdvisorPlugin.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int Init();

        [DllImport("EikonAdvisorPlugin.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int Term();

        [DllImport("EikonAdvisorPlugin.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern int Run([MarshalAs(UnmanagedType.BStr)]ref string data);

        public static void InitTests()
        {
            lock (typeof(PluginDrEikon))
            {
                Init();
            }
        }

        public static void TermTests()
        {
            lock (typeof(PluginDrEikon))
            {
                Term();
            }
        }

        public static int RunTest(string testName, Test test)
        { 
            lock (typeof(PluginDrEikon)) 
            {
                var xml = test.Export(testName);

                var result = 0;
                try
                {
                    // Run's return code is discarded and any exception is swallowed, so RunTest
                    // returns 0 in every case.
                    Run(ref xml);
                    test.Import(xml);

                }
                catch (Exception)
                {

                }

                return result;
            }
        }

    }
}
