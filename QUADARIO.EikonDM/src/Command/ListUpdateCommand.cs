/*
 * Fetches the list of add-on packages offered by the update server and hands it to a pipe client
 * through a JSON file. Execute initializes lazily and calls ListUpdate, which parses the register
 * info, queries ManualUpdate and marks add-ons already present in CurrentAddonDatabase. Execute
 * may then flag the response with 'NotEnoughPrivilege' before OnListUpdateCompleted writes
 * addOnsList.json to the temp folder and sends its path over the pipe. _currentError carries the
 * result across these steps: OnListUpdateCompleted sets SUCC unless the privilege flag was set,
 * and any exception sets INVALID_PARAMETER and skips the pipe message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;

using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Update;
using QUADARIO.EikonDM.Utilities;

using QUADARIO.EikonUpdater;
using QUADARIO.EikonUpdater.Utilities;

namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    ///     Lists the Add-Ons available on the update server.
    /// </summary>
    public class ListUpdateCommand : ICommand
    {
        /// <summary>
        /// PipeName falls back to this when the Key_PipeName parameter is null or empty.
        /// </summary>
        public static readonly string DefaultPipeName = "UpdateManualUI";
        public static readonly string CyvaVioCoreName = "Solneto Eikon";

        private bool _isInitialized;

        /// <summary>
        /// Execute returns this value, so the result comes from the privilege check,
        /// OnListUpdateCompleted or the catch block.
        /// </summary>
        private int _currentError;

        private IEikonDM _eikonDM;

        /// <summary>
        /// Read from Parameters.Instance on every access, so a changed parameter takes effect
        /// without re-creating the command.
        /// </summary>
        public string PipeName
        {
            get
            {
                string pipeName = Parameters.Instance.GetValue(ParameterKeys.Key_PipeName);
                if (string.IsNullOrEmpty(pipeName))
                {
                    return DefaultPipeName;
                }
                else
                {
                    return pipeName;
                }
            }
        }

        public ListUpdateCommand()
        {
            _isInitialized = false;
            _currentError = 0;
        }

        /// <summary>
        ///     Retrieves the command key.
        /// </summary>
        public string GetName()
        {
            return "List Add-Ons available on update server";
        }

        /// <summary>
        ///     Retrieves the command help.
        /// </summary>
        public string GetHelp()
        {
            return "This is to list all Add-Ons available on update server";
        }

        /// <summary>
        ///     Retrieves the command example.
        /// </summary>
        public string GetExample()
        {
            return "_execute=LISTUPDATE _silentMode=1 _registerInformation=... _pipename=...";
        }

        /// <summary>
        ///     Exports the Info, Error code, CommandLine parameters and task parameters  from the command as xml.
        /// </summary>
        /// <returns>Command as xml.</returns>
        public string ExportToXML()
        {
            //NOT USED

            return string.Empty;
        }

        /// <summary>
        ///     Execute the command (Multi-threaded).
        ///     Before 'Exercution', you need to call 'Initialize()'.
        ///     This function will block the thread that calls it until it is done.
        /// </summary>
        /// <returns>Command's execute result</returns>
        public int Exec(IEikonDM eikonDM)
        {
            //NOT USED

            return AutomatedInstallManager.SUCC;
        }

        /// <summary>
        /// Only stores the IEikonDM, which ListUpdate relies on; Execute calls this first when
        /// needed.
        /// </summary>
        public void Initialize(IEikonDM eikonDM)
        {
            _eikonDM = eikonDM;
            _isInitialized = true;
        }

        /// <summary>
        ///     Execute the command (Single-threaded).
        /// </summary>
        /// <param name="eikonDM"> The EikonDM instance.</param>
        /// <param name="uiObject"> The UI instance.</param>
        /// <returns>
        ///     Execution result(true for succ or false for fail).
        /// </returns>
        public int Execute(IEikonDM eikonDM, UI.IUIObject uiObject)
        {
            using (new BlocLog("ListUpdateCommand.Execute"))
            {
                ILogger logger = ObjectProvider.GetInstance<ILogger>();

                try
                {
                    if (!_isInitialized)
                    {
                        Initialize(eikonDM);
                    }

                    var productManager = ObjectProvider.GetInstance<IProductManager>();
                    var updateService = ObjectProvider.GetInstance<IUpdateService>();

                    // The list is built before the privilege check, so a failing check still sends
                    // the full list, with ResponseText overwritten.
                    ComponentResponse response = ListUpdate();

                    // For PerMachine update case, only Eikon Update Service have privilege to install Add-Ons.

                    if (productManager.IsPerMachineInstallType() && !updateService.IsEikonUpdateServiceLogOnHasPrivilege())
                    {
                        // This marker also tells OnListUpdateCompleted to keep DOTNET_FAIL rather
                        // than set SUCC.
                        response.ResponseText = "NotEnoughPrivilege";
                        _currentError = AutomatedInstallManager.DOTNET_FAIL;
                        logger.Information("Eikon Update Service does not have enough privilege to install Add-Ons.");
                    }

                    OnListUpdateCompleted(response);
                }
                catch (Exception ex)
                {
                    // No pipe message is sent on this path.
                    _currentError = AutomatedInstallManager.INVALID_PARAMETER;
                    logger.Trace("Unexpected error : {0}", ex.Message);
                }

                return _currentError;
            }
        }

        private ComponentResponse ListUpdate()
        {
            IParameters parameter = ObjectProvider.GetInstance<IParameters>();

            //Get parameters from Pipe
            string registerInfo = parameter.GetValue(ParameterKeys.Key_RegisterInfo);
            // Unlike the product update command, the register info here is the parameter object
            // itself, not an envelope with a command. Quotes are trimmed and it is decoded from
            // UTF-16 bytes; malformed JSON throws and Execute returns INVALID_PARAMETER.
            registerInfo = registerInfo.Trim('"');
            DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(UpdatePipeMessageParameter));
            MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(registerInfo));
            UpdatePipeMessageParameter upp = (UpdatePipeMessageParameter)jsonSerializer.ReadObject(ms);
            ms.Close();

            string proxyserver = upp.proxyserver;
            string proxyuser = upp.proxyusername;
            string proxypass = upp.proxypassword;

            // Backend team doesn't provide a proxy account when UCM Cloud sent proxy URL.
            // Need to use Eikon's proxy account.
            _eikonDM.TryToUseEikonCredentials(ref proxyserver, ref proxyuser, ref proxypass);

            ManualUpdate.ManualUpdateInfo info = new ManualUpdate.ManualUpdateInfo()
            {
                CookieName = upp.cookiename,
                CookieValue = upp.cookievalue,
                UUID = upp.uuid,
                UpdateServerURL = upp.updaterserverurl,
                ProxyServer = proxyserver,
                ProxyUserName = proxyuser,
                ProxyPassword = proxypass,
                IsSilentMode = _eikonDM.IsSilentMode(),
            };

            // A non-empty proxy agent URI replaces the proxy server; otherwise the earlier value
            // stays.
            if (ProxyAgentUtils.IsProxyAgentEnabled)
            {
                info.ProxyServer = string.IsNullOrEmpty(ProxyAgentUtils.ProxyAgentUri) ? info.ProxyServer : ProxyAgentUtils.ProxyAgentUri;
            }

            ManualUpdate updater = new ManualUpdate(new UpdaterLogger());
            var packageInfos = updater.GetManualUpdateList(info);
            // IsRefresh is always true, and every package returned by the server becomes an entry.
            ComponentResponse response = new ComponentResponse() { Addons = new List<PackageInfoForGetNewAddonsWithResult>(), IsRefresh = true };
            foreach (var info1 in packageInfos)
            {
                var manualInfo = new PackageInfoForGetNewAddonsWithResult(info1);
                // if already install, change display on UI.
                if (_eikonDM.CurrentAddonDatabase.Select(x => x.Key + x.Value).Contains(manualInfo.StringID))
                {
                    manualInfo.IsInstalled = true;
                    manualInfo.IsFailed = false;
                }

                response.Addons.Add(manualInfo);
            }

            return response;
        }

        private void OnListUpdateCompleted(ComponentResponse response)
        {
            //write the data to addOnsList.json file
            string output = string.Empty;
            // The response is serialized to memory and then copied into addOnsList.json in the
            // temp folder; FileMode.Create overwrites any earlier list.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                DataContractJsonSerializer jsonSerializer = new DataContractJsonSerializer(typeof(ComponentResponse));
                jsonSerializer.WriteObject(memoryStream, response);
                string outputpath = FileUtilities.Combine(Path.GetTempPath(), "addOnsList.json");

                using (FileStream fs = new FileStream(outputpath, FileMode.Create, FileAccess.Write))
                {
                    fs.SetLength(memoryStream.Length);
                    fs.Write(memoryStream.ToArray(), 0, (int)memoryStream.Length);
                }
                string result = string.Empty;
                // The pipe carries only the file path with a NUL terminator; the client reads the
                // list itself from that file.
                Communication.Pipe.SendData(string.Format(@"\\.\pipe\{0}", PipeName), outputpath + "\0", ref result);

            }
            // SUCC is set only after the file is written and the message is sent, and never over a
            // privilege failure.
            if (response.ResponseText != "NotEnoughPrivilege")
            {
                _currentError = AutomatedInstallManager.SUCC;
            }
        }
    }
}
