/*
 * Reads connection, network, DACS and DBU settings from several sources and writes them either
 * into the current configuration database through SetCurrentConfigDBValue or into named variables
 * through IParameters.SetVariableValue. The RFA loaders take an opened IRFAFile and look up paths
 * such as \Connections\{name}\{key} with the default "#n/a". They write a value only when the key
 * is found, so an absent key leaves any earlier entry in place, and they add up the codes returned
 * by their writes. Other values come from ISettingProvider under the "Machine" or "LocalOverride"
 * scope, from the registry for Product3X products, or from the product's dacs.env file parsed by
 * IDacsEnvParser. Services are fetched from ObjectProvider inside each method, and the only field
 * read here is _currentConfigDatabase.
 */
using System;
using System.Collections.Generic;
using QUADARIO.EikonDM.Controller;
using static QUADARIO.EikonDM.Data.Constants;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Reg;
using QUADARIO.EikonDM.Utilities;

namespace QUADARIO.EikonDM.Configuration
{
    partial class ConfigurationManagerEx: IConfigurationManager
    {
        /// <summary>
        /// Load OMM and RSSL configuration from RFA configuration file and write into current configuration database
        /// </summary>
        /// <param name="anRFAFile">the opened RFAFile</param>
        /// <returns>0 on success</returns>
        protected virtual int LoadOmmRsslSetting(IRFAFile anRFAFile)
        {
            // Reads the first connection of the OMM session, derives SESSION_OMM from it, copies
            // its RSSL port and server list, sets the dictionary flag and then loads the multicast
            // values; every write adds its returned code to anErrCode, and that total is returned.
            using (var bloc = new BlocLog("ConfigurationManagerEx.LoadOmmRsslSetting"))
            {
                ILogger aLogger = ObjectProvider.GetInstance<ILogger>();
                int anErrCode = 0;

                string anOMMSessionName = GetOMMSessionName();

                // Read the associated connections list: keep the first one.
                var aSubObject = string.Format("\\Sessions\\{0}\\connectionList", anOMMSessionName);
                // A session with no connectionList yields "#n/a", which Split turns into the
                // one-element array {"#n/a"}, so index 0 below always exists.
                string aConnectionString = anRFAFile.GetValue(aSubObject, "String", "#n/a");

                string[] aConnectionNameTable = aConnectionString.Split(new char[] { ',' });

                // Only the first name is used and surrounding spaces are dropped: "Conn_A, Conn_B"
                // gives "Conn_A".
                string anOMM_ConnectionName = aConnectionNameTable[0].Trim();

                aLogger.Trace("OMMSessionName={0}", anOMMSessionName);
                aLogger.Trace("OMM_ConnectionName={0}", anOMM_ConnectionName);

                // SESSION_OMM starts as RSSL and is replaced by the chosen connection's
                // connectionType when that key exists.
                string aSessionOMM = "RSSL";
                // With no connection list, the port and server list below are still looked up
                // under Connection_XTRA_RSSL, but SESSION_OMM is written as NONE.
                if (anOMM_ConnectionName == "#n/a")
                {
                    // #n/a
                    anOMM_ConnectionName = "Connection_XTRA_RSSL";

                    aSessionOMM = "NONE";
                }
                else
                {
                    // Read OMM_ConnectionName.ConnectionType
                    aSubObject = string.Format("\\Connections\\{0}\\connectionType", anOMM_ConnectionName);
                    string aRSSL_Or_MCAST = anRFAFile.GetValue(aSubObject, "String", "#n/a");
                    // A connection without a connectionType key keeps the RSSL default.
                    if(aRSSL_Or_MCAST != "#n/a")
                    {
                        // Found value
                        aSessionOMM = aRSSL_Or_MCAST;
                    }
                }

                // Read OMM_ConnectionName.rsslPort
                aSubObject = string.Format("\\Connections\\{0}\\rsslPort", anOMM_ConnectionName);
                string PortString = anRFAFile.GetValue(aSubObject, "String", "#n/a");
                // A missing key is skipped rather than written, so the database keeps whatever
                // RSSL_PORTNUMBER it already held; the server list below follows the same rule.
                if (PortString != "#n/a")
                    anErrCode += SetCurrentConfigDBValue("RSSL_PORTNUMBER", PortString);

                // Read OMM_ConnectionName.serverList
                aSubObject = string.Format("\\Connections\\{0}\\serverList", anOMM_ConnectionName);
                string HostnameString = anRFAFile.GetValue(aSubObject, "String", "#n/a");
                if (HostnameString != "#n/a")
                    anErrCode += SetCurrentConfigDBValue("RSSL_HOSTNAMES", HostnameString);

                // Read '\\XTRA\\Common\\RDMFDataDictAccess' setting 
                var RSSL_DownloadDictionary = anRFAFile.GetValue("\\XTRA\\Common\\RDMFDataDictAccess", "String", "#n/a");
                // DOWNLOAD maps to true and LOAD to false; any other text, including the "#n/a"
                // returned for a missing key, is logged as an error and treated as true.
                switch (RSSL_DownloadDictionary)
                {
                    case "DOWNLOAD":
                        anErrCode += SetCurrentConfigDBValue("RSSL_DOWNLOAD_DATA_DICT", "true");
                        break;
                    case "LOAD":
                        anErrCode += SetCurrentConfigDBValue("RSSL_DOWNLOAD_DATA_DICT", "false");
                        break;
                    default:
                        // Don't allow this case
                        aLogger.Error("Found unexpected '{0}' setting [{1}] in RFA.RFA-configuration-file. Set new value to '{2}'.", "\\XTRA\\Common\\RDMFDataDictAccess",
                            RSSL_DownloadDictionary,
                            "true");

                        anErrCode += SetCurrentConfigDBValue("RSSL_DOWNLOAD_DATA_DICT", "true");
                        break;
                }

                // Load RSSL MCAST revelant parameters. Use same value as RSSL (from OMM_ConnectionName).
                //
                // Execption: if SessionOMM == RSSL_CONS_MCAST, OMM_ConnectionName is MCAST connection -> use it as is.
                //
                anErrCode += LoadRSSLMCAST(anRFAFile, /* SessionOMM */ aSessionOMM, /* OMM_ConnectionName */ anOMM_ConnectionName);

                // SESSION_OMM is written after the multicast values, which were loaded with the
                // same session type; for example, a connectionType of RSSL_CONS_MCAST makes the
                // multicast keys come from the first listed connection and also becomes the value
                // written here.
                anErrCode += SetCurrentConfigDBValue("SESSION_OMM", aSessionOMM);

                if (anErrCode == 0)
                    aLogger.Trace("Completely load OMM and RSSL setting");

                return anErrCode;
            }
        }

