/*
 * Runs the FIXREGKEY_EXCEL command through CommandExecutor the way the service starts it, after
 * creating a TypeLib key under HKCR, and checks that the command returns 0 and the key is gone.
 * Console output is discarded during the run and restored afterwards. The key is deleted in
 * finally whether or not the command removed it.
 */
using System;
using System.IO;
using Microsoft.Win32;
using QUADARIO.EikonDM;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Configuration;
using Xunit;

namespace EikonDM.Tests.CommandJobs
{
    /// <summary>FIXREGKEY_EXCEL as the service runs it: Parameters.Build, then CommandExecutor in silent mode.</summary>
    public class FixRegKeyExcelTests
    {
        [Fact]
        public void FixRegKeyExcel_RunByService_RemovesTheConflictingTypeLibKey()
        {
            const string typeLib = @"TypeLib\{2DF8D04C-5BFA-101B-BDE5-00AA0044DE52}\2.8";
            var stdout = Console.Out;
            Registry.ClassesRoot.CreateSubKey(typeLib).SetValue("", "Skype");
            try
            {
                using (var tree = new EikonDM.Tests.Controllers.ProductTree("X", "4.0.40000", "", "_execute=FIXREGKEY_EXCEL", "_silentMode=1", "_runByService=1", "_forceFixRegKey=1"))
                {
                    // Command output goes to a throwaway writer so it never reaches the test
                    // runner's console; the saved writer is put back in finally.
                    Console.SetOut(new StringWriter());
                    int result = CommandExecutor.Instance.ExecuteCommandString(Parameters.Instance.GetValue("_execute"), QUADARIO.EikonDM.EikonDM.Instance);

                    Assert.Equal(0, result);
                    Assert.Null(Registry.ClassesRoot.OpenSubKey(typeLib));
                }
            }
            finally
            {
                Console.SetOut(stdout);
                // Passing false keeps DeleteSubKeyTree from throwing when the key is already gone,
                // which is the passing case.
                Registry.ClassesRoot.DeleteSubKeyTree(typeLib, false);
            }
        }
    }
}
