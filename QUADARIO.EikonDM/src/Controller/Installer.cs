/*
 * Turns a set of installer files into an install run and starts it. InstallUpdate keeps the listed
 * files that exist and writes a workflow XML into the folder of the first one. That workflow runs
 * every file and then deletes it. It then relaunches the entry assembly with command-line
 * arguments that point at that folder. StartEikonDM launches the process directly for a per-user
 * product and otherwise hands a start message to the update service. Install runs a workflow
 * either through the registered workflow controller or, when given a path, through the
 * installation workflow class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Update;

namespace QUADARIO.EikonDM.Controller
{
    class Installer : IInstaller
    {
        #region Private fields

        private readonly ILogger _logger;
        private readonly IProductManager _productManager;
        private readonly IFile _file;
        private readonly IPath _path;
        private readonly IDirectory _directory;

        #endregion

        #region Constructor

        /// <summary>
        /// All dependencies come from ObjectProvider, so the provider must be configured before an
        /// Installer is created.
        /// </summary>
        public Installer()
        {
            _logger = LogManager.GetLogger(String.Empty);
            _file = ObjectProvider.GetInstance<IFile>();
            _path = ObjectProvider.GetInstance<IPath>();
            _directory = ObjectProvider.GetInstance<IDirectory>();
            _productManager = ObjectProvider.GetInstance<IProductManager>();
        }

        #endregion

        #region IInstaller

        /// <summary>
        /// Returns -2 when none of the listed files exists or the workflow file is not on disk
        /// after saving; otherwise returns what StartEikonDM returns.
        /// </summary>
        public int InstallUpdate(IEnumerable<string> theListOfFilename, string pipename)
        {
            string FolderPath = string.Empty;
            bool atLeastOneFileFound = false;

            List<string> correctedListOfFilename = new List<string>();
            // Missing files are dropped without notice. Example: for [a.exe (missing), b.exe,
            // c.exe] the list becomes [b.exe, c.exe], and the folder is taken from b.exe.
            foreach (var filename in theListOfFilename.Where(filename => _file.Exists(filename)))
            {
                atLeastOneFileFound = true;
                // Only the first existing file with a parent sets the folder, and the workflow is
                // written there. If GetParent returns null the folder stays empty, so the next
                // existing file is tried.
                if (string.IsNullOrWhiteSpace(FolderPath))
                {
                    var folderInfo = _directory.GetParent(filename);
                    FolderPath = folderInfo == null ? string.Empty : folderInfo.FullName;
                }

                correctedListOfFilename.Add(filename);
            }

            if (!atLeastOneFileFound) return -2;

            //Generate a workflow file
            string workflowFilePath = _path.Combine(FolderPath, "DirectWorkflow.xml");

            //Create workflow
            InstallWorkflow theWorkflowInstall = InstallWorkflow.Create();

            //Add Tasks
            foreach (string filename in correctedListOfFilename)
            {
                // All run tasks are added before any delete task, so every file has run before the
                // first one is removed.
                theWorkflowInstall.Tasks.Add(new RunTask { Filename = filename });
            }
            foreach (string filename in correctedListOfFilename)
            {
                theWorkflowInstall.Tasks.Add(new DeleteTask { Filename = filename });
            }


            // This exact string is what InstallMethod.SetInstallMethod compares against to
            // classify the run as a web install.
            theWorkflowInstall.InstallMethod = "Web Install";

            //Save Workflow
            theWorkflowInstall.Save(workflowFilePath);

            // Success of Save is judged by whether the workflow file now exists, not by an
            // exception.
            if (!_file.Exists(workflowFilePath))
            {
                return -2;
            }
            else
            {
                //Start the installation by calling EikonDM with the workflow file
                StringBuilder stringbuilderArguments = new StringBuilder();

                stringbuilderArguments.Append("_silentMode=1 ");
                stringbuilderArguments.Append("_logLevel=5 ");
                stringbuilderArguments.Append("_execute=INSTALL ");
                stringbuilderArguments.Append("_forceInstall=1 ");
                stringbuilderArguments.Append("_webStartPath=\"" + FolderPath + "\" ");
                // Double quotes are removed from the pipe name so it stays inside its quoted
                // argument; a null name becomes an empty quoted value.
                stringbuilderArguments.Append("_pipename=\"" + (pipename ?? string.Empty).Replace("\"", string.Empty) + "\"");

                return StartEikonDM(stringbuilderArguments.ToString());
            }
        }

        /// <summary>
        /// Returns 0 in the per-user branch without reading any exit code, the service's code in
        /// the per-machine branch, and -2 if anything throws.
        /// </summary>
        private int StartEikonDM(string argument)
        {
            int errorCode = 0;
            try
            {
                // The entry assembly itself is relaunched, so the child process is this same
                // program running with the install arguments.
                string processPath = Assembly.GetEntryAssembly().Location;
                Product product = _productManager.GetCurrentProduct();
                // Only the exact value "USER" takes the direct-launch path; any other install type
                // goes through the update service.
                if (product.Info.InstallType == "USER")
                {
                    
                    _logger.Information("InstallUpdate: PerUser with argument {0}", argument);
                    
                    // The window is hidden and both output streams are redirected, so the child
                    // shows no console.
                    ProcessStartInfo theProcessStartInfo = new ProcessStartInfo
                    {
                        FileName = processPath,
                        Arguments = argument,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        RedirectStandardError = true,
                        RedirectStandardOutput = true,
                        CreateNoWindow = true,
                        UseShellExecute = false
                    };

                    SecureProcess.Start(theProcessStartInfo);
                }
                else
                {
                    //Get StartProceesMessage in xml format !
                    string message = StartProceessMessageXml.Create(processPath, argument).GetXml();
                    
                    _logger.Information("InstallUpdate: PerMachine with message {0}", message);

                    // The service starts the process without waiting for it, so the returned code
                    // reflects the hand-off to the service rather than the finished install.
                    errorCode = UpdateService.Instance.ExecuteMessage(message);
                    // The service is stopped right after its single message has been executed.
                    UpdateService.Instance.StopService();
                }
            }
            catch (Exception)
            {
                errorCode = -2;
            }
            return errorCode;
        }

        /// <summary>
        /// An empty or whitespace path sends the given workflow object to the registered
        /// controller. Otherwise a new installation workflow is built from the path, the EikonDM
        /// and the UI object, and installWorkflow is not consulted.
        /// </summary>
        public int Install(InstallWorkflow installWorkflow, string path = "", IEikonDM theEikonDM = null, QUADARIO.EikonDM.UI.IUIObject theUIObject = null)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return ObjectProvider.GetInstance<IInstallWorflowController>().Install(installWorkflow);
            }
            else
            {
                Installation.InstallWorkflow installationWorkflow = new Installation.InstallWorkflow(theEikonDM, theUIObject, path, false);
                return installationWorkflow.Install();       
            }
        }
        #endregion




    }
}