        /// <summary>
        /// Load RSSL MCAST setting and write into current configuration database
        /// </summary>
        /// <param name="anRFAFile">the opened RFAFile</param>
        /// <returns>0 on success</returns>
        protected virtual int LoadRSSLMCAST(IRFAFile anRFAFile, string sessionOMM, string OMM_ConnectionName)
        {
            // Reads five multicast keys from one connection and returns the sum of the write
            // codes. The connection is the first listed OMM connection when the session type is
            // RSSL_CONS_MCAST, otherwise the fixed Connection_RSSL_CONS_MCAST.
            int anErrCode = 0;
            // If SessionOMM is already RSSL_CONS_MCAST enforce read OMM_ConnectionName (i.e. multi-cast connection).
            //    otherwise, read the dedicated MCAST connection.
            var aConnectionName = (sessionOMM == "RSSL_CONS_MCAST") ? OMM_ConnectionName : "Connection_RSSL_CONS_MCAST";


            // Maps each key suffix to its database name; appended to the connection path,
            // "\recvPort" gives \Connections\Connection_RSSL_CONS_MCAST\recvPort, whose value is
            // stored as RSSL_CONS_MCAST_RECV_PORT.
            var valuesToRead = new Dictionary<string, string>
                {
                    { "\\unicastPort" , "RSSL_CONS_MCAST_UNICAST_PORT" },
                    { "\\recvAddress" , "RSSL_CONS_MCAST_RECV_ADDRESS" },
                    { "\\recvPort" , "RSSL_CONS_MCAST_RECV_PORT" },
                    { "\\sendAddress" , "RSSL_CONS_MCAST_SEND_ADDRESS" },
                    { "\\sendPort" , "RSSL_CONS_MCAST_SEND_PORT" }
                };


            foreach (var subPath in valuesToRead.Keys)
            {
                var aSubObject = string.Format("\\Connections\\{0}{1}", aConnectionName, subPath);

                string PortString = anRFAFile.GetValue(aSubObject, "String", "#n/a");
                // Each value that is found, address or port alike, is written unchanged as text;
                // keys that are absent are skipped.
                if (PortString != "#n/a")
                    anErrCode += SetCurrentConfigDBValue(valuesToRead[subPath], PortString);
            }

            return anErrCode;
        }

