/*
 * Reads a quoted JSON "_registerInformation" parameter and, for a "ProductStart" message,
 * registers a fresh install with the machine registration service. It merges the message's proxy,
 * cookie and server values with the local machine state: proxy agent, MSI use, service state,
 * version, install method and Citrix mode. The result is written to an optional OPS console file.
 * When the remote EIKONDM_FIXREGKEY_SKYPE2016 setting is present, it also starts a hidden copy of
 * the entry executable to write a machine config. Only a successful registration returns SUCCESS;
 * every other outcome, including exceptions, returns PARAMETERS_MISSING.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using QUADARIO.EikonDM.Communication;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Data;
using static QUADARIO.EikonDM.Data.Constants;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Update;
using QUADARIO.EikonDM.Utilities;
using QUADARIO.EikonUpdater.Utilities;
using EikonInfo = QUADARIO.EikonUpdater.MachineRegistration.EikonInfo;

namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    /// Command run through Execute; the other ICommand members return empty strings or SUCCESS
    /// without doing any work.
    /// </summary>
    public class RegisterProductCommand : ICommand
    {
        #region Export & Import

        public string GetName() { return string.Empty; }
        public string GetHelp() { return string.Empty; }
        public string GetExample() { return string.Empty; }

        public string ExportToXML()
        {
            return string.Empty;
        }

        #endregion Export & Import

        private bool _initialized;

        /// <summary>
        /// Returns SUCCESS and does nothing; registration happens only in Execute.
        /// </summary>
        public int Exec(IEikonDM theEikonDM)
        {
            return (int)Error.SUCCESS;
        }

        /// <summary>
        /// Only sets the flag, so calling it again or skipping it changes nothing else.
        /// </summary>
        public void Initialize(IEikonDM theEikonDM)
        {
            _initialized = true;
        }

        /// <summary>
        /// Test case identifier under which "Success" or "Failed" is written to the OPS console
        /// file.
        /// </summary>
        const string RegisterEikonTestcase = "PRODREG"; // If OPS testcase ID is changed, make sure it's continue here. 

        /// <summary>
        /// Holds the OPS file location from the most recent Execute so the machine config XML can
        /// carry it; it stays null until a ProductStart message is handled.
        /// </summary>
        string _opsConsoleFileLocation;

        public int Execute(IEikonDM theEikonDM, IUIObject theUIObject)
        {
            using (var log = new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name)) 
            { 
                if (!_initialized)
                    Initialize(theEikonDM);

                // The JSON arrives as a single command-line style parameter and may be wrapped in
                // double quotes.
                var registerInformation = theEikonDM.parameters.GetValue("_registerInformation");

                // Strips only leading and trailing double quotes, so "\"{...}\"" becomes {...} and
                // quotes inside the JSON are kept.
                registerInformation = registerInformation.Trim(new[] { '\"' });

                // An empty or whitespace-only value skips everything and falls through to
                // PARAMETERS_MISSING.
                if (!string.IsNullOrWhiteSpace(registerInformation))
                {
                    try
                    {
                        // The string is encoded as UTF-16 bytes and parsed into
                        // UpdatePipeMessageObject; malformed JSON throws and is caught below as a
                        // warning.
                        var ser = new DataContractJsonSerializer(typeof(UpdatePipeMessageObject));
                        var ms = new MemoryStream(Encoding.Unicode.GetBytes(registerInformation));
                        var instStatus = (UpdatePipeMessageObject)ser.ReadObject(ms);

                        ms.Close();

                        // Any command other than "ProductStart" is ignored and also ends in
                        // PARAMETERS_MISSING.
                        if (instStatus.message.command == "ProductStart")
                        {
                            #region Registration

                            // The proxy values are copied into locals because the next call takes
                            // them by ref and may replace them in place.
                            var strProxyServer = instStatus.message.parameter.proxyserver;
                            var strProxyUsername = instStatus.message.parameter.proxyusername;
                            var strProxyPassword = instStatus.message.parameter.proxypassword;

                            theEikonDM.TryToUseEikonCredentials(ref strProxyServer, ref strProxyUsername, ref strProxyPassword);
                            var productManager = ObjectProvider.GetInstance<IProductManager>();

                            // Defaults to UseMsi when no IProductManager is registered; otherwise
                            // the product manager's current value wins.
                            var isMsi = CurrentUseMsiValue.UseMsi;

                            if (productManager != null)
                            {
                                isMsi = productManager.GetCurrentUseMsi();
                            }

                            // Most fields come straight from the message, the rest from the local
                            // machine; UseMSI is true for every value except NoMsi, so both UseMsi
                            // and any other non-NoMsi value count as MSI.
                            var eikonInfos = new EikonInfo
                            {
                                CookieName = instStatus.message.parameter.cookiename,
                                CookieValue = instStatus.message.parameter.cookievalue,
                                UUID = instStatus.message.parameter.uuid,
                                ProxyServer = strProxyServer,
                                ProxyUsername = strProxyUsername,
                                ProxyPassword = strProxyPassword,
                                UpdateServerURL = instStatus.message.parameter.updaterserverurl,
                                DeploymentMode = instStatus.message.parameter.deploymentmode,
                                IsSilentMode = theEikonDM.IsSilentMode(),
                                InstallationMode = EikonInfo.InstallationModeEnum.NormalMode,
                                IsUpdateServiceEnable =
                                    theEikonDM.systemUtilities.IsServiceEnable(UpdateService.Instance.servicename),
                                EikondmVersion = theEikonDM.systemUtilities.GetFileVersion(),
                                InstallationMethod =
                                    (short)
                                        ObjectProvider.GetInstance<IInstallMethod>()
                                            .GetInstallationMethodFromUpdateHistory(),
                                UseMSI = isMsi != CurrentUseMsiValue.NoMsi
                            };

                            // With the proxy agent enabled, a non-empty agent URI replaces the
                            // proxy server; the username and password stay as resolved above.
                            if (ProxyAgentUtils.IsProxyAgentEnabled)
                            {
                                eikonInfos.ProxyServer = string.IsNullOrEmpty(ProxyAgentUtils.ProxyAgentUri)
                                                             ? eikonInfos.ProxyServer
                                                             : ProxyAgentUtils.ProxyAgentUri;
                            }

                            // A detected Citrix environment takes precedence over the
                            // _setCitrixMode parameter, and both override the NormalMode set in
                            // the initializer.
                            if (theEikonDM.systemUtilities.IsCitrix())
                            {
                                eikonInfos.InstallationMode = EikonInfo.InstallationModeEnum.CitrixMode;
                            }
                            else if (theEikonDM.parameters.GetValue("_setCitrixMode") == "1") // Support the parameter _setCitrixMode=1 for installing in citrix mode. 
                            {
                                eikonInfos.InstallationMode = EikonInfo.InstallationModeEnum.PreinstallCitrixMode;
                            }
                            else
                            {
                                eikonInfos.InstallationMode = EikonInfo.InstallationModeEnum.NormalMode;
                            }

                            var machineRegister = new QUADARIO.EikonUpdater.MachineRegistration(new UpdaterLogger());

                            theEikonDM.logger.Information("Registering product with : " + eikonInfos.UUID);
                            // The boolean result drives the OPS status, the log message and the
                            // return code; the Skype fix-up below runs whatever the result.
                            var retValue = machineRegister.RegisterFreshInstall(eikonInfos);

                            var opsConsoleFileLocation = instStatus.message.parameter.opsfilelocation;
                            // Stored in the field before the null check, so a message without a
                            // location leaves the field null or empty for the XML below.
                            _opsConsoleFileLocation = opsConsoleFileLocation;
                            if (!string.IsNullOrEmpty(opsConsoleFileLocation))
                            {
                                var opsConsole = new OpsConsoleWrapper(opsConsoleFileLocation);
                                opsConsole.WriteStatResult(RegisterEikonTestcase, retValue ? "Success" : "Failed");
                            }

                            // The fix-up runs only when the remote setting has a non-empty value.
                            var globalKobraProvider = new RemoteKobraProvider();
                            var fixSkypeRegKeyCmd = globalKobraProvider.GetProperty(SettingName.EIKONDM_FIXREGKEY_SKYPE2016);
                            if (!string.IsNullOrEmpty(fixSkypeRegKeyCmd))
                            {
                                try
                                {
                                    var setting = new StringBuilder();
                                    // The XML is a root Setting element holding two named Setting
                                    // children: the fetched value and the OPS file location,
                                    // inserted as they are.
                                    setting.Append(@"<?xml version=""1.0""?><Setting>");
                                    setting.AppendFormat(@"<Setting name=""EIKONDM_FIXREGKEY_SKYPE2016"">{0}</Setting>", fixSkypeRegKeyCmd);
                                    setting.AppendFormat(@"<Setting name=""EIKONDM_TEMP_OPS_LOG_PATH"">{0}</Setting>", _opsConsoleFileLocation);
                                    setting.Append(@"</Setting>");
                                    var byteArray = Encoding.UTF8.GetBytes(setting.ToString());
                                    // The XML is passed as Base64 of its UTF-8 bytes so it travels
                                    // as one space-free argument in _base64Data.
                                    var base64Setting = Convert.ToBase64String(byteArray);
                                    // The process relaunches the entry assembly itself with the
                                    // WRITE_MACHINE_CONFIG command, hidden and silent.
                                    var executablePath = ObjectProvider.GetInstance<IAssemblyTool>().GetEntryAssembly().Location;
                                    var startInfo = new ProcessStartInfo
                                     {
                                         FileName = executablePath,
                                         Arguments = "_execute=WRITE_MACHINE_CONFIG _silentMode=1 _base64Data=" + base64Setting,
                                         WindowStyle = ProcessWindowStyle.Hidden,
                                         CreateNoWindow = true
                                     };

                                    // The child process is not waited on, so its outcome never
                                    // affects this command's return value.
                                    SecureProcess.Start(startInfo);
                                }
                                catch (Exception ex)
                                {
                                    // A failure here is only logged, so it cannot turn a
                                    // successful registration into an error.
                                    theEikonDM.logger.Warning("Failed to enable fix reg key for skype 2016.(exception):{0}", ex);
                                }
                            }

                            // Only a successful registration returns early with SUCCESS.
                            if (retValue)
                            {
                                theEikonDM.logger.Information("Success to register the Product.");
                                return (int)Error.SUCCESS;
                            }
                            else
                            {
                                theEikonDM.logger.Warning("Failed to register the Product.");
                            }

                            #endregion
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from parsing, machine lookups or registration are logged, and
                        // the method falls through to PARAMETERS_MISSING.
                        theEikonDM.logger.Warning("Failed to register the Product.(exception):{0}", ex);
                    }
                }

                // Reached for empty input, non-ProductStart messages, failed registration and
                // exceptions alike.
                return (int)Error.PARAMETERS_MISSING;
            }
        }
    }
}
