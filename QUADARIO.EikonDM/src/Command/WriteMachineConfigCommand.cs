/*
 * Applies machine-level settings passed as base64-encoded XML on the command line. When the
 * process may write machine settings (a per-user install, an administrator, or a launch by the
 * update service), CheckManchineConfigChange writes and flushes any values that differ. Otherwise
 * Execute only checks for a difference and, if the update service is installed, asks the service
 * to relaunch this executable with the same data and _runByService=1. That relaunched process
 * takes the direct path and then stops the service. SettingInfo and DeserializeJson are JSON
 * helpers alongside this flow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Update;
using QUADARIO.EikonDM.Utilities;

namespace QUADARIO.EikonDM.Command
{
    /// <summary>
    /// Serializes to JSON with lowercase member names; ToJsonString returns UTF-8 text such as
    /// {"name":"A","value":"1"}.
    /// </summary>
    [DataContract]
    internal class SettingInfo
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "value")]
        public string Value { get; set; }

        public string ToJsonString()
        {
            using (var stream = new MemoryStream())
            {
                var serializer = new DataContractJsonSerializer(typeof(SettingInfo));
                serializer.WriteObject(stream, this);

                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }

    public class WriteMachineConfigCommand : ICommand
    {
        /// <summary>
        /// Retrieves the command key.
        /// </summary>
        /// <returns>Command key</returns>
        public string GetName()
        {
            return "Add settings to MachineConfiguration.xml";
        }

        /// <summary>
        /// Retrieves the command help.
        /// </summary>
        /// <returns>Command help</returns>
        public string GetHelp()
        {
            return string.Empty;
        }

        /// <summary>
        /// Retrieves the command example.
        /// </summary>
        /// <returns>Command example</returns>
        public string GetExample()
        {
            return "_execute=WRITE_MACHINE_CONFIG _silentMode=1 _base64Data=...";
        }

        /// <summary>
        /// Exports the Info, Error code, CommandLine parameters and task parameters
        /// from the command as xml.
        /// </summary>
        /// <returns>Command as xml.</returns>
        public string ExportToXML()
        {
            return string.Empty;
        }

        /// <summary>
        /// Execute the command (Multi-threaded).
        /// Before 'Exercution', you need to call 'Initialize()'.
        /// This function will block the thread that calls it until it is done.
        /// </summary>
        /// <returns>Command's execute result</returns>
        public int Exec(IEikonDM theEikonDM)
        {
            //NOT USED
            return AutomatedInstallManager.SUCC;
        }

        public void Initialize(IEikonDM theEikonDM)
        {
            //NOT USED
        }

        /// <summary>
        /// Decodes any DataContract type from a JSON string by passing its UTF-16 bytes to
        /// DataContractJsonSerializer; malformed JSON throws.
        /// </summary>
        public T DeserializeJson<T>(string json)
        {
            var type = typeof(T);
            using (var ms = new MemoryStream(Encoding.Unicode.GetBytes(json)))
            {
                var serializer = new DataContractJsonSerializer(type);
                return (T)serializer.ReadObject(ms);
            }
        }

        /// <summary>
        /// Execute the command (Single-threaded).
        /// </summary>
        /// <param name="theEikonDM">The EikonDM instance.</param>
        /// <param name="theUIObject">The UI instance.</param>
        /// <returns>
        /// Execution result (true for succ or false for fail).
        /// </returns>
        public int Execute(IEikonDM theEikonDM, UI.IUIObject theUIObject)
        {
            using (new BlocLog("WriteMachineConfigCommand.Execute"))
            {
                var logger = ObjectProvider.GetInstance<ILogger>();

                try
                {
                    var base64Data = Parameters.Instance.GetValue(ParameterKeys.Key_Base64Data);
                    // No data means nothing to apply, and this counts as success.
                    if (string.IsNullOrEmpty(base64Data))
                    {
                        return AutomatedInstallManager.SUCC;
                    }

                    var isAdministrator = SystemUtilities.IsAdmin();
                    // runByService is true only when Key_IsRunByUpdateService reads as 'true'; it
                    // marks the process relaunched through the service.
                    var runByService = StringUtilities.GetNotLocalizedBooleanValue(Parameters.Instance.GetValue(ParameterKeys.Key_IsRunByUpdateService), "false", "true") == "true";
                    var updateService = ObjectProvider.GetInstance<IUpdateService>();

                    // USER or running by service
                    // Write machine config directly
                    if (theEikonDM.PerUser || isAdministrator || runByService)
                    {
                        // The return value is ignored here: differing values are written and
                        // flushed, and nothing is written otherwise. A process launched by the
                        // service then stops that service.
                        CheckManchineConfigChange(base64Data, true);

                        // if running by service, stop it
                        if (runByService)
                        {
                            UpdateService.Instance.StopService();
                        }
                    }
                    else if (CheckManchineConfigChange(base64Data, false))
                    {
                        // USER "PER_MACHINE"
                        var isUpdateServiceInstalled = (updateService != null) && updateService.IsInstalled();

                        // run elevated only if update service is installed
                        if (isUpdateServiceInstalled)
                        {
                            // The relaunch uses the entry assembly's path. The base64 data is
                            // decoded and re-encoded, so an invalid string throws into the catch
                            // before anything is sent. If the service is not installed, nothing is
                            // written and Execute still returns SUCC.
                            var exePath = ObjectProvider.GetInstance<IAssemblyTool>().GetEntryAssembly().Location;
                            var arg = string.Format("_execute=WRITE_MACHINE_CONFIG _silentMode=1 _base64Data={0} _runByService=1", Convert.ToBase64String(Convert.FromBase64String(base64Data)));
                            StartProceessMessageXml xmlObject = new StartProceessMessageXml() { Path = exePath, Argument = arg };
                            updateService.ExecuteMessage(xmlObject.GetXml(), true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Invalid base64, a setting without a name attribute, or a failure in the
                    // setting store all end here as INVALID_PARAMETER.
                    logger.Error("Unexpected error : {0}", ex.Message);
                    return AutomatedInstallManager.INVALID_PARAMETER;
                }

                return AutomatedInstallManager.SUCC;
            }
        }

        /// <summary>
        /// Collects Setting elements that sit directly inside another Setting element, keyed by
        /// their name attribute; a later duplicate name overwrites the earlier value. Example:
        /// &lt;Setting&gt;&lt;Setting name="A"&gt;1&lt;/Setting&gt;&lt;/Setting&gt; gives A mapped
        /// to 1. A null document from loadDocumentFromString leaves the dictionary empty.
        /// </summary>
        private void ParseXmlToDic(string xmlParam, out Dictionary<string, string> settingsDic)
        {
            settingsDic = new Dictionary<string, string>();
            var updateDetailXml = XmlUtilities.loadDocumentFromString(xmlParam);
            if (updateDetailXml != null)
            {
                var nodes = updateDetailXml.SelectNodes(@"//Setting/Setting");
                if (nodes != null)
                {
                    for (int i = 0, count = nodes.Count; i < count; ++i)
                    {
                        var node = nodes[i];
                        if (node != null)
                        {
                            if (node.InnerText != null)
                            {
                                // A missing name attribute makes Attributes["name"] null, so this
                                // line throws.
                                settingsDic[node.Attributes["name"].InnerText] = node.InnerText;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks whether or not is there a change in the settings
        /// </summary>
        /// <param name="base64Data"></param>
        /// <param name="isWriteIfChange"></param>
        /// <returns>True if there is a change in the machine config, otherwise false.</returns>
        private bool CheckManchineConfigChange(string base64Data, bool isWriteIfChange)
        {
            // it will be true if there is a change
            byte[] decRes = Convert.FromBase64String(base64Data);
            // The decoded bytes are read as UTF-8; an empty result skips all work and returns
            // false.
            string decResStr = Encoding.UTF8.GetString(decRes);
            if (!string.IsNullOrEmpty(decResStr))
            {
                Dictionary<string, string> settingsDic;
                ParseXmlToDic(decResStr, out settingsDic);

                var configurationManager = ObjectProvider.GetInstance<IConfigurationManager>();
                // LoadCurrentConfiguration runs before any stored value is read or compared.
                configurationManager.LoadCurrentConfiguration();

                bool shouldFlush = false;
                foreach (var item in settingsDic.ToArray())
                {
                    var currentValue = string.Empty;
                    SettingProvider.Instance.GetValue(SettingConstants.DATASTORE_MACHINE, item.Key, ref currentValue, string.Empty);

                    // The comparison is ordinal and case-sensitive. A setting absent from the
                    // store reads as the empty default, so any non-empty new value counts as a
                    // change.
                    if (!string.Equals(currentValue, item.Value, StringComparison.Ordinal))
                    {
                        shouldFlush = true;

                        if (isWriteIfChange)
                        {
                            SettingProvider.Instance.SetValue(SettingConstants.DATASTORE_MACHINE, item.Key, item.Value);
                        }
                        else
                        {
                            // Check-only mode stops at the first difference without writing
                            // anything.
                            return true;
                        }
                    }
                }

                // In write mode every differing value is set first and the store is flushed once.
                // With no differences nothing is flushed and false is returned.
                if (shouldFlush)
                {
                    if (isWriteIfChange)
                    {
                        SettingProvider.Instance.Flush(SettingConstants.DATASTORE_MACHINE);
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