        /// <summary>
        /// Load MF (SSLED, SASS3) configuration from RFA configuration file and write into current configuration database
        /// </summary>
        /// <param name="anRFAFile">the opened RFAFile</param>
        /// <returns>0 on success</returns>
        protected virtual int LoadSSLAndSASS3Setting(IRFAFile anRFAFile)
        {
            // Finds the first connection of the MF session and maps its name to SESSION_MF (SSLED,
            // SASS3 or NONE). It then reads both the SSLED and the SASS3 connection settings,
            // whatever SESSION_MF became.
            using (var bloc = new BlocLog("ConfigurationManagerEx.LoadSSLAndSASS3Setting"))
            {
                ILogger aLogger = ObjectProvider.GetInstance<ILogger>();
                int anErrCode = 0;

                string aMFSessionName = GetMFSessionName();

                // Read the associated connections list: keep the first one.
                var aSubObject = string.Format("\\Sessions\\{0}\\connectionList", aMFSessionName);
                string aConnectionString = anRFAFile.GetValue(aSubObject, "String", "#n/a");

                string[] aConnectionNameTable = aConnectionString.Split(new char[] { ',' });

                // As in LoadOmmRsslSetting, a missing list yields "#n/a", and only the first
                // trimmed name is kept.
                string aMF_ConnectionName = aConnectionNameTable[0].Trim();

                aLogger.Trace("MF_ConnectionName={0}", aMF_ConnectionName);

                // Only the exact names Connection_XTRA_SSLED and Connection_XTRA_SASS3 are
                // recognised; any other name is logged together with the connectionList path and
                // written as NONE, the same outcome as having no list.
                switch (aMF_ConnectionName)
                {
                    case "#n/a": // #n/a - i.e. none
                        anErrCode += SetCurrentConfigDBValue("SESSION_MF", "NONE");
                        break;

                    case "Connection_XTRA_SSLED":
                        anErrCode += SetCurrentConfigDBValue("SESSION_MF", "SSLED");
                        break;

                    case "Connection_XTRA_SASS3":
                        anErrCode += SetCurrentConfigDBValue("SESSION_MF", "SASS3");
                        break;

                    default:
                        // Don't allow this case
                        aLogger.Error("Found unexpected '{0}' setting [{1}] in RFA.RFA-configuration-file. Set new value to '{2}'.", aSubObject,
                            aMF_ConnectionName,
                            "NONE");

                        anErrCode += SetCurrentConfigDBValue("SESSION_MF", "NONE");
                        break;
                }

                // Read SSLED setting
                ReadSSLED(anRFAFile, "Connection_XTRA_SSLED");

                // Read SASS3 setting
                ReadSASS3(anRFAFile, "Connection_XTRA_SASS3");

                // The codes from ReadSSLED and ReadSASS3 never reach anErrCode, since ReadSSLED
                // returns nothing and ReadSASS3 only logs failures, so the result covers the
                // SESSION_MF write alone.
                if (anErrCode == 0)
                    aLogger.Trace("Completely load MF, SSLED and SASS3 setting");

                return anErrCode;
            }
        }

        /// <summary>
        /// Read SSLED setting from RFA configuration file and write into current configuration database
        /// </summary>
        /// <param name="anRFAFile">the opened RFAFile</param>
        /// <param name="SSLEDConnectionName">the SSLED connection name</param>
        protected virtual void ReadSSLED(IRFAFile anRFAFile, string SSLEDConnectionName)
        {
            // Copies the SSLED connection's PortNumber and serverList, then maps
            // MfeedDataDictAccess to SSLED_DOWNLOAD_DATA_DICT. PortNumber is requested as Integer
            // but compared and stored as text, and the codes returned by the writes are not kept.
            using (var bloc = new BlocLog("ConfigurationManagerEx.ReadSSLED"))
            {
                // Retrieve all the defined connections
                var aRFAKeyValue = anRFAFile.GetValue("\\Connections\\" + SSLEDConnectionName + "\\PortNumber",
                    "Integer",
                    "#n/a");
                if (aRFAKeyValue != "#n/a")
                    SetCurrentConfigDBValue("SSLED_PORTNUMBER", aRFAKeyValue);

                aRFAKeyValue = anRFAFile.GetValue("\\Connections\\" + SSLEDConnectionName + "\\serverList",
                    "String",
                    "#n/a");
                if (aRFAKeyValue != "#n/a")
                    SetCurrentConfigDBValue("SSLED_HOSTNAMES", aRFAKeyValue);

                // Read '\\XTRA\\Common\\MfeedDataDictAccess' setting
                aRFAKeyValue = anRFAFile.GetValue("\\XTRA\\Common\\MfeedDataDictAccess", "String", "#n/a");
                // Same mapping as the RSSL dictionary flag: DOWNLOAD is true, LOAD is false, and
                // anything else, including a missing key, is logged and set to true.
                switch (aRFAKeyValue)
                {
                    case "DOWNLOAD":
                        SetCurrentConfigDBValue("SSLED_DOWNLOAD_DATA_DICT", "true");
                        break;
                    case "LOAD":
                        SetCurrentConfigDBValue("SSLED_DOWNLOAD_DATA_DICT", "false");
                        break;
                    default:
                        // Don't allow this case
                        ObjectProvider.GetInstance<ILogger>().Error("Found unexpected '{0}' setting [{1}] in RFA.RFA-configuration-file. Set new value to '{2}'.", "\\XTRA\\Common\\MfeedDataDictAccess",
                            aRFAKeyValue,
                            "true");

                        SetCurrentConfigDBValue("SSLED_DOWNLOAD_DATA_DICT", "true");
                        break;
                }
            }
        }

