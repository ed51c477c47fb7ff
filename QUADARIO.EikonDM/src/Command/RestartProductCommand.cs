/*
 * Restarts the product in two passes. The first pass deletes old EikonDMRestart_ temp folders and
 * relaunches the deployment manager from a fresh one. The rerun instance kills the product's
 * processes and starts the product again. Processes are killed through the update service for
 * per-machine non-admin installs; otherwise, or if the service reports nothing, they are killed
 * in-process. The restart arguments come from the XML file next to the product executable plus the
 * _startupArgument parameter. An animation is shown on the UI object while this runs.
 */
using System;
using System.IO;
using System.Security;
using System.Windows;
using System.Xml;
using System.Reflection;
using System.Threading;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Communication;
using static QUADARIO.EikonDM.Data.Constants;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Update;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    /// Execute does all the work; Initialize is empty and Exec only returns SUCCESS.
    /// </summary>
    class RestartProductCommand : ICommand
    {
        public string GetName() { return "Restart product"; }
        public string GetHelp() { return string.Empty; }
        public string GetExample() { return string.Empty; }

        public string ExportToXML()
        {
            return string.Empty;
        }

        public int Exec(IEikonDM theEikonDM)
        {
            return (int)Error.SUCCESS;
        }

        public void Initialize(IEikonDM theEikonDM)
        {

        }

        /// <summary>
        /// True when the value has any whitespace or a double quote, the characters that would
        /// break or re-quote a space-separated argument; "my app" gives true and "" gives false.
        /// </summary>
        private static bool ContainsSeparator(string value)
        {
            foreach (var c in value)
            {
                if (char.IsWhiteSpace(c) || c == '"') return true;
            }
            return false;
        }

        /// <summary>
        /// Drops pipe-separated entries that ContainsSeparator rejects and rejoins the rest, so
        /// "Eikon|my app|excel" becomes "Eikon|excel"; an empty input returns an empty string.
        /// </summary>
        private static string JoinEntriesWithoutSeparator(string value)
        {
            var entries = new System.Collections.Generic.List<string>();
            foreach (var entry in value.Split('|'))
            {
                if (!ContainsSeparator(entry)) entries.Add(entry);
            }
            return string.Join("|", entries.ToArray());
        }

        public int Execute(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            using (var log = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                int retValue = (int)Error.SUCCESS;
                // Called on every run, although it currently has no effect.
                Initialize(theEikonDM);
                // The UI object is optional, and every UI call is guarded so a null one is
                // skipped.
                if (theUIObject != null)
                {
                    theUIObject.SetData("SET_ANIMATION_TITLE", theEikonDM.GetMessage("CLOSINGPRODUCT_MSG"));
                    theUIObject.SetData("SHOW_ANIMATION", null);
                }

                // The first pass never kills or restarts the product; it only relaunches the
                // deployment manager, and the rerun instance takes the else branch.
                if (!theEikonDM.IsReRun())
                {
                    #region Clean previous temporary folders

                    const string tempFolderPrefix = "EikonDMRestart_";
                    try
                    {
                        // Only top-level folders named EikonDMRestart_* in TempPath are removed;
                        // any failure stops the cleanup, is logged, and does not stop the rerun.
                        var foldersToDelete = Directory.GetDirectories(theEikonDM.TempPath, tempFolderPrefix + "*", SearchOption.TopDirectoryOnly);
                        for (var i = 0; i < foldersToDelete.Length; i++)
                        {
                            theEikonDM.logger.Information(@"Deleting (" + foldersToDelete[i] + @")");
                            theEikonDM.fileUtilities.RemoveFolder(foldersToDelete[i], true);
                        }
                    }
                    catch (Exception ex)
                    {
                        theEikonDM.logger.Information(@"Errors occurred during cleaning up the temporary folders.");
                    }

                    #endregion

                    // A random name under the same prefix keeps each run's folder distinct and
                    // lets the next first pass clean it up.
                    var tempFolder = theEikonDM.fileUtilities.Combine(theEikonDM.TempPath, tempFolderPrefix + theEikonDM.fileUtilities.GetRandomFileName());
                    // A non-empty string returned by ReRun is treated as an error message and
                    // gives FAILED_TOSTART; an empty one means success.
                    var error = theEikonDM.ReRun(true, false, "", false, false, tempFolder);
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        theEikonDM.logger.Error("Failed to rerun the deployment manager in the temporary folder : " + error);
                        retValue = (int)Error.FAILED_TOSTART;
                    }
                    else
                        theEikonDM.logger.Information("Success to rerun the deployment manager in the temporary folder : " + error);
                }
                else
                {
                    // The rerun pass reads the product executable location from the root XML; if
                    // the file is missing, nothing is killed or started and the result stays
                    // SUCCESS.
                    var xml = new XmlDocument();
                    theEikonDM.xmlUtilities.loadDocumentFromUrl(ref xml, theEikonDM.EikonRootXMLPath);

                    var eikonExeLocation = theEikonDM.xmlUtilities.GetNodeChildText(xml.DocumentElement, "EikonExeLocation");
                    if (theEikonDM.fileUtilities.FileExists(eikonExeLocation))
                    {
                        var productType = theEikonDM.parameters.GetValue("_product");
                        if (!string.IsNullOrWhiteSpace(productType))
                        {
                            var processToKill = string.Empty;
                            // Helper process names added to every product type's kill list.
                            var otherProcessToKill = "ClearRememberMe|ConnectionManagement|CPDisplayMessage|EikonDM|EikonUtilityToolbox|" +
                                                     "IEBrg|KMAPI|KMAPIx64|KobraConfigDump|LACUtil|PLMigrationTool|" +
                                                     "PLReportViewer|set_debug|TRDiagnostics|dacs_snkd";

                            // Only these types get a default list; any other type, such as "rdmc",
                            // kills nothing unless _processes is given.
                            switch (productType.ToLower())
                            {
                                case "desktop":
                                case "kobra":
                                    processToKill = "Eikon|EikonBox" + "|" + otherProcessToKill;
                                    break;

                                case "office":
                                case "excel":
                                    processToKill = "TRUserServiceHostV4|winword|excel|powerpnt" + "|" + otherProcessToKill;
                                    break;

                                case "eikon":
                                    processToKill = "Eikon|EikonBox" + "|" + "TRUserServiceHostV4|winword|excel|powerpnt" + "|" + otherProcessToKill;
                                    break;
                            }

                            // An explicit _processes value replaces the default list and always
                            // gains EikonDM, so "a|b" and "a|" both end with "|EikonDM".
                            if (!string.IsNullOrWhiteSpace(theEikonDM.parameters.GetValue("_processes")))
                            {
                                processToKill = theEikonDM.parameters.GetValue("_processes");
                                processToKill = processToKill + (processToKill.EndsWith("|") ? "" : "|") + "EikonDM";
                            }

                            if (!string.IsNullOrWhiteSpace(processToKill))
                            {
                                var timeOut = theEikonDM.parameters.GetValue("_timeout");
                                // The final list is written back into the _processes parameter
                                // before either kill path runs.
                                theEikonDM.parameters.SetValue("_processes", processToKill, "n/a");

                                var serviceKilled = false;

                                // The service is used only for per-machine installs run without
                                // admin rights and only when the update service is installed;
                                // every other case goes straight to the in-process kill.
                                if (theEikonDM.PerMachine && !theEikonDM.UserIsAdmin && QUADARIO.EikonDM.Update.UpdateService.Instance.IsInstalled())
                                {
                                    var entryAssemblyPath = new Uri(Assembly.GetEntryAssembly().GetName().CodeBase).LocalPath;
                                    var pipeName = @"\\.\pipe\EikonDM_Restart";
                                    // Only separator-free process names and a separator-free
                                    // timeout are put into the space-separated argument line, so
                                    // one value cannot split into several arguments.
                                    var serviceArguments = "_execute=KILLPROCESSES _silentMode=1 _sso=0 _processes=" + JoinEntriesWithoutSeparator(processToKill) + " _runByService=1 _pipename=" + pipeName + ((!string.IsNullOrWhiteSpace(timeOut) && !ContainsSeparator(timeOut)) ? (" _timeout=" + timeOut) : string.Empty);

                                    // The StartProcess XML escapes the path and arguments with
                                    // SecurityElement.Escape so characters such as & or < do not
                                    // break the markup.
                                    var command = "";
                                    command += "<StartProcess>";
                                    command += "<Path>" + SecurityElement.Escape(entryAssemblyPath) + "</Path>";
                                    command += "<Argument>" + SecurityElement.Escape(serviceArguments) + "</Argument>";
                                    command += "</StartProcess>";

                                    var theEvent = new AutoResetEvent(false);

                                    // StopService runs on its own thread while this thread reads
                                    // the pipe, and the event signals when the stop has finished.
                                    var th = new Thread(() =>
                                    {
                                        QUADARIO.EikonDM.Update.UpdateService.Instance.StopService();
                                        theEvent.Set();
                                    });
                                    
                                    // The thread is started only if the service accepted the
                                    // StartProcess message; otherwise serviceKilled stays false.
                                    if (QUADARIO.EikonDM.Update.UpdateService.Instance.ExecuteMessage(command, true) == (int)Error.SUCCESS)
                                    {
                                        // Makes sure the event is unsignaled before the thread can
                                        // set it.
                                        theEvent.Reset();
                                        th.Start();

                                        var pipeOutput = string.Empty;
                                        // Only a successful pipe read counts as the service having
                                        // killed the processes; its output is logged as the return
                                        // code.
                                        if (QUADARIO.EikonDM.Communication.Pipe.ReadData(pipeName, ref pipeOutput) == (int)Error.SUCCESS)
                                        {
                                            theEikonDM.logger.Information("The return code from service is " + pipeOutput);
                                            serviceKilled = true;
                                        }
                                        // Blocks until StopService returns, so the in-process
                                        // fallback never runs while the service is still stopping.
                                        theEvent.WaitOne();
                                    }
                                }

                                // Sometime the service will fail to kill the processes. 
                                // As a result, other process can fail to start. 
                                // Ideally, it should be the service killing the target process. 
                                // But if unfortunately it fails, we should kill the processes after stopping the service. 
                                // This is a bit tricky, but should be the last solution we can do. 
                                if (!serviceKilled)
                                {
                                    // Runs whenever the service path was skipped, rejected or
                                    // returned nothing on the pipe.
                                    theEikonDM.logger.Information("Trying the kill the target processes with the current running process.");
                                    var killProcessCommand = new KillProcessCommand();
                                    killProcessCommand.Execute(theEikonDM, theUIObject);
                                }
                            }
                        }

                        // Optional user argument, passed to the product after "-a".
                        var productArgument = theEikonDM.parameters.GetValue("_startupArgument");
                        theEikonDM.logger.Information("Restart the Eikon from (" + eikonExeLocation + ") with (" + productArgument + ")");

                        var startupArgument = string.Empty;
                        try
                        {
                            // Eikon.exe.xml is read from the folder that holds the product
                            // executable.
                            var path = theEikonDM.fileUtilities.Combine(theEikonDM.fileUtilities.GetParentFolder(eikonExeLocation), "Eikon.exe.xml");
                            var eikonDnaDoc = new XmlDocument();
                            eikonDnaDoc.Load(path);

                            var xmpath = string.Empty;
                            // The XPath selects the Arg of the component matching the product
                            // type; an unknown type leaves the path empty.
                            switch (productType.ToLower())
                            {
                                case "eikon":
                                case "desktop":
                                case "kobra":
                                    xmpath = "//Eikon/components/component[./Name='Solneto Eikon']/Arg";
                                    break;

                                case "office":
                                case "excel":
                                    xmpath = "//Eikon/components/component[./Name='Solneto Eikon for Office']/Arg";
                                    break;

                                case "rdmc":
                                    xmpath = "//Eikon/components/component[./Name='Configuration Manager']/Arg";
                                    break;
                            }

                            startupArgument = theEikonDM.xmlUtilities.GetNodeChildText(eikonDnaDoc, xmpath);
                        }
                        catch (Exception ex)
                        {
                            // A missing file, a bad XPath or a null productType all end here and
                            // leave startupArgument empty, so the product starts with at most the
                            // "-a" argument.
                            theEikonDM.logger.Information(@"An error occurred during getting the start up argument.");
                        }

                        // With startup argument "-x" and product argument "foo", the result is "-x
                        // -a foo"; with only "foo" it is "-a foo".
                        var arguments = string.Empty;
                        if (!string.IsNullOrWhiteSpace(startupArgument)) arguments = startupArgument + " ";
                        if (!string.IsNullOrWhiteSpace(productArgument)) arguments = arguments + "-a " + productArgument;

                        theEikonDM.logger.Information("Restart product with argument : " + arguments);
                        // The product is started whether or not any processes were killed.
                        theEikonDM.systemUtilities.StartProcess(eikonExeLocation, arguments);
                        retValue = 0;
                    }
                }

                // Hides and closes the animation on every path that reaches the end, including
                // FAILED_TOSTART.
                if (theUIObject != null)
                {
                    theUIObject.SetData("HIDE_ANIMATION", null);
                    theUIObject.SetData("CLOSE_ANIMATION", null);
                }
                return retValue;
            }
        }
    }
}
