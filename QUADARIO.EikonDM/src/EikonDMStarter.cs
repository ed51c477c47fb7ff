/*
 * Runs the EikonDM executable's main flow. After the bootstrap hook and an optional hand-off to
 * NewEikonDMStarter, it splits the raw command line into tokens and builds the shared Parameters
 * singleton from them. It then picks one path by checking switches in a fixed order. Update,
 * library-agent and assembly-optimization switches are served first. Next, a non-admin _useService
 * request relaunches the process through the update service, and an elevation re-run may end this
 * process's work. Remaining runs either hand off to RDMC, execute the _execute command through
 * CommandExecutor, or run the system test with optional platform sign-on, all reading Parameters
 * and EikonDM.Instance state set up before the branches.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;
using QUADARIO.EikonDM.Communication;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Pages;
using QUADARIO.EikonDM.SystemTest;
using QUADARIO.EikonDM.SystemTestWrapper;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Update;
using QUADARIO.EikonDM.Utilities;
using QUADARIO.EikonDM.Command;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Tools.OpsConsole;
using System.Security.Principal;
using QUADARIO.EikonDM.Tools.Security;

namespace QUADARIO.EikonDM
{
    /// <summary>
    /// The starter of EikonDM.
    /// All of the tasks relative to performing Installation, Uninstallation
    /// Switching, Updating, Or / and creating Shortcuts are handled here.
    /// It analyzes the command line by Parameters and initializes the specific command generated
    /// by the command factory. 
    /// Eventually it runs the command it initiated by calling CommandExecutor.
    /// </summary>
    public class EikonDMStarter
    {
        /// <summary>
        /// Hook that Start calls before anything else; subclasses can override it, and the default
        /// assigns the process security protocol through SecurityProtocolManager.
        /// </summary>
        virtual protected void RunBootstrap()
        {
            SecurityProtocolManager.Instance.AssignSecurityProtocol();
        }

        /// <summary>
        /// Starts the specified argument.
        /// </summary>
        /// <returns>Result of Execution Command or Service Update
        /// 0 is success.
        /// Other values.</returns>
        /// <remarks>This method is the main entry of EikonDM.exe
        /// It is like the "int main(argc,argv)" in C++ </remarks>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public Int32 Start()
        {
            RunBootstrap();

            // When NewEikonDmCode reports Enable after Initialize, the whole run is delegated and
            // its code is returned as is, so none of the parsing or branches below execute.
            NewEikonDmCode.Initialize();
            if (NewEikonDmCode.Enable)
            {
                return new NewEikonDMStarter().Start();
            }

            // Default exit code; a branch that neither assigns nor returns another value ends with
            // success.
            Int32 result = (int) ResultCode.ResultSuccess;
            // Every run of spaces outside double quotes becomes the ;EDM; marker, because the
            // lookahead only matches when an even number of quotes follows, so spaces inside a
            // quoted part are kept. Example: "C:\Program Files\EikonDM.exe" _execute=INSTALL
            // _silentMode=1 splits into the quoted path, _execute=INSTALL and _silentMode=1, with
            // the quotes kept in the first token.
            var str = System.Text.RegularExpressions.Regex.Replace(Environment.CommandLine,
                "[ ]+(?=([^\"]*\"[^\"]*\")*[^\"]*$)", ";EDM;", RegexOptions.Compiled);
            // RemoveEmptyEntries drops the empty piece produced when the line starts or ends with
            // spaces.
            var argsList = str.Split(new string[] {";EDM;"}, StringSplitOptions.RemoveEmptyEntries).ToList();
            string[] args = null;
           
            // Only a list with more than one token counts as having arguments; with just the
            // executable token args stays null, and the later args checks test for that.
            if (argsList.Count > 1)
            {
                // The first token is dropped only if it contains EikonDM in any letter case, as
                // the executable path in the example above does; otherwise it is kept as the first
                // argument.
                if(argsList.First().IndexOf("EikonDM",StringComparison.OrdinalIgnoreCase) >=0)
                {
                    argsList.RemoveAt(0);
                }
                args = argsList.ToArray();

            }

            // Build gets null when there were no arguments; every GetValue and SetValue below
            // reads or changes this shared parameter set.
            Parameters.Instance.Build(args);

            // A help request is turned into the HELP command so it runs through the normal
            // _execute path further down; the return-code page additionally sets _returnCodes to
            // 1.
            if (EikonDM.Instance.IsHelpPage)
            {
                Parameters.Instance.SetValue("_execute", "HELP", "n/a");
                if (EikonDM.Instance.IsReturnCodePage)
                {
                    Parameters.Instance.SetValue("_returnCodes", "1", "n/a");
                }
            }
            
            EikonDM.Instance.DoLocalization();
            // The animation is created outside the try so the finally block can dispose it on
            // every exit, including the early return of each branch.
            var startupWindows = new Utilities.StartupAnimation(EikonDM.Instance);
            try
            {
                // The switching mutex is locked before the animation is shown and before any
                // branch runs; UnlockSwitchingMutex is called near the end of the command and
                // system-test paths.
                EikonDM.Instance.LockSwitchingMutex();
                startupWindows.Show();
                
                // Handle the update Command
                if (args != null && (Array.IndexOf(args, UpdateService.ARGUMENT) > -1))
                {
                    result = UpdateService.Instance.ProcessCommands(args);
                    return result;
                }

                // Handle the LibAgent Command
                if (args != null && (Array.IndexOf(args, LibAgent.ARGUMENT) > -1))
                {  
                    // Per-machine installs forward the agent request to the update service;
                    // per-user installs run the library agent in this process.
                    if (EikonDM.Instance.PerMachine)
                    {
                        var newArgs = String.Empty;
                        // Rebuilds the arguments as one space-separated string, replacing every
                        // token that contains the agent argument with its service form. Example:
                        // tokens A, the agent argument and B become A, then the service constant,
                        // then B, separated by single spaces.
                        for (var i = 0; i < args.Length; i++)
                        {
                            if (args[i].ToLower().Contains(LibAgent.ARGUMENT))
                            {
                                newArgs += (i == 0 ? string.Empty : " ") + LibAgent.ARGUMENT_SERVICE;
                            }
                            else
                            {
                                newArgs += (i == 0 ? string.Empty : " ") + args[i];    
                            }
                        }
                        // The argument string is XML-escaped, wrapped in a StartProcess element
                        // naming EikonDM.exe, prefixed with messagetoservice= and passed as the
                        // only element of the array given to ProcessCommands.
                        var xml = "messagetoservice="
                                            + "<StartProcess>"
                                            + "<Path>EikonDM.exe</Path>"
                                            + "<Argument>"
                                            + SecurityElement.Escape(newArgs)
                                            + "</Argument>"
                                            + "</StartProcess>";
                        // The service result is returned by this branch.
                        result = UpdateService.Instance.ProcessCommands(new[] { xml });
                    }
                    else
                    {
                        result = LibAgent.Execute(args);
                    }
                    return result;
                }

                // The service form of the agent argument, as built in the per-machine branch
                // above, is run in this process.
                if (args != null && Array.IndexOf(args, LibAgent.ARGUMENT_SERVICE) > -1)
                {
                    result = LibAgent.Execute(args);
                    return result;
                }
                //when execute:optimizeAssemblies call Eikon -eboost -a CreateNativeImages over Service
                if (args != null && Array.IndexOf(args, "--optimizeAssemblies") > -1)
                {
                    // Only per-machine installs do work here; otherwise result is still the
                    // success default and is returned unchanged.
                    if (EikonDM.Instance.PerMachine)
                    {
                        var productManager = ObjectProvider.GetInstance<IProductManager>();
                        var product = productManager.GetCurrentProduct();
                        var product4X = product as Product4X;
                        // Native image generation is requested only for a Product4X; any other
                        // current product, or none, returns failure.
                        if (product4X == null)
                        {
                            return (int)ResultCode.ResultFailure;
                        }

                        var eikonExeFile = product4X.Info.Paths.EikonExeFile;
                        // The StartProcess message targets the product's Eikon executable with
                        // fixed native-image arguments and is executed by the update service
                        // resolved from ObjectProvider.
                        var startProcessXml = new StartProceessMessageXml()
                        {
                            Path = eikonExeFile,
                            Argument = "-eboost -a CreateNativeImages Run"
                        };

                        var ups = ObjectProvider.GetInstance<IUpdateService>();
                        result = ups.ExecuteMessage(startProcessXml.GetXml());
                        // There is a five-second pause between sending the message and stopping
                        // the service; the code from ExecuteMessage is what gets returned.
                        Thread.Sleep(5000);
                        ups.StopService();
                    }
                    return result;
                }

                // The normalized _useService value is compared with the literal true below.
                var useServiceValue =
                    StringUtilities.GetNotLocalizedBooleanValue(Parameters.Instance.GetValue("_useService"), "false",
                                                                "true");


                // Administrators ignore _useService and continue in this process; a non-admin run
                // needs the update service installed, otherwise it ends with
                // ResultSwitchOverToolNotPerMachineVersion.
                if (useServiceValue == "true" && !SystemUtilities.IsAdmin())
                {
                    if (!UpdateService.Instance.IsInstalled())
                    {
                        result = (int)ResultCode.ResultSwitchOverToolNotPerMachineVersion;
                        return result;
                    }
                    var us = ObjectProvider.GetInstance<IUpdateService>();

                    // When ObjectProvider yields no update service, the logon account is treated
                    // as having the privilege and the hand-off is attempted.
                    var hasPrivilege = true;
                    if (us != null)
                    {
                        hasPrivilege = us.IsEikonUpdateServiceLogOnHasPrivilege();
                    }

                    if (hasPrivilege)
                    {
                        // The service is asked to start this same executable with the current
                        // arguments minus _useService, plus _runByService=1 and, when available,
                        // the caller's SID. Example: _execute=INSTALL _useService=1 becomes
                        // "_execute=INSTALL  _runByService=1 _currentSid=<sid>", with two spaces
                        // because each kept token already ends in one.
                        var cmdLine = Assembly.GetEntryAssembly().Location;
                        var argument = string.Empty;
                        if (args != null)
                        {
                            //remove the _useService parameter
                            for (var i = 0; i < args.Length; i++)
                            {
                                // Any token beginning with _useService is dropped, whatever value
                                // it carries.
                                if (!args[i].StartsWith("_useService"))
                                {
                                    argument += args[i] + " ";
                                }
                            }
                        }

                        argument += " _runByService=1";
                        
                        //share SID for current user where EikonDM has started so that fusion log will not crash
                        try
                        {
                            // Owner can be null, in which case no _currentSid is added; a
                            // SecurityException is logged and the message is still sent without
                            // it.
                            var currentUserSid = WindowsIdentity.GetCurrent().Owner;
                            if (currentUserSid != null)
                            {
                                argument += " _currentSid=" + currentUserSid;
                            }
                        }
                        catch (SecurityException se)
                        {
                            Logger.Instance.Warning("Cannot get the current sid {0}", se.Message);
                        }
                        
                        // Path and argument are XML-escaped so quotes, ampersands or angle
                        // brackets in them cannot break the StartProcess element; this message
                        // goes straight to ExecuteMessage, without the messagetoservice= prefix
                        // used with ProcessCommands above.
                        var sendMessage = "<StartProcess>";
                        sendMessage += "<Path>" + SecurityElement.Escape(cmdLine) + "</Path>";
                        sendMessage += "<Argument>" + SecurityElement.Escape(argument) + "</Argument>";
                        sendMessage += "</StartProcess>";
                        result = UpdateService.Instance.ExecuteMessage(sendMessage);
                        // A zero result continues here; any other code goes to the error handling
                        // after this block.
                        if (result == 0)
                        {
                            var waitAndPerfAction =
                                StringUtilities.GetNotLocalizedBooleanValue(
                                    Parameters.Instance.GetValue("_waitAndPerformAction"), "false", "true");
                            // With _waitAndPerformAction this process reads a reply from the
                            // default EikonDM pipe; the execute path near the end of Start sends
                            // its "ReturnCode : N" text to that same pipe name.
                            if (waitAndPerfAction == "true")
                            {
                                const string pipeName = @"\\.\pipe\EikonDM";

                                sendMessage = String.Empty;
                                var eikonDmResult = Pipe.ReadData(pipeName, ref sendMessage);

                                if (eikonDmResult == 0)
                                {
                                    var productMgr = ObjectProvider.GetInstance<IProductManager>();
                                    var command = Parameters.Instance.GetValue("_execute");
                                    var path = productMgr.GetPendingUpdateXmlPath();
                                    // After a read that returns 0, an INSTALL that left no
                                    // pending-update XML file runs the switchover tool, and a
                                    // reply of startProduct, ignoring surrounding whitespace,
                                    // starts the product with -skippendingupdate.
                                    if (String.Compare(command, "INSTALL", StringComparison.OrdinalIgnoreCase) == 0 &&
                                        !ObjectProvider.GetInstance<Tools.IO.IFile>().Exists(path))
                                    {
                                        productMgr.RunSwitchoverTool();
                                    }

                                    if (sendMessage.Trim() == "startProduct")
                                    {
                                        ObjectProvider.GetInstance<IProductManager>().Start(null, " -skippendingupdate");
                                    }
                                }
                            }
                            if (SwitchingMutex.Instance.TimeoutHappen)
                            {
                                //because the 100000 timeout on the per-machine, do the log here
                                var logFileName = Log.Logger.Instance.GetDefaultFilename();
                                // String.Replace swaps every case-sensitive occurrence of install
                                // in the default log file name for switch.
                                logFileName = logFileName.Replace("install", "switch");//the install is the verb for the installation,but here it is a switch procuess,so change the name
                                Parameters.Instance.SetValue("_logFileName", logFileName, "n/a");
                                EikonDM.Instance.Logger.start();
                                Logger.Instance.Information("The EikonDM exits with the success code {0}", result);
                                EikonDM.Instance.Logger.end();
                            }

                            // The service is stopped on this path before the service's result is
                            // returned.
                            UpdateService.Instance.StopService();
                            return result;
                        }
                        // A nonzero service result is logged with the parameters and passed to
                        // HandleTheError. The product is then started with -skippendingupdate and
                        // an OpsConsole status is written before that code is returned.
                        EikonDM.Instance.Logger.start();
                        Parameters.Instance.LogParameters();
                        EikonDM.Instance.HandleTheError(result);
                        ObjectProvider.GetInstance<IProductManager>().Start(null, " -skippendingupdate");
                        ObjectProvider.GetInstance<ICollectOpsConsoleDataInstallInfo>().SetAndWriteStatResultToOpsConsole("EKNUPGPRST", "Error (UpdateService Failed)");
                        Logger.Instance.Information("The EikonDM exits with the success code {0}", result);
                        EikonDM.Instance.Logger.end();
                        return result;
                    }
                    // When the logon account lacks the privilege, the request is not forwarded:
                    // _runByService is set to 1 and the run continues in this process below.
                    Logger.Instance.Trace("Service account has low privilege.");
                    Parameters.Instance.SetValue("_runByService", "1");
                }


                var productCommand = Parameters.Instance.GetValue("_execute");

                // Handle the Normal Command
                var cacheAssembly = !EikonDM.Instance.IsInstalled;
                AssemblyResolver.InitializeAssemblyResolver(EikonDM.Instance.AssemblyConfigurationPath, cacheAssembly);

                // Elevation is considered for runs that are not installed or not per-user, name a
                // command, are not silent, and come from a user who is not an administrator but
                // can elevate.
                if (!EikonDM.Instance.IsInstalled || !EikonDM.Instance.PerUser)
                {
                    if (!String.IsNullOrWhiteSpace(productCommand)
                        && (Parameters.Instance.GetValue("_silentMode") != "1")
                        && !SystemUtilities.IsAdmin()
                        && SystemUtilities.CanElevate())
                    {
                        // ReSharper disable StringLiteralTypo
                        if (productCommand != "UNINSTALL" &&
                            productCommand != "UNINSTALLADDON" &&
                            productCommand != "ROLLBACK" &&
                            productCommand != "HELP" &&
                            productCommand != "PROCESSVIEWER" &&
                            productCommand != "PROCESSVIEWERNOCLOSE" &&
                            productCommand != "RESTARTPRODUCT" &&
                            productCommand != "UNINSTALLDFO" &&
                            productCommand != "SETSHORTCUTS" &&
                            productCommand != "SUPPORTTOOL")
                        // ReSharper restore StringLiteralTypo
                        {
                            try
                            {
                                // An empty message from ReRun ends this process with the success
                                // default; null, or any message other than the not-admin one,
                                // falls through and the command continues in this process.
                                string errorMsg = EikonDM.Instance.ReRun(false, true);
                                if (errorMsg == "")
                                {
                                    return result;
                                }
                                // When the message starts with the localized not-admin text, an
                                // installation window shows the outcome: a processing error if an
                                // earlier product is installed and RDMC could not be stopped,
                                // otherwise a user cancellation.
                                if (!string.IsNullOrEmpty(errorMsg) && errorMsg.StartsWith(EikonDM.Instance.GetMessage("CHECK_CONFIG_NOT_ADMIN_MSG"), StringComparison.OrdinalIgnoreCase))
                                {
                                    var installWindow = new InstallationWindow();
                                    ICommand installCommand = new InstallCommand();
                                    installWindow.Initialize(EikonDM.Instance, installCommand);
                                    if (EikonDM.Instance.PreEikon4Config.IsProductInstalled && // we should only tried to kill the RDMC if its an upgrade
                                        EikonDM.Instance.systemUtilities.KillOneProcess("RDMC") != (int)ResultCode.ResultSuccess)
                                    {
                                            EikonDM.Instance.logger.Error("RDMC.exe process could not be stopped before upgrading Eikon");
                                            installWindow.FinishExecution(0, 0, (int)ResultCode.ResultProcessingError);
                                            installWindow.ShowDialog();
                                            return (int)ResultCode.ResultProcessingError;
                                    }
                                    installWindow.FinishExecution(0, 0, (int)ResultCode.ResultUserCancelation);
                                    installWindow.ShowDialog();
                                    return (int)ResultCode.ResultUserCancelation;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception from the re-run or the window is logged as a
                                // warning and ends with failure.
                                Logger.Instance.Warning(ex.Message);
                                return (int)ResultCode.ResultFailure;
                            }
                        }
                    }
                }
                
                // A _useRDMC value of 1 hands the full argument array to RDMC before logging
                // starts, and its code is returned.
                if (Parameters.Instance.GetValue("_useRDMC") == "1")
                {
                    result = RDMC.Instance.Execute(args);
                    return result;
                }
                // new Design with RDMC as a single point of call to Platform API
                EikonDM.Instance.Logger.start();
                Parameters.Instance.LogParameters();
                AssemblyResolver.SetValidator(EikonDM.Instance);
                AssemblyResolver.SaveConfiguration(EikonDM.Instance.AssemblyConfigurationPath);

                var execute = Parameters.Instance.GetValue("_execute");
                if (!String.IsNullOrWhiteSpace(execute)) // execute a command directly
                {
                    // The command's result is the process result.
                    result = CommandExecutor.Instance.ExecuteCommandString(execute, EikonDM.Instance);
                    var pipename = Parameters.Instance.GetValue("_pipename");
                    // An empty _pipename falls back to the default pipe; only that default name
                    // gets the "ReturnCode : N" text, for example "ReturnCode : 0", while any
                    // other name is just logged.
                    pipename = String.IsNullOrEmpty(pipename) ? @"\\.\pipe\EikonDM" : pipename;
                    Logger.Instance.Information("The current _pipename is " + pipename);
                    if (!String.IsNullOrEmpty(pipename) && pipename == @"\\.\pipe\EikonDM")
                    {
                        var response = String.Empty;
                        var sendMsg = "ReturnCode : " + result;  
                        Pipe.SendData(@"\\.\pipe\EikonDM", sendMsg, ref response);
                        Logger.Instance.Information("Sending message [" + sendMsg + "] to Pipe  [" + pipename + "] and got Response [" + response + "]");     
                    }
                }
                else
                {
                    if (SystemTestRunner.IsToRunSystemTest)
                    {
                        if (args != null)
                        {
                            // A _title token is appended when none exists. Example: args
                            // [_silentMode=1] is resized to length 2 with args[1] set to
                            // _title="<localized TITLE_SYSTEMTEST>"; Array.Resize makes a new
                            // array, so the title reaches only this local args, which the platform
                            // calls below receive.
                            var indexTitle = Array.FindIndex(args, item => item.Contains("_title="));
                            if (indexTitle < 0)
                            {
                                var len = args.Length;
                                try
                                {
                                    Array.Resize(ref args, len + 1);
                                    args[len] = "_title=\"" + EikonDM.Instance.GetMessage("TITLE_SYSTEMTEST") + "\"";
                                }
                                //ReSharper disable once EmptyGeneralCatchClause
                                catch (Exception)
                                {
                                }
                            }
                        }

                        bool isSilentMode = (Parameters.Instance.GetValue("_silentMode") == "1");
                        bool isWatchdog = (Parameters.Instance.GetValue("_watchdog") == "1");
                        bool isOpsConsole = (Parameters.Instance.GetValue("_opsconsole") == "1");
                        Mutex mutex = null;
                        var createdNewmutex = false;
                        // In silent mode only the plain system test takes the named mutex;
                        // watchdog and OpsConsole runs only write a trace.
                        if (isSilentMode)
                        {
                            if (isWatchdog)
                            {
                                Logger.Instance.Trace("Watchdog Silence Mode is starting.");
                            }
                            else if (isOpsConsole)
                            {
                                Logger.Instance.Trace("Opsconsole Silence Mode is starting.");
                            }
                            else
                            {
                                try
                                {
                                    // The mutex is requested as initially owned; createdNewmutex
                                    // false means the name already exists, so this run ends with
                                    // failure instead of running a second silent test.
                                    mutex = new Mutex(true, "{3BDCB6E4-1CA0-43BE-A6BD-4D4264514A72}", out createdNewmutex);
                                    if (!createdNewmutex)
                                    {
                                        Logger.Instance.Information(
                                            "Skip the silent mode system test since there is one process running it.");
                                        result = (int) ResultCode.ResultFailure;
                                        return result;
                                    }
                                    Logger.Instance.Trace("System Test Silence Mode is starting.");
                                }
                                catch (Exception ex)
                                {
                                    Logger.Instance.Warning(
                                        "EikonDMStarter.Start() - SystemTest Silence Mode cannot create Mutex :{0}",
                                        ex.Message);
                                    result = (int) ResultCode.ResultFailure;
                                    return result;
                                }
                            }
                        }

                        // With sign-on required, a failed ConnectToPlatform ends the logger and
                        // returns its code; on success IsSignedOn stays true until
                        // DisconnectFromPlatform after the test.
                        var isSigOnRequired = EikonDM.Instance.IsSignOnRequired;
                        if (isSigOnRequired)
                        {
                            //connect to the platform for the sytem tets , otherwise leave every thing intact
                            result = RDMC.Instance.ConnectToPlatform(args);
                            if (result != (int)ResultCode.ResultSuccess)
                            {
                                Logger.Instance.Information(
                                    "Failed to connect to the platform with error code {0}", result);
                                EikonDM.Instance.Logger.end();
                                return result;
                            }
                            EikonDM.Instance.IsSignedOn = true;
                            var useRdmcLib = Utilities.Eikon.GetProperty("EIKONDM/USEEIKONLIBRARY/ENABLE");
                            // The library check runs only when EIKONDM/USEEIKONLIBRARY/ENABLE
                            // reads true in any letter case and the run is silent; OpsConsole runs
                            // also need IsTheTimeForUpdate, and watchdog runs never do it.
                            var cancontinue = !String.IsNullOrWhiteSpace(useRdmcLib) && useRdmcLib.ToLower() == "true" && isSilentMode;
                            if (cancontinue)
                            {
                                if (isOpsConsole)
                                {
                                    cancontinue = OpsConsole.IsTheTimeForUpdate();
                                }
                            }
                            if (isWatchdog)
                            {
                                cancontinue = false;
                            }
                            if (cancontinue)
                            {
                                bool createdCheckingMutex;
                                // Only the process that creates this named mutex adds Eikon
                                // library data to the resolver, saves its configuration and, for
                                // OpsConsole, records the check time; the using block disposes the
                                // handle afterwards.
                                using (var mutexCheckingEikon = new Mutex(true, "EikonDMCheckingEikonLibrary_A9DA2243-6854-49F8-A215-631D67CCA551", out createdCheckingMutex))
                                {
                                    if (createdCheckingMutex)
                                    {
                                        AssemblyResolver.AddDataFromEikonLibrary();
                                        AssemblyResolver.SaveConfiguration(EikonDM.Instance.AssemblyConfigurationPath, false);
                                        if (isOpsConsole)
                                        {
                                            OpsConsole.UpdateLastCheckWithNow();
                                        }
                                    }
                                }
                            }
                        }
                        // The desktop is loaded for every system test, signed on or not.
                        LoadDesktop.Instance.LoadDesktopAll(EikonDM.Instance, null);

                        if (!isSilentMode)
                        {
                            var systemTest = ObjectProvider.GetInstance<ISystemTest>();
                            // Interactive runs ask ISystemTest whether a test window is needed.
                            SystemTestRunner.Run(isSilentMode, systemTest.IsSystemTestWindowRequired());
                        }
                        else
                        {
                            // for silent mode (if opscconsole, watchdog not enabled)
                            // 1) the silent mode system test has no UI
                            // 2) system test might be ended abnormally and as a result, the  mutex won't be released
                            //    we have to release it if created before
                            SystemTestRunner.Run(isSilentMode);                            
                            if (!isOpsConsole && !isWatchdog)
                            {
                                // Only the process that created the system-test mutex releases it;
                                // a failed release is logged, and the reference is cleared either
                                // way.
                                if (createdNewmutex)
                                {
                                    try
                                    {
                                        mutex.ReleaseMutex();
                                        mutex = null;
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.Instance.Warning(
                                            "EikonDMStarter.Start() - SystemTest Silence Mode cannot release Mutex :{0}",
                                            ex.Message);
                                    }
                                    finally
                                    {
                                        mutex = null;
                                    }
                                }
                            }
                        }
                        if (isSigOnRequired)
                        {
                            //novadays the logout does not work
                            //if we do not logout some of our controls will work with delays or do not work
                            //to make them work again we require to logout / signon
                            //in case we cannot sign on (login) or out (logout), we should display the
                            //output of the platfrom log files. however this only makes sense for sign on 
                            //the output might be misleading for the logout (since we are leaving anyway)
                            RDMC.Instance.DisconnectFromPlatform(args);
                            EikonDM.Instance.IsSignedOn = false;
                        }
                    }
                    else
                    {
                        // run product using RDMC Lib in silent mode
                        result = RDMC.Instance.Execute(args);
                    }
                }
                // Common end of the command, system-test and final RDMC paths: it logs the code,
                // ends logging and unlocks the switching mutex locked at the start.
                Logger.Instance.Information("The EikonDM exits with the success code {0}", result);
                Logger.Instance.end();
                EikonDM.Instance.UnlockSwitchingMutex();
            }
            finally
            {
                // Disposes the startup animation on every exit from the try, including each early
                // return.
                if (startupWindows != null)
                {
                    startupWindows.Dispose();
                }
            }
            return result;
        }
        
    }
}