        /// <summary>
        /// Invoke ReadRV for SASS3_CONTRIB, SASS3_PUBLISH, SASS3_SUBSCRIBE and SASS3_UPDATE
        /// </summary>
        protected virtual void ReadSASS3(IRFAFile anRFAFile, string SASS3ConnectionName)
        {
            // Calls ReadRV for the four RV roles in the order subscriber, listener, publisher,
            // contributor; a failure is logged and the next role is still read, and nothing is
            // returned to the caller.
            using (var bloc = new BlocLog("ConfigurationManagerEx.ReadSASS3"))
            {
                ILogger aLogger = ObjectProvider.GetInstance<ILogger>();

                int anErrCode = 0;
                // The subscriber passes an empty separate-variable name, so ReadRV writes no
                // *_SEPARATE flag for it.
                anErrCode = ReadRV(anRFAFile, SASS3ConnectionName, @"subscriber", "SASS3_SUBSCRIBE", "");
                if (anErrCode != 0)
                    aLogger.Error("Found unexpected in ReadRV({0},{1},{2},{3}).", SASS3ConnectionName, @"subscriber", "SASS3_SUBSCRIBE", "");

                anErrCode = ReadRV(anRFAFile, SASS3ConnectionName, @"listener", "SASS3_UPDATE", "SASS3_UPDATE_SEPARATE");
                if (anErrCode != 0)
                    aLogger.Error("Found unexpected in ReadRV({0},{1},{2},{3}).", SASS3ConnectionName, @"listener", "SASS3_UPDATE", "SASS3_UPDATE_SEPARATE");

                anErrCode = ReadRV(anRFAFile, SASS3ConnectionName, @"publisher", "SASS3_PUBLISH", "SASS3_PUBLISH_SEPARATE");
                if (anErrCode != 0)
                    aLogger.Error("Found unexpected in ReadRV({0},{1},{2},{3}).", SASS3ConnectionName, @"publisher", "SASS3_PUBLISH", "SASS3_PUBLISH_SEPARATE");

                anErrCode = ReadRV(anRFAFile, SASS3ConnectionName, @"contributor", "SASS3_CONTRIB", "SASS3_CONTRIB_SEPARATE");
                if (anErrCode != 0)
                    aLogger.Error("Found unexpected in ReadRV({0},{1},{2},{3}).", SASS3ConnectionName, @"contributor", "SASS3_CONTRIB", "SASS3_CONTRIB_SEPARATE");
            }
        }

        /// <summary>
        /// Read the given "rvType" info
        /// </summary>
        /// <param name="connectionTag">The connection tag, e.g. "contributor"</param>
        /// <param name="varNameBase">The varName base to write under: varNameBase + "_SERVICE"</param>
        /// <returns>0 on success</returns>
        protected virtual int ReadRV(IRFAFile anRFAFile, string connectionName, string connectionTag, string varNameBase, string separateVarName)
        {
            // Decides whether a role uses its own RV connection, then copies service, daemon and
            // network from that role's dedicated connection into varNameBase_SERVICE, _DAEMON and
            // _NETWORK; the returned value is the sum of the write codes.
            using (var bloc = new BlocLog("ConfigurationManagerEx.ReadRV"))
            {
                int anErrCode = 0;

                // Connection name Connection_XTRA_RV_[ConnectionTag]
                var connectionTypeValue = string.Format("Connection_XTRA_RV_{0}", connectionTag);

                // For tag "publisher" on Connection_XTRA_SASS3, the key read is
                // \Connections\Connection_XTRA_SASS3\publisherRV_Connection and the expected value
                // is Connection_XTRA_RV_publisher.
                if (separateVarName != "")
                {
                    var rvConnectionKey = string.Format("\\Connections\\{0}\\{1}RV_Connection", connectionName, connectionTag);
                    var aRFAKeyValue = anRFAFile.GetValue(rvConnectionKey, "String", "#n/a");
                    // A value equal to the expected name sets the flag true and an empty value
                    // sets it false; a missing key ("#n/a") or any other name writes nothing,
                    // which leaves the previous flag unchanged.
                    if (aRFAKeyValue == connectionTypeValue)
                    {
                        anErrCode += SetCurrentConfigDBValue(separateVarName, "true");  // -> separate connection type
                    }
                    else if (aRFAKeyValue == "")
                    {
                        anErrCode += SetCurrentConfigDBValue(separateVarName, "false");  // -> indiscriminate connection type
                    }
                }

                // These three keys are always read from Connection_XTRA_RV_{tag}, not from
                // connectionName, whatever the separate flag became; for publisher they are stored
                // as SASS3_PUBLISH_SERVICE, SASS3_PUBLISH_DAEMON and SASS3_PUBLISH_NETWORK.
                var subObject_Service = string.Format("\\Connections\\{0}\\service", connectionTypeValue);
                var subObject_Daemon = string.Format("\\Connections\\{0}\\daemon", connectionTypeValue);
                var subObject_Network = string.Format("\\Connections\\{0}\\network", connectionTypeValue);

                string aServiceString = anRFAFile.GetValue(subObject_Service, "String", "#n/a");
                if (aServiceString != "#n/a")
                    anErrCode += SetCurrentConfigDBValue(varNameBase + "_SERVICE", aServiceString);

                string aDaemonString = anRFAFile.GetValue(subObject_Daemon, "String", "#n/a");
                if (aDaemonString != "#n/a")
                    anErrCode += SetCurrentConfigDBValue(varNameBase + "_DAEMON", aDaemonString);

                string aNetworkString = anRFAFile.GetValue(subObject_Network, "String", "#n/a");
                if (aNetworkString != "#n/a")
                    anErrCode += SetCurrentConfigDBValue(varNameBase + "_NETWORK", aNetworkString);

                return anErrCode;
            }
        }

        /// <summary>
        /// Gets the full path of the RFA configuration file of the current product
        /// </summary>
        /// <returns>the path, or an empty string if there is no current product</returns>
        protected virtual string GetRFAConfigurationFilePath()
        {
            // The path is the current product's ConfigFolder joined with
            // Filename.RFAConfigurationFile through IPath.
            var product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
            if (product != null)
            {
                return ObjectProvider.GetInstance<IPath>().Combine(product.ProductInfo.Paths.ConfigFolder, Filename.RFAConfigurationFile);
            }
            return string.Empty;
        }

        #region Database
        /// <summary>
        /// Gets the current value of specified name
        /// </summary>
        /// <param name="name">The name</param>
        /// <param name="value">The value to get as out parameter</param>
        /// <param name="defaultvalue">The default value</param>
        /// <returns>0 on success, <0 otherwise (if not found - the value is assigned to the defaultvalue).</returns>
        private int GetCurrentConfigValueFromDB(string name, out string value, string defaultvalue)
        {
            // A name that is absent yields defaultvalue, and the method returns 0 in both cases,
            // so a caller cannot tell a stored value from a defaulted one by the result.
            value = _currentConfigDatabase.ContainsKey(name) ? _currentConfigDatabase[name] : defaultvalue;
            return 0;//no return value
        }
        #endregion

        #region network configuration
        /// <summary>
        /// Load the network configuration from Eikon configuration files and write into current configuration database (i.e Load Network parameters)
        /// </summary>
        /// <returns>0 on success</returns>
        protected virtual int LoadNetworkConfiguration()
        {
            using (var bloc = new BlocLog("ConfigurationManagerEx.LoadNetworkConfiguration"))
            {
                // Products of type Product3X take their proxy values from the registry; every
                // other product, including a null one, goes through the Machine-scope settings
                // below.
                var product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
                var errorCode = 0;

                if (product is Product3X)
                {
                    return LoadNetworkConfigurationFromEikon3x();
                }
                
                var settingProvider = ObjectProvider.GetInstance<ISettingProvider>();
                var variables = ObjectProvider.GetInstance<IParameters>();

                // Read parameters from xml setting.
                // map settings to variable names
                var settingValues = new Dictionary<string, string>
                {
                    {SettingName.RDMC_RDMCSCHEDULER_UPDATE_PROXYPASSWORD, "RUS_ProxyPassword"},
                    {SettingName.RDMC_RDMCSCHEDULER_UPDATE_PROXYUSERNAME, "RUS_ProxyUserName"},
                    {SettingName.RDMC_RDMCSCHEDULER_UPDATE_PROXYSERVER, "RUS_ProxyServer"},
                    {SettingName.EIKON_SSO_CLIENT_URL, "CLIENTSSO_URL"}
                };

                // Each setting is read with an empty default and its variable is set whatever code
                // the read returned; the codes are merged into errorCode through
                // ErrorCode.AddErrorCode.
                foreach (var entry in settingValues)
                {
                    string aValue;
                    int localErrCode = settingProvider.GetValueEx("Machine", entry.Key, out aValue, "");
                    ErrorCode.AddErrorCode(ref errorCode, localErrCode);
                    variables.SetVariableValue(entry.Value, aValue, true);
                }

                return errorCode;
            }
        }

        /// <summary>
        /// Reads three proxy values from the registry key NETWORK_REG_PARAMETERS_E3 and stores each
        /// one found under a RUS_ prefix, so ProxyServer becomes RUS_ProxyServer, the same name the
        /// setting-based path writes. Values that cannot be read are left unset, and the result is
        /// always 0.
        /// </summary>
        protected virtual int LoadNetworkConfigurationFromEikon3x()
        {
            using (var bloc = new BlocLog("ConfigurationManagerEx.LoadNetworkConfigurationFromEikon3x"))
            {
                int anErrCode = 0;
                // read the Proxy matchine from registry.

                string[] ProxyInfo =
                    {
                        "ProxyUserName",
                        "ProxyPassword",
                        "ProxyServer" 
                    };

                var aRegistryTool = ObjectProvider.GetInstance<IRegistryTool>();
                var envVariable = ObjectProvider.GetInstance<IParameters>();

                foreach (var proxyInfo in ProxyInfo)
                {
                    string aValue;
                    if (aRegistryTool.ReadValue(NETWORK_REG_PARAMETERS_E3, proxyInfo, out aValue, false))
                        envVariable.SetVariableValue("RUS_" + proxyInfo, aValue, true);
                }

                return anErrCode;
            }
        }

        #endregion

        #region dacs configuration
        /// <summary>
        /// Load Dacs configuration from Eikon configuration files (i.e. dacs.env) and write into registry (i.e. Load Dacs parameters)
        /// </summary>
        /// <returns>0 on success</returns>
        protected virtual int LoadDacsConfiguration()
        {
            // Runs the permission, username/position, dacs.env and miscellaneous loaders in that
            // order; only the dacs.env result is returned, because the other loaders return
            // nothing.
            using (var bloc = new BlocLog("ConfigurationManagerEx.LoadDacsConfiguration"))
            {
                LoadDacsPermissionConfiguration();
                LoadDacsUsernameAndPosition();
                var result = LoadFromDacsEnvFile();
                LoadDacsMiscConfiguration();

                return result;
            }
        }

        /// <summary>
        /// Reads three LocalOverride settings with their own defaults (the snkd path text, 15000
        /// and False) and stores them under DACS_ variables; the codes returned by the reads are
        /// ignored.
        /// </summary>
        protected virtual void LoadDacsMiscConfiguration()
        {
            string aValue;
            var settingProvider = ObjectProvider.GetInstance<ISettingProvider>();
            var parameters = ObjectProvider.GetInstance<IParameters>();

            // Load Dacs Server Location
            settingProvider.GetValueEx("LocalOverride", SettingName.COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_DACS_DACS_AUTO_SNKD, out aValue, "%RDE_INSTALL_PATH_PROGRAM%\\dacs_snkd.exe");
            parameters.SetVariableValue("DACS_AUTO_SNKD", aValue, true);

            // Load Dacs Time out
            settingProvider.GetValueEx("LocalOverride", SettingName.COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_DACS_DACS_AUTO_TIMEOUT, out aValue, "15000");
            parameters.SetVariableValue("DACS_AUTO_TIMEOUT", aValue, true);

            // Load use of lower case for username and position upon logon
            settingProvider.GetValueEx("LocalOverride", SettingName.COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_DACS_DACS_FORCE_LOWERCASE, out aValue, "False");
            parameters.SetVariableValue("DACS_FORCE_LOWERCASE", aValue, true);
        }

        /// <summary>
        /// Username and position default to an empty string when the LocalOverride settings are
        /// absent, and that empty value is still written.
        /// </summary>
        protected virtual void LoadDacsUsernameAndPosition()
        {
            string aValue;
            var settingProvider = ObjectProvider.GetInstance<ISettingProvider>();
            var parameters = ObjectProvider.GetInstance<IParameters>();

            // Load DACS UserName
            settingProvider.GetValueEx("LocalOverride", SettingName.COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_AUTHENTICATION_STANDARD_USERNAME, out aValue, "");
            parameters.SetVariableValue("DACS_USERNAME", aValue, true);

            // Load DACS Position
            settingProvider.GetValueEx("LocalOverride", SettingName.COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_AUTHENTICATION_STANDARD_POSITION, out aValue, "");
            parameters.SetVariableValue("DACS_POSITION", aValue, true);
        }

        /// <summary>
        /// Returns 0 without reading anything when there is no current product or when
        /// dacs_snkd.exe is missing from the product's BinFolder. It returns -2 when dacs.env is
        /// missing from ConfigFolder, and otherwise the result of ReadFromDacsEnv.
        /// </summary>
        protected virtual int LoadFromDacsEnvFile()
        {
            var result = 0;
            var logger = ObjectProvider.GetInstance<ILogger>();
            var product = ObjectProvider.GetInstance<IProductManager>().GetCurrentProduct();
            if (product == null)
            {
                logger.Trace("Skipping dacs.env configuration");
                return 0;
            }
            var pathTool = ObjectProvider.GetInstance<IPath>();
            var fileTool = ObjectProvider.GetInstance<IFile>();
            // check the snkd from program folder
            var snkdpath = pathTool.Combine(product.ProductInfo.Paths.BinFolder, "dacs_snkd.exe");
            if (!fileTool.Exists(snkdpath))
            {
                //if not dacs client then skip this step
                return result;
            }

            var dacsEnvFilePath = pathTool.Combine(product.ProductInfo.Paths.ConfigFolder, "dacs.env");
            result = fileTool.Exists(dacsEnvFilePath) ? ReadFromDacsEnv(dacsEnvFilePath) : -2;

            return result;
        }

        /// <summary>
        /// Reads the permission mode (default "0") and stores the raw text in DACS_PERMISSIONMODE
        /// only when its parsed number lies in 0..2; the port settings are then loaded with the
        /// parsed mode in every case.
        /// </summary>
        protected virtual void LoadDacsPermissionConfiguration()
        {
            int dacsMode;
            string aValue;
            var settingProvider = ObjectProvider.GetInstance<ISettingProvider>();
            var parameters = ObjectProvider.GetInstance<IParameters>();
            var logger = ObjectProvider.GetInstance<ILogger>();

            // Load DACS Permission Mode
            settingProvider.GetValueEx("LocalOverride", SettingName.COMMON_DACS_MODE_TO_RETRIEVE_PERMISSION, out aValue, "0");
            logger.Trace("COMMON.DACS.MODE_TO_RETRIEVE_PERMISSION={0}", aValue);
            // TryParse sets dacsMode to 0 when the text is not a number, so text such as "abc"
            // counts as mode 0, both in the range check and in LoadDacsPermissionPort.
            Int32.TryParse(aValue, out dacsMode);
            logger.Trace("integer COMMON.DACS.MODE_TO_RETRIEVE_PERMISSION={0}", dacsMode);

            if (dacsMode < 0 || dacsMode > 2)
                logger.Error("Invalid value [{0}] retrieved from COMMON.DACS.MODE_TO_RETRIEVE_PERMISSION", aValue);
            else
                parameters.SetVariableValue("DACS_PERMISSIONMODE", aValue, true);

            // Also called after an out-of-range mode has been logged; with such a mode only a
            // non-empty service list is written and no port variable is set.
            LoadDacsPermissionPort(dacsMode);
        }

        /// <summary>
        /// The permission service list is stored when it is non-empty, and in mode 1 even when
        /// empty. The single port setting goes to DACS_PERMISSIONPROXY_PORT in mode 0 and to
        /// DACS_PERMISSIONSERVICE_PORT in mode 1.
        /// </summary>
        protected virtual void LoadDacsPermissionPort(int dacsMode)
        {
            string aValue;
            var settingProvider = ObjectProvider.GetInstance<ISettingProvider>();
            var parameters = ObjectProvider.GetInstance<IParameters>();

            settingProvider.GetValueEx("LocalOverride", SettingName.COMMON_DACS_PERMISSIONSERVICE, out aValue, "");

            if (aValue != "" || dacsMode == 1) // dedicated mode
            {
                parameters.SetVariableValue("DACS_PERMISSIONSERVICE_SERVICESLIST", aValue, true);
            }

            settingProvider.GetValueEx("LocalOverride", SettingName.COMMON_DACS_PERMISSION_SERVICE_OR_PROXY_PORT, out aValue, "");

            // Mode 2 and any other value have no case, so no port variable is written for them.
            switch (dacsMode)
            {
                case 0: // package mode
                    if (aValue != "")
                        parameters.SetVariableValue("DACS_PERMISSIONPROXY_PORT", aValue, true);
                    break;
                case 1: // dedicated mode
                    if (aValue != "")
                        parameters.SetVariableValue("DACS_PERMISSIONSERVICE_PORT", aValue, true);
                    break;
            }
        }

        /// <summary>
        /// Read dacs.env
        /// </summary>
        /// <param name="dacsEnvFilePath">The dacs.env full path</param>
        /// <returns>0 on success</returns>
        protected virtual int ReadFromDacsEnv(string dacsEnvFilePath)
        {
            // Parses dacs.env and fills DACS_SITEID, DACS_SERVERS and the four RV address
            // variables. It returns -2 when the parser cannot be initialised and 0 otherwise, even
            // when some address parts come back empty.
            using (var bloc = new BlocLog("ConfigurationManagerEx.ReadFromDacsEnv"))
            {
                var anDacsEnvParser = ObjectProvider.CreateInstance<IDacsEnvParser>();

                int anErrCode = anDacsEnvParser.Init(dacsEnvFilePath);
                if (anErrCode != 0)
                    return -2;

                var logger = ObjectProvider.GetInstance<ILogger>();
                var variables = ObjectProvider.GetInstance<IParameters>();

                // Read the content of DACS_RV_PROTO key that contains "Address List" (comma separated):
                //    "USERV List","DaemonID","Network","DaemonID" 
                string aRVAddressListString = anDacsEnvParser.GetKey("DACS_RV_PROTO");

                logger.Trace("DACS_RV_PROTO={0}", aRVAddressListString);

                // Quotes are removed before splitting, so "A","B","C","D" becomes A,B,C,D and
                // splits into four entries.
                aRVAddressListString = aRVAddressListString.Replace("\"", "");

                logger.Trace("DACS_RV_PROTO={0}", aRVAddressListString);

                // Entries are taken by position: index 0 is the USERV list, index 1 the service,
                // index 2 up to the next-to-last the networks, and the last index the daemon; with
                // U,S,N1,N2,D, DACS_NETWORK is N1,N2 and DACS_DAEMON is D.
                string[] aRVAddressList = aRVAddressListString.Split(new char[] { ',' });

                // The highest valid index of the split array: 3 for four entries, 4 for five.
                int aLastEntryIndex = aRVAddressList.GetUpperBound(0); // 3 in example above

                string windowsUsernameFromDacsid = anDacsEnvParser.GetKey("DACS_SITE_ID");
                variables.SetVariableValue("DACS_SITEID", windowsUsernameFromDacsid, true);

                string dacsServers = anDacsEnvParser.GetKey("DACSSERVERS");
                variables.SetVariableValue("DACS_SERVERS", dacsServers, true);

                // Fill the DACS_USERV variable
                string usrv = GetArrayParts(aRVAddressListString, aRVAddressList, aLastEntryIndex, "DACS_USERV",     0,                  0,                  0);
                variables.SetVariableValue("DACS_USERV", usrv, true);

                // Fill the DACS_SERVICE variable
                string service = GetArrayParts(aRVAddressListString, aRVAddressList, aLastEntryIndex, "DACS_SERVICE",  1,                  1,                  1);
                variables.SetVariableValue("DACS_SERVICE", service, true);

                // Fill the DACS_NETWORK variable
                string network = GetArrayParts(aRVAddressListString, aRVAddressList, aLastEntryIndex, "DACS_NETWORK",  2,                  2,                  aLastEntryIndex-1);
                variables.SetVariableValue("DACS_NETWORK", network, true);
                
                // Fill the DACS_DAEMON variable
                string daemon = GetArrayParts(aRVAddressListString, aRVAddressList, aLastEntryIndex, "DACS_DAEMON",  3,                aLastEntryIndex,    aLastEntryIndex);
                // With only three entries U,S,N (last 2), the network range 2..1 is rejected and
                // the daemon index 2 falls below its minimum of 3, so both variables are set to
                // empty strings after a warning.
                variables.SetVariableValue("DACS_DAEMON", daemon, true);

                return 0;
            }
        }

        /// <summary>
        /// Joins splitted[fromIndex..toIndex] with commas after checking the range. An empty string
        /// is returned with a warning when toIndex is past last, toIndex is before fromIndex,
        /// fromIndex is negative, or fromIndex is below min.
        /// </summary>
        protected virtual string GetArrayParts(string full, string[] splitted,int last, string name, int min, int fromIndex, int toIndex)
        {
            var logger = ObjectProvider.GetInstance<ILogger>();
            if (toIndex > last || toIndex < fromIndex || fromIndex < 0)
            {
                logger.Warning("Could not get parameter {0} (# {1}..{2}) from [{3}]", name, fromIndex, toIndex, full);
                return "";
            }
            // min lets a caller that starts from a computed index require that it is no lower than
            // a fixed position, as the daemon lookup does with the last index and a minimum of 3.
            if (fromIndex < min)
            {
                logger.Warning("Could not get parameter {0} (# {1}..{2}) from [{3}] : Not enough data", name, fromIndex, toIndex, full);
                return "";
            }
            string result = "";
            for (int i = fromIndex; i <= toIndex; i++)
            {
                if (result !="")
                    result += ",";
                result += splitted[i];
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Reads seven LocalOverride settings, each with an empty default, into DBU_ and IDN_
        /// variables. Each variable is set whatever the read returned, and the read codes are
        /// merged into errorCode through ErrorCode.AddErrorCode.
        /// </summary>
        protected virtual int LoadDBUConfiguration()
        {
            using (var bloc = new BlocLog("ConfigurationManagerEx.LoadDBUConfiguration"))
            {
                string aValue;
                int errorCode = 0;

                var settingProvider = ObjectProvider.GetInstance<ISettingProvider>();
                var parameters = ObjectProvider.GetInstance<IParameters>();
								
                // map settings to variable names
                var settingValues = new Dictionary<string, string>
                {
                    { SettingName.TIMESERIES_TSI_DBU_CONNECTIONS_DBU_RNET_HOST_NAME, "DBU_HOSTNAME" },
                    { SettingName.TIMESERIES_TSI_DBU_CONNECTIONS_DBU_RNET_HOST_NAME_2, "DBU_FAILOVER" },
                    { SettingName.TIMESERIES_TSI_DBU_CONNECTIONS_DBU_RNET_SERVICE_NAME, "DBU_PORT" },
                    { SettingName.TIMESERIES_TSI_DBU_CONNECTIONS_DBU_RNET_CLIENT_ID, "DBU_CLIENTID" },
                    { SettingName.TIMESERIES_TSI_DBU_CONNECTIONS_DBU_MERGE_INFO_NUM_SOURCES, "DBU_NUMSOURCES" },
                    { SettingName.TIMESERIES_TSI_DBU_CONNECTIONS_DBU_MERGE_INFO_SOURCE_ID_START, "DBU_SOURCEIDSTART" },
                    { SettingName.TIMESERIES_TSI_TSI_FEEDS_IDN_SOURCE_NAME, "IDN_FEEDNAME" }
                };

                foreach (var entry in settingValues)
                {
                    int localErrCode = settingProvider.GetValueEx("LocalOverride", entry.Key, out aValue, "");
                    ErrorCode.AddErrorCode(ref errorCode, localErrCode);
                    parameters.SetVariableValue(entry.Value, aValue, true);
                }
                
				return errorCode;
            }
        }
    }
}
