/*
 * Copies installer parameters into the settings stores and into two configuration files. The DBU
 * and network values go straight from IParameters to ISettingProvider. Feeds are merged into two
 * XML alias lists. DACS values go to settings and, when dacs_snkd.exe is present, to dacs.env. RFA
 * session and entitlement values are written into the RFA configuration file. Each method fetches
 * its services from ObjectProvider on every call and reports its outcome as a RETVAL code cast to
 * int. ConfigureFeeds and ConfigureDACS run their check methods first, so a parameter can be
 * corrected or reported before it is copied.
 */
using System;
using System.IO;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Configuration
{
    /// <summary>
    /// mf_config_dtp.6.x ProcessDBU functions refactored
    /// </summary>
    internal partial class ConfigurationManagerEx
    {

        #region configure dbu_api

        /// <summary>
        /// Configures the DBU settings
        /// </summary>
        /// <returns></returns>
        protected virtual int ConfigureDBU()
        {
            // Copies seven parameters one to one into the LocalOverride store. No value is
            // validated or defaulted here, so whatever GetValue returns is written as is, and the
            // method returns OK in every case.
            using (var l = new BlocLog("ConfigurationManagerEx.ConfigureDBU"))
            {
                var parameters = ObjectProvider.GetInstance<IParameters>();
                var sp = ObjectProvider.GetInstance<ISettingProvider>();

                var dbuHostname = parameters.GetValue("DBU_HOSTNAME");
                sp.SetValue(Constants.Store.LocalOverride, Constants.SettingName.TIMESERIES_TSI_DBU_CONNECTIONS_DBU_RNET_HOST_NAME, dbuHostname);

                var dbuFailover = parameters.GetValue("DBU_FAILOVER");
                sp.SetValue(Constants.Store.LocalOverride, Constants.SettingName.TIMESERIES_TSI_DBU_CONNECTIONS_DBU_RNET_HOST_NAME_2, dbuFailover);
                
                var dbuPort = parameters.GetValue("DBU_PORT");
                // The DBU port parameter is stored under the RNET service-name setting; there is
                // no separate port setting in this method.
                sp.SetValue(Constants.Store.LocalOverride, Constants.SettingName.TIMESERIES_TSI_DBU_CONNECTIONS_DBU_RNET_SERVICE_NAME, dbuPort);

                var dbuClientId = parameters.GetValue("DBU_CLIENTID");
                sp.SetValue(Constants.Store.LocalOverride, Constants.SettingName.TIMESERIES_TSI_DBU_CONNECTIONS_DBU_RNET_CLIENT_ID, dbuClientId);

                var dbuNumSources = parameters.GetValue("DBU_NUMSOURCES");
                sp.SetValue(Constants.Store.LocalOverride, Constants.SettingName.TIMESERIES_TSI_DBU_CONNECTIONS_DBU_MERGE_INFO_NUM_SOURCES, dbuNumSources);

                var dbuSourceIdStart = parameters.GetValue("DBU_SOURCEIDSTART");
                sp.SetValue(Constants.Store.LocalOverride, Constants.SettingName.TIMESERIES_TSI_DBU_CONNECTIONS_DBU_MERGE_INFO_SOURCE_ID_START, dbuSourceIdStart);
                
                // ConfigureFeeds also writes IDN_FEEDNAME, under a different setting, and
                // ConfigureRFA uses it as a service path. Both settings therefore receive the same
                // parameter.
                var idnFeedName = parameters.GetValue("IDN_FEEDNAME");
                sp.SetValue(Constants.Store.LocalOverride, Constants.SettingName.TIMESERIES_TSI_TSI_FEEDS_IDN_SOURCE_NAME, idnFeedName);

                return (int)RETVAL.OK;
            }
        }

        #endregion
        #region configure network_api

        /// <summary>
        /// Configure network settings
        /// </summary>
        /// <returns></returns>
        protected virtual int ConfigureNetwork()
        {
            // The proxy and client SSO values go to the Machine store rather than LocalOverride,
            // so these four settings land in a different scope from the DBU ones. The method
            // always returns OK.
            using (var l = new BlocLog("ConfigurationManagerEx.ConfigureFeeds"))
            {
                var parameters = ObjectProvider.GetInstance<IParameters>();
                var sp = ObjectProvider.GetInstance<ISettingProvider>();

                // Each read passes an empty default, so a missing proxy parameter is written to
                // its machine setting as an empty string.
                var proxy_pw   = parameters.GetValue("RUS_ProxyPassword", "");
                var proxy_user = parameters.GetValue("RUS_ProxyUserName", "");
                var proxy_serv = parameters.GetValue("RUS_ProxyServer", "");

                sp.SetValue(Constants.Store.Machine, Constants.SettingName.RDMC_RDMCSCHEDULER_UPDATE_PROXYPASSWORD  , proxy_pw);
                sp.SetValue(Constants.Store.Machine, Constants.SettingName.RDMC_RDMCSCHEDULER_UPDATE_PROXYUSERNAME  , proxy_user);
                sp.SetValue(Constants.Store.Machine, Constants.SettingName.RDMC_RDMCSCHEDULER_UPDATE_PROXYSERVER    , proxy_serv);

                var clientSsoUrl = parameters.GetValue("CLIENTSSO_URL", ""); // might be empty for some products.
                sp.SetValue(Constants.Store.Machine, Constants.SettingName.EIKON_SSO_CLIENT_URL, clientSsoUrl);

                return (int)RETVAL.OK;
            }
        }

        #endregion
        #region configure feeds

        /// <summary>
        /// Configure IDN and one-shot feeds
        /// </summary>
        /// <returns></returns>
        protected virtual int ConfigureFeeds()
        {
            // Each built-in feed has one keyletter parameter and one alias parameter. The pair
            // becomes a feed entry only when both values are non-empty.
            string a_idn_feedName_s;
            string a_idn_keyletter_s;
            string a_idn_alias_s;
            string a_platform_keyletter_s;
            string a_platform_alias_s;
            string a_gfi_keyletter_s;
            string a_gfi_alias_s;
            string a_remate_keyletter_s;
            string a_remate_alias_s;
            string a_remvar_keyletter_s;
            string a_remvar_alias_s;
            string a_hill_keyletter_s;
            string a_hill_alias_s;
            string a_sif_keyletter_s;
            string a_sif_alias_s;
            string a_icap_keyletter_s;
            string a_icap_alias_s;
            string a_sun_keyletter_s;
            string a_sun_alias_s;
            string a_res;
            bool a_extendedKeyletters_b;
            System.Xml.XmlNode eNode;
            // Each inner list is one feed holding three strings in fixed order: real service name
            // at index 0, keyletter at index 1 and alias at index 2. The loops below index these
            // positions directly, and nFeeds tracks feedNames.Count.
            System.Collections.Generic.List<System.Collections.Generic.List<string>> feedNames = new System.Collections.Generic.List<System.Collections.Generic.List<string>>();
            int nFeeds = 0;

            using (var l = new BlocLog("ConfigurationManagerEx.ConfigureFeeds"))
            {
                // This runs first with force set, so an IDN_KEYLETTER or IDN_ALIAS value that
                // differs from the expected one is overwritten before the reads below. Moving the
                // call after those reads would put the unchecked values into the alias lists.
                CheckIDNKeyLetterAndALias(true);

                var parameters = ObjectProvider.GetInstance<IParameters>();
                var log = ObjectProvider.GetInstance<ILogger>();

                // Read default settings

                a_idn_feedName_s = parameters.GetValue("IDN_FEEDNAME");
                a_idn_keyletter_s = parameters.GetValue("IDN_KEYLETTER");
                a_idn_alias_s = parameters.GetValue("IDN_ALIAS");
                a_platform_keyletter_s = parameters.GetValue("PLATFORM_KEYLETTER");
                a_platform_alias_s = parameters.GetValue("PLATFORM_ALIAS");
                a_gfi_keyletter_s = parameters.GetValue("GFI_KEYLETTER");
                a_gfi_alias_s = parameters.GetValue("GFI_ALIAS");
                a_remate_keyletter_s = parameters.GetValue("REMATE_KEYLETTER");
                a_remate_alias_s = parameters.GetValue("REMATE_ALIAS");
                a_remvar_keyletter_s = parameters.GetValue("REMVAR_KEYLETTER");
                a_remvar_alias_s = parameters.GetValue("REMVAR_ALIAS");
                a_hill_keyletter_s = parameters.GetValue("HILL_KEYLETTER");
                a_hill_alias_s = parameters.GetValue("HILL_ALIAS");
                a_sif_keyletter_s = parameters.GetValue("SIF_KEYLETTER");
                a_sif_alias_s = parameters.GetValue("SIF_ALIAS");
                a_icap_keyletter_s = parameters.GetValue("ICAP_KEYLETTER");
                a_icap_alias_s = parameters.GetValue("ICAP_ALIAS");
                a_sun_keyletter_s = parameters.GetValue("SUN_KEYLETTER");
                a_sun_alias_s = parameters.GetValue("SUN_ALIAS");
                // The value is normalized to the FALSE or TRUE spelling. Only an exact "TRUE"
                // turns on case-sensitive keyletter matching, and the same string is later stored
                // in the EFFIXEXTKEY setting.
                a_res = parameters.GetValue("EXTENDED_KEYLETTERS").GetNotLocalizedBooleanValue("FALSE", "TRUE");
                a_extendedKeyletters_b = a_res == "TRUE";

                // Without a FEEDNAMES XML document the method returns OK before building any list.
                // On that path neither alias setting is written, nor EFFIXEXTKEY, nor the IDN feed
                // name setting.
                System.Xml.XmlDocument feedNameDocNode = parameters.GetValueXML("FEEDNAMES", null);

                if (feedNameDocNode == null)
                {
                    log.Information("No feed name configuration available.");
                    return (int)RETVAL.OK;
                }

                // XPath selects the feed elements under a feeds root. A document with a different
                // root gives an empty node list, so only the built-in feeds end up in the output.
                System.Xml.XmlNodeList nodeList = feedNameDocNode.SelectNodes("/feeds/feed");
                if (nodeList == null)
                    return (int)RETVAL.OK;

                // Merge default values and input values

                feedNames = new System.Collections.Generic.List<System.Collections.Generic.List<string>>
                {
                    new System.Collections.Generic.List<string>()
                };

                // The IDN feed always occupies entry 0, even when its name, keyletter or alias is
                // empty, and later custom feeds are checked against it.
                feedNames[0].Add(a_idn_feedName_s);
                feedNames[0].Add(a_idn_keyletter_s);
                feedNames[0].Add(a_idn_alias_s);
                nFeeds = 1;

                // The built-in feeds take their real service names from the class constants. The
                // order of these blocks fixes their order in both alias lists.
                if (a_platform_keyletter_s != "" &&
                    a_platform_alias_s != "")
                {
                    feedNames.Add(new System.Collections.Generic.List<string>());
                    feedNames[nFeeds].Add(TULLET_REALSERVICE);
                    feedNames[nFeeds].Add(a_platform_keyletter_s);
                    feedNames[nFeeds].Add(a_platform_alias_s);
                    nFeeds++;
                }

                if (a_gfi_keyletter_s != "" &&
                    a_gfi_alias_s != "")
                {
                    feedNames.Add(new System.Collections.Generic.List<string>());
                    feedNames[nFeeds].Add(GFI_REALSERVICE);
                    feedNames[nFeeds].Add(a_gfi_keyletter_s);
                    feedNames[nFeeds].Add(a_gfi_alias_s);
                    nFeeds++;
                }

                if (a_remate_keyletter_s != "" &&
                    a_remate_alias_s != "")
                {
                    feedNames.Add(new System.Collections.Generic.List<string>());
                    feedNames[nFeeds].Add(REMATE_REALSERVICE);
                    feedNames[nFeeds].Add(a_remate_keyletter_s);
                    feedNames[nFeeds].Add(a_remate_alias_s);
                    nFeeds++;
                }

                if (a_remvar_keyletter_s != "" &&
                    a_remvar_alias_s != "")
                {
                    feedNames.Add(new System.Collections.Generic.List<string>());
                    feedNames[nFeeds].Add(REMVAR_REALSERVICE);
                    feedNames[nFeeds].Add(a_remvar_keyletter_s);
                    feedNames[nFeeds].Add(a_remvar_alias_s);
                    nFeeds++;
                }

                if (a_hill_keyletter_s != "" &&
                    a_hill_alias_s != "")
                {
                    feedNames.Add(new System.Collections.Generic.List<string>());
                    feedNames[nFeeds].Add(HILL_REALSERVICE);
                    feedNames[nFeeds].Add(a_hill_keyletter_s);
                    feedNames[nFeeds].Add(a_hill_alias_s);
                    nFeeds++;
                }

                if (a_sif_keyletter_s != "" &&
                    a_sif_alias_s != "")
                {
                    feedNames.Add(new System.Collections.Generic.List<string>());
                    feedNames[nFeeds].Add(SIF_REALSERVICE);
                    feedNames[nFeeds].Add(a_sif_keyletter_s);
                    feedNames[nFeeds].Add(a_sif_alias_s);
                    nFeeds++;
                }

                if (a_icap_keyletter_s != "" &&
                    a_icap_alias_s != "")
                {
                    feedNames.Add(new System.Collections.Generic.List<string>());
                    feedNames[nFeeds].Add(ICAP_REALSERVICE);
                    feedNames[nFeeds].Add(a_icap_keyletter_s);
                    feedNames[nFeeds].Add(a_icap_alias_s);
                    nFeeds++;
                }

                if (a_sun_keyletter_s != "" &&
                    a_sun_alias_s != "")
                {
                    feedNames.Add(new System.Collections.Generic.List<string>());
                    feedNames[nFeeds].Add(SUN_REALSERVICE);
                    feedNames[nFeeds].Add(a_sun_keyletter_s);
                    feedNames[nFeeds].Add(a_sun_alias_s);
                    nFeeds++;
                }


                // Custom feeds from the XML are appended after the built-in ones in document
                // order. When entries clash, the earlier one is kept.
                for (int index = 0; index < nodeList.Count; index++)
                {
                    eNode = nodeList[index];
                    bool fFound = false;

                    string realService;

                    string keyLetter;
                    string alias;
                    // A missing child element yields the empty default, which makes the entry get
                    // skipped below.
                    realService = Utilities.XmlUtilities.GetNodeChildText(eNode, "feedname", "");
                    keyLetter = Utilities.XmlUtilities.GetNodeChildText(eNode, "keyletter", "");
                    alias = Utilities.XmlUtilities.GetNodeChildText(eNode, "alias", "");

                    // Is it a duplicated real services ?

                    for (int j = 0; j < nFeeds - 1; j++)
                    {
                        // The real service name is compared case-insensitively against the first
                        // nFeeds - 1 entries. For example, "abc" matches a stored "ABC".
                        if (string.Compare(feedNames[j][0], realService, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            fFound = true;
                            break;
                        }
                    }

                    // An entry is dropped when its real service was found or when any of its three
                    // fields is empty. Nothing is logged for skipped entries.
                    if (fFound
                        || realService == string.Empty
                        || keyLetter == string.Empty
                        || alias == string.Empty)
                        continue;

                    // Is it a duplicated keyletter or an alias already used ?

                    bool fFoundKeyLetter = false;
                    bool fFoundAlias = false;
                    for (int j = 0; j < nFeeds; j++)
                    {
                        // With extended keyletters on, keyletters compare case-sensitively, so "a"
                        // and "A" can both be used. With the flag off they count as the same
                        // keyletter and the second is rejected. Aliases always compare
                        // case-insensitively.
                        if (a_extendedKeyletters_b)
                        {
                            if (feedNames[j][1] == keyLetter)
                                fFoundKeyLetter = true;
                        }
                        else
                        {
                            if (string.Compare(feedNames[j][1], keyLetter, StringComparison.OrdinalIgnoreCase) == 0)
                                fFoundKeyLetter = true;
                        }

                        if (string.Compare(feedNames[j][2], alias, StringComparison.OrdinalIgnoreCase) == 0)
                            fFoundAlias = true;

                        // The scan stops at the first clash; a keyletter clash or an alias clash
                        // alone is enough to reject the entry.
                        if (fFoundKeyLetter || fFoundAlias)
                            break;
                    }

                    // Only an entry whose keyletter and alias are both unused is appended. This
                    // keeps keyletters and aliases unique across the list under the matching rules
                    // above.
                    if (!fFoundKeyLetter && !fFoundAlias)
                    {
                        feedNames.Add(new System.Collections.Generic.List<string>());
                        feedNames[nFeeds].Add(realService);
                        feedNames[nFeeds].Add(keyLetter);
                        feedNames[nFeeds].Add(alias);
                        nFeeds++;
                    }
                }

                // Two parallel fragments are built from the same list. For a feed with service
                // SVC, keyletter K and alias AL, the first gains an ALIAS element with name K and
                // realservice SVC, and the second gains one with name AL and realservice SVC.
                var sBuffRS = string.Empty;
                var sBuffAlias = string.Empty;
                for (int i = 0; i < nFeeds; i++)
                {
                    string feedName = feedNames[i][0];
                    string feedKeyLetter = feedNames[i][1];
                    string feedAlias = feedNames[i][2];

                    // SecurityElement.Escape replaces XML special characters, including the single
                    // quote. A value containing an apostrophe or an ampersand therefore still
                    // yields well-formed single-quoted attributes.
                    feedName = System.Security.SecurityElement.Escape(feedName);
                    feedKeyLetter = System.Security.SecurityElement.Escape(feedKeyLetter);
                    feedAlias = System.Security.SecurityElement.Escape(feedAlias);

                    sBuffRS += "<ALIAS name='" + feedKeyLetter
                               + "' realservice='" + feedName
                               + "'/>" + Environment.NewLine;

                    sBuffAlias += "<ALIAS name='" + feedAlias
                                  + "' realservice='" + feedName
                                  + "'/>" + Environment.NewLine;
                }

                // The keyletter list goes to KOBRA_ALIASES and the alias list to
                // POWERLINK_ALIASES. Each is wrapped in an ALIASES root element with a newline
                // after the opening tag.
                var sp = ObjectProvider.GetInstance<ISettingProvider>();
                sp.SetValue(Constants.Store.LocalOverride, KOBRA_ALIASES,
                    "<ALIASES>" + Environment.NewLine + sBuffRS + "</ALIASES>");
                sp.SetValue(Constants.Store.LocalOverride, POWERLINK_ALIASES,
                    "<ALIASES>" + Environment.NewLine + sBuffAlias + "</ALIASES>");

                // The normalized EXTENDED_KEYLETTERS string and the IDN feed name are stored only
                // when the feed lists were built.
                sp.SetValue(Constants.Store.LocalOverride, Constants.SettingName.KOBRA_KERNEL_ENVIRONMENTS_EFFIXEXTKEY, a_res);
                sp.SetValue(Constants.Store.LocalOverride, Constants.SettingName.COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_SERVICES_IDNFEEDNAME, a_idn_feedName_s);

                return (int)RETVAL.OK;
            }
        }

        /// <summary>
        /// Check the default value for IDN, retail and speed guide
        /// </summary>
        /// <param name="force"></param>
        protected virtual void CheckIDNKeyLetterAndALias(bool force)
        {
            // The IDN keyletter and alias parameters are compared with fixed expected values, and
            // each mismatch is logged as a warning. When force is true the parameter is also set
            // to the expected value through SetVariableValue, with its third argument passed as
            // true.
            ILogger logger = ObjectProvider.GetInstance<ILogger>();
            IParameters parameters = ObjectProvider.GetInstance<IParameters>();

            logger.Trace("Checking IDN keyletter and alias");

            string current = parameters.GetValue("IDN_KEYLETTER");
            // The expected keyletter is hard-coded here, while the expected alias comes from the
            // DEFAULT_IDN_ALIAS constant.
            string expected = "Q";
            if (current != expected)
            {
                logger.Warning("IDN_KEYLETTER value (" + current + ") is supposed to be \"" + expected + "\"!");
                // With force false the method only warns and leaves the parameter as it is.
                if (force)
                    parameters.SetVariableValue("IDN_KEYLETTER", expected, true);
            }

            current = parameters.GetValue("IDN_ALIAS");
            expected = DEFAULT_IDN_ALIAS;
            if (current != expected)
            {
                logger.Warning("IDN_ALIAS value (" + current + ") is supposed to be \"" + expected + "\"!");
                if (force)
                    parameters.SetVariableValue("IDN_ALIAS", expected, true);
            }
        }

        #endregion

        #region configure dacs_api
        /// <summary>
        /// Write settings exclusive to DACS 7.x
        /// </summary>
        /// <returns></returns>
        protected virtual int ConfigureDACS()
        {
            // The steps run in this order: report changed DACS parameters, write the permission
            // mode and related settings, update dacs.env when dacs_snkd.exe is present, then write
            // the remaining DACS settings. The return value reflects only the dacs.env step.
            using (var l = new BlocLog("ConfigurationManagerEx.ConfigureDACS"))
            {
                CheckDacsDaemonSettings();

                var permissionModeValue = -1L;
                var paramsMgr = ObjectProvider.GetInstance<IParameters>();

                //Parse DACS_PERMISSIONMODE for its current value
                try
                {
                    // Any parse failure, including a missing or non-numeric value, leaves the -1
                    // sentinel, which the range check below treats as invalid.
                    permissionModeValue = long.Parse(paramsMgr.GetValue("DACS_PERMISSIONMODE"));
                }
                catch (Exception) { } //swallow

                var logger = ObjectProvider.GetInstance<ILogger>();

                //Validity of value is not guaranteed.
                if (permissionModeValue < (int)Enums.DacsPermissionMode.UseDacsPermissionServiceViaPermissionProxy || permissionModeValue > (int)Enums.DacsPermissionMode.UseDacsDaemon)
                {
                    // A value below the proxy mode or above the daemon mode, such as the -1 left
                    // by a failed parse, is logged and replaced by the proxy mode. Every setting
                    // written below therefore sees a mode inside that range.
                    logger.Error("Invalid value [" + permissionModeValue + "] found for DACS_PERMISSIONMODE");

                    //Might not be best behavior, but it's the default mode
                    permissionModeValue = (long)Enums.DacsPermissionMode.UseDacsPermissionServiceViaPermissionProxy;
                }

                // The mode is written with the invariant culture, so it is plain digits whatever
                // the machine locale.
                var settingsMgr = ObjectProvider.GetInstance<ISettingProvider>();

                //Writes PermissionMode regardless of ExpertInstaller's success
                settingsMgr.SetValue(Constants.Store.LocalOverride, Constants.SettingName.COMMON_DACS_MODE_TO_RETRIEVE_PERMISSION,
                    permissionModeValue.ToString(System.Globalization.CultureInfo.InvariantCulture));

                settingsMgr.SetValue(Constants.Store.LocalOverride, Constants.SettingName.COMMON_DACS_PERMISSIONSERVICE,    // may no longer be necessary with ExSettingsChecker
                    paramsMgr.GetValue("DACS_PERMISSIONSERVICE_SERVICESLIST"));

                // Only the two service-based modes carry a port: proxy mode reads the proxy port
                // and network mode reads the permission service port. Any other mode, such as the
                // daemon mode, yields an empty string, and the check below then leaves the port
                // setting unwritten.
                var portValue = permissionModeValue switch
                {
                    (int)Enums.DacsPermissionMode.UseDacsPermissionServiceViaPermissionProxy => paramsMgr.GetValue(Constants.Parameter.DACS_PERMISSIONPROXY_PORT),
                    (int)Enums.DacsPermissionMode.UseDacsPermissionServiceViaNetwork        => paramsMgr.GetValue(Constants.Parameter.DACS_PERMISSIONSERVICE_PORT),
                    _ => string.Empty,
                };

                // A blank or whitespace port is not written, so the port setting is not updated on
                // this call.
                if (!string.IsNullOrWhiteSpace(portValue))
                    settingsMgr.SetValue(Constants.Store.LocalOverride, Constants.SettingName.COMMON_DACS_PERMISSION_SERVICE_OR_PROXY_PORT, portValue);

                settingsMgr.SetValue(Constants.Store.LocalOverride, Constants.SettingName.COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_AUTHENTICATION_STANDARD_USERNAME,
                    paramsMgr.GetValue(Constants.Parameter.DACS_USERNAME));

                settingsMgr.SetValue(Constants.Store.LocalOverride, Constants.SettingName.COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_AUTHENTICATION_STANDARD_POSITION,
                    paramsMgr.GetValue(Constants.Parameter.DACS_POSITION));

                int retVal;
                // dacs.env is updated only when dacs_snkd.exe exists in the product's bin folder.
                // If the executable exists but dacs.env cannot be found, the result is
                // FILE_NOT_SAVED; otherwise it is whatever WriteToDacsEnv returns. Without the
                // executable the step is skipped and counts as OK.
                if (this.FindDacsSnkd("#n/a"))
                {
                    var path = this.FindDacsEnv();
                    retVal = string.IsNullOrWhiteSpace(path)
                        ? (int)RETVAL.FILE_NOT_SAVED
                        : WriteToDacsEnv(path);
                }
                else
                {
                    logger.Trace("Skipping dacs.env configuration");
                    retVal = (int)RETVAL.OK;
                }

                // This and the following settings are written whatever retVal holds, so a failed
                // dacs.env update does not stop them.
                settingsMgr.SetValue(Constants.Store.LocalOverride, Constants.SettingName.COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_DACS_DACSENVFILE,
                    "%RDE_INSTALL_PATH_CONFIG%" + Path.DirectorySeparatorChar + "dacs.env");    // final use unknown

                var autoSnkdValue = paramsMgr.GetValue(Constants.Parameter.DACS_AUTO_SNKD);
                settingsMgr.SetValue(Constants.Store.LocalOverride, Constants.SettingName.COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_DACS_DACS_AUTO_SNKD, autoSnkdValue);   // final use unknown

                settingsMgr.SetValue(Constants.Store.LocalOverride, Constants.SettingName.COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_DACS_DACS_AUTO_TIMEOUT,
                    paramsMgr.GetValue(Constants.Parameter.DACS_AUTO_TIMEOUT));

                // The force-lowercase flag is normalized with the False and True spellings, unlike
                // the FALSE and TRUE spellings used for the feed and dacs.env values.
                settingsMgr.SetValue(Constants.Store.LocalOverride, Constants.SettingName.COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_DACS_DACS_FORCE_LOWERCASE,
                    paramsMgr.GetValue(Constants.Parameter.DACS_FORCE_LOWERCASE).GetNotLocalizedBooleanValue("False", "True"));

                return retVal;
            }
        }

        private static int WriteToDacsEnv(string dacsEnvFilePath)
        {
            // A new parser instance is created per call; it loads the file, sets three keys and
            // saves. A non-zero Init result stops before any key is set and maps to
            // FILE_NOT_SAVED, while the Save result is returned unchanged.
            using (var l = new BlocLog("ConfigurationManagerEx.WriteToDacsEnv(" + dacsEnvFilePath + ")"))
            {
                var dacsEnvParser = ObjectProvider.CreateInstance<Utilities.IDacsEnvParser>();
                var result = dacsEnvParser.Init(dacsEnvFilePath);

                if (result != 0)
                    return (int)RETVAL.FILE_NOT_SAVED;

                var parameters = ObjectProvider.GetInstance<IParameters>();

                var siteIdValue = parameters.GetValue("DACS_SITEID");
                dacsEnvParser.SetKey("DACS_SITE_ID", siteIdValue);

                var serversValue = parameters.GetValue(Constants.Parameter.DACS_SERVERS);
                dacsEnvParser.SetKey("DACSSERVERS", serversValue);

                // following logic was hand-ported, with adaptation, from return_method() of ProcessDACS()
                var rvProtoString = parameters.GetValue("DACS_USERV").GetNotLocalizedBooleanValue("FALSE", "TRUE");
                // DACS_RV_PROTO joins four fields with commas in fixed order: the normalized
                // DACS_USERV flag, then DACS_SERVICE, DACS_NETWORK and DACS_DAEMON. With the
                // values TRUE, S, N and D it becomes "TRUE,S,N,D", and an empty value still keeps
                // its comma position.
                rvProtoString += "," + parameters.GetValue("DACS_SERVICE");
                rvProtoString += "," + parameters.GetValue("DACS_NETWORK");
                rvProtoString += "," + parameters.GetValue("DACS_DAEMON");
                dacsEnvParser.SetKey("DACS_RV_PROTO", rvProtoString);

                result = dacsEnvParser.Save();

                return result;
            }
        }

        /// <summary>
        /// Look for dacs.env
        /// </summary>
        /// <param name="inputConfigFolder"></param>
        /// <returns></returns>
        protected virtual string FindDacsEnv(string inputConfigFolder = "#n/a")
        {
            // The "#n/a" default means no folder was supplied, so the current Product4X's config
            // folder is used instead. With that default and no such product the method returns an
            // empty string without checking any file. An explicit folder is used even when no
            // product is loaded.
            var many = ObjectProvider.GetInstance<Controller.IProductManager>();
            var currentProduct = many.GetCurrentProduct() as Data.Product.Product4X;

            if (inputConfigFolder == "#n/a" && currentProduct == null)
                return string.Empty;

            var pathMgr = ObjectProvider.GetInstance<IPath>();
            var result = pathMgr.Combine((inputConfigFolder == "#n/a" && currentProduct != null
                            ? currentProduct.ProductInfo.Paths.ConfigFolder
                            : inputConfigFolder), "dacs.env");

            var fileMgr = ObjectProvider.GetInstance<IFile>();

            // following logic hand-ported from return_env(), short 'p' version, info.paths.ConfigFolder assumed to be what 'p' was
            if (fileMgr.Exists(result))
                return result;

            // A missing file is reported through the UI object when one is registered. Callers see
            // it as an empty string, which ConfigureDACS turns into FILE_NOT_SAVED.
            var uiMgr = ObjectProvider.GetInstance<UI.IUIObject>();

            uiMgr?.Error("dacs.env not found in Config folder");

            return string.Empty;
        }

        /// <summary>
        /// Look for dacs permission request client
        /// </summary>
        /// <param name="inputProgramFolder"></param>
        /// <returns></returns>
        protected virtual bool FindDacsSnkd(string inputProgramFolder = "#n/a")
        {
            // Unlike FindDacsEnv, this looks in the bin folder from Info.Paths. With the "#n/a"
            // default and no Product4X it combines an empty folder with the file name instead of
            // returning early.
            var pathMgr = ObjectProvider.GetInstance<IPath>();
            var fileMgr = ObjectProvider.GetInstance<IFile>();
            var logMgr = ObjectProvider.GetInstance<ILogger>();

            var many = ObjectProvider.GetInstance<Controller.IProductManager>();
            var currentProduct = many.GetCurrentProduct() as Data.Product.Product4X;
            var outputPath = currentProduct != null
                ? currentProduct.Info.Paths.BinFolder
                : string.Empty;
            var result = pathMgr.Combine((inputProgramFolder == "#n/a" ? outputPath : inputProgramFolder), "dacs_snkd.exe");

            if (fileMgr.Exists(result))
            {
                logMgr.Trace("dacs_snkd.exe found in target folder {0}. Probably fresh install.", result);
                return true;
            }
            else
            {
                logMgr.Trace("dacs_snkd.exe not found in Program folder");
                return false;
            }
        }

        /// <summary>
        /// Checks whether the DACS daemon client (application that sends requests to the DACS daemon) is... Or not.
        /// </summary>
        protected virtual void CheckDacsDaemonSettings()
        {
            // The method runs only in the CMLF deployment mode; in any other mode it returns
            // before reading anything else.
            IParameters parameters = ObjectProvider.GetInstance<IParameters>();
            if (parameters.GetValue("DEPLOYMENT_MODE") != "CMLF")
                return;

            long permissionSettingMode = -1L;
            try
            {
                // A parse failure leaves -1. The mode only affects the trace message below, and
                // the checks continue whichever mode is set.
                permissionSettingMode = long.Parse(parameters.GetValue("DACS_PERMISSIONMODE"));
            }
            catch
            {

            }

            var log = ObjectProvider.GetInstance<Log.ILogger>();
            if (permissionSettingMode != (long)Enums.DacsPermissionMode.UseDacsDaemon)
            {
                log.Trace("CheckDacsDaemonSettings: Not using dacs daemon.");
            }

            string msgSets = string.Empty;
            bool dirtyDacsEnv = false;
            bool dirtyUservSettings = false;

            // The dacs.env group holds the same six parameters that WriteToDacsEnv reads when
            // writing dacs.env. A dirty variable in this group sets dirtyDacsEnv.
            var dacsGroup = 
                new string[] {
                    Constants.Parameter.DACS_SITEID, 
                    Constants.Parameter.DACS_SERVERS, 
                    Constants.Parameter.DACS_USERV, 
                    Constants.Parameter.DACS_SERVICE, 
                    Constants.Parameter.DACS_NETWORK, 
                    Constants.Parameter.DACS_DAEMON
                };

            string varName;
            Variable varObj;
            string msg;

            var msgMgr = ObjectProvider.GetInstance<Controller.IMessagesManager>();

            foreach (var varName_ in dacsGroup)
            {
                varName = varName_;
                varObj = parameters.GetVariable(varName);

                if (varObj != null)
                {
                    // Each variable that GetVariable returns adds one line: the message looked up
                    // by the variable name plus _MSG, then the value in brackets, then an asterisk
                    // when the variable is dirty. A changed value therefore ends in "]*", and
                    // variables that are not returned are left out.
                    msg = msgMgr.GetMessage(varName + "_MSG") + "[" + varObj.Value + "]";

                    if (varObj.Dirty) 
                    {
                        dirtyDacsEnv = true;
                        msg += "*";
                    }

                    msgSets += Environment.NewLine + msg;
                }
            }

            // These are the three parameters that ConfigureDACS writes to the AUTO_SNKD,
            // AUTO_TIMEOUT and FORCE_LOWERCASE settings. A dirty one sets dirtyUservSettings.
            var uservGroup = new string[] { 
                Constants.Parameter.DACS_AUTO_SNKD, 
                Constants.Parameter.DACS_AUTO_TIMEOUT, 
                Constants.Parameter.DACS_FORCE_LOWERCASE 
            }; 
                
            foreach (var varName_ in uservGroup)
            {
                varName = varName_;
                varObj = parameters.GetVariable(varName);

                if (varObj != null)
                {
                    msg = msgMgr.GetMessage(varName + "_MSG") + "[" + varObj.Value + "]";

                    if (varObj.Dirty) 
                    {
                        dirtyUservSettings = true;
                        msg += "*";
                    }

                    msgSets += Environment.NewLine + msg;
                }
            }

            // If no variable in either group is dirty, the method stops without a warning.
            if ( ! (dirtyDacsEnv || dirtyUservSettings))
            {
                log.Trace("CheckDacsDaemonSettings: DACS settings not modified.");
                return;
            }

            var processManager = ObjectProvider.GetInstance<Tools.System.IProcess>();
            // The process lookup only feeds a trace line, and the warning below is shown whether
            // or not dacs_snkd.exe is running.
            var daemonClientInstances = processManager.GetProcessesByName("dacs_snkd.exe");
            
            if (daemonClientInstances.Length == 0)
            {
                log.Trace("CheckDacsDaemonSettings: DACS daemon is not running.");
            }

            // When both groups changed, the environment-modified message is chosen, because
            // dirtyUservSettings takes precedence. The collected lines are passed as the message
            // argument.
            msg = msgMgr.GetMessage(
                dirtyUservSettings ? "DACSENVIRONMENT_MODIFIED_WARNING" : "DACSENVFILE_MODIFIED_WARNING",
                msgSets);
            log.Trace("CheckDacsDaemonSettings: DACS settings modified, message displayed.");

            var ui = ObjectProvider.GetInstance<QUADARIO.EikonDM.UI.IUIObject>();
            // The warning is shown only if a UI object is registered.
            ui?.Warning(msg);
        }
        #endregion

        #region configure rfa_api
        /// <summary>
        /// Configure the RFA settings
        /// </summary>
        /// <returns></returns>
        protected virtual int ConfigureRFA()
        {
            int retVal;
            // The RFA configuration file is loaded from the product's config folder into the
            // theRFAFile field, session connection lists and entitlement values are rewritten, and
            // the file is saved. A missing Product4X or a load failure returns FILE_NOT_LOADED
            // before any change, and a failed save returns FILE_NOT_SAVED.
            using (var l = new BlocLog("ConfigurationManagerEx.ConfigureRFA()"))
            {
                var log = ObjectProvider.GetInstance<ILogger>();
                var parameters = ObjectProvider.GetInstance<IParameters>();

                var many = ObjectProvider.GetInstance<Controller.IProductManager>();
                var product = many.GetCurrentProduct() as Data.Product.Product4X;

                if (product == null)
                {
                    retVal = (int)RETVAL.FILE_NOT_LOADED;
                    return retVal;
                }

                theRFAFile = ObjectProvider.CreateInstance<Utilities.IRFAFile>();
                var pathMgr = ObjectProvider.GetInstance<IPath>();

                var result = pathMgr.Combine(product.ProductInfo.Paths.ConfigFolder,
                    Constants.Filename.RFAConfigurationFile);

                // Only the FILE_NOT_LOADED code aborts; any other load result is treated as
                // success.
                if (theRFAFile.LoadFromFile(result) == (int)RETVAL.FILE_NOT_LOADED)
                {
                    retVal = (int)RETVAL.FILE_NOT_LOADED;
                    log.Trace("{0} -> {1} (file not loaded)", "ConfigurationManagerEx.ConfigureRFA", retVal);
                    return retVal;
                }


                string session = string.Empty;
                string session2 = string.Empty;
                string session_mf_s = string.Empty;
                string session_omm_s = string.Empty;
                string session_security_s = string.Empty;
                string sslProxy = string.Empty;
                string ssled = string.Empty;
                string sassSignOn = string.Empty;
                string rssl = string.Empty;
                string ssledConnection = string.Empty;
                string sassSignOnConnection = string.Empty;
                string rsslConnection = string.Empty;
                string rsslMcast = string.Empty;
                string rsslMcastConnection = string.Empty;

                // RetrieveNames fills these names by reference. session and session2 then choose
                // which session paths receive the OMM and MarketFeed connection lists below.
                RetrieveNames(ref session
                    , ref session2
                    , ref session_mf_s
                    , ref session_omm_s
                    , ref session_security_s
                    , ref sslProxy
                    , ref ssled
                    , ref sassSignOn
                    , ref rssl
                    , ref ssledConnection
                    , ref sassSignOnConnection
                    , ref rsslConnection
                    , ref rsslMcast
                    , ref rsslMcastConnection);


                var session_omm_s_ = parameters.GetValue("SESSION_OMM");
                log.Trace("SESSION_OMM={0}", session_omm_s_);

                string interactiveConnectionName;

                // SESSION_OMM maps to a connection name: NONE gives an empty name, RSSL gives the
                // RSSL connection and RSSL_CONS_MCAST gives the multicast connection. Any other
                // value is logged as an error and treated like NONE.
                switch (session_omm_s_)
                {
                    case "NONE":
                        interactiveConnectionName = "";
                        break;
                    case "RSSL":
                        interactiveConnectionName = rsslConnection;
                        break;
                    case "RSSL_CONS_MCAST":
                        interactiveConnectionName = rsslMcastConnection;
                        break;
                    default:
                        log.Error("Invalid OMM connection type: \"" + session_omm_s_ + "\"");
                        interactiveConnectionName = "";
                        break;
                }

                log.Trace("OMM_ConnectionName={0}", interactiveConnectionName);

                var session_mf_s_ = parameters.GetValue("SESSION_MF");
                log.Trace("SESSION_MF={0}", session_mf_s_);

                string marketFeedConnectionName;

                // SESSION_MF uses the same kind of mapping: SSLED and SASS3 pick their
                // connections, while NONE and unknown values give an empty name.
                switch (session_mf_s_)
                {
                    case "NONE":
                        marketFeedConnectionName = "";
                        break;
                    case "SSLED":
                        marketFeedConnectionName = ssledConnection;
                        break;
                    case "SASS3":
                        marketFeedConnectionName = sassSignOnConnection;
                        break;
                    default:
                        log.Error("Invalid MarketFeed connection type: \"" + session_mf_s_ + "\"");
                        marketFeedConnectionName = "";
                        break;
                }

                log.Trace("MF_ConnectionName={0}", marketFeedConnectionName);

                // A non-empty name is written to the session's connectionList and an empty one
                // removes that entry. With SESSION_OMM set to RSSL and SESSION_MF set to NONE, the
                // first session gets the RSSL connection and the second session's list is removed.
                if (interactiveConnectionName != "")
                    theRFAFile.SetValue(@"\Sessions\" + session + @"\connectionList", "String", interactiveConnectionName);
                if (marketFeedConnectionName != "")
                    theRFAFile.SetValue(@"\Sessions\" + session2 + @"\connectionList", "String", marketFeedConnectionName);

                if (interactiveConnectionName == "")
                    theRFAFile.RemoveValue(@"\Sessions\" + session + @"\connectionList");
                if (marketFeedConnectionName == "")
                    theRFAFile.RemoveValue(@"\Sessions\" + session2 + @"\connectionList");

                // The four Write calls run after the connection lists are set and before SaveFile,
                // and they receive the names from RetrieveNames.
                WriteRSSL(rssl);
                WriteRSSLMCAST(rsslMcast);
                WriteSSLED(ssled);
                WriteSASS3(sassSignOn);

                /************* LOAD BALANCING FOR COMPLIANCE *************/
                var p2ps_lb_s = parameters.GetValue("P2PS_LOADBALANCING");
                // session_omm_s_ is reused as a scratch string here. It now holds the normalized
                // P2PS_LOADBALANCING value written to the settings store, not the OMM type.
                session_omm_s_ = p2ps_lb_s.GetNotLocalizedBooleanValue("False", "True");

                var sp = ObjectProvider.GetInstance<ISettingProvider>();
                sp.SetValue(Constants.Store.LocalOverride, Constants.SettingName.COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_RFA_P2PSLOADBALANCINGACTIVATED,
                    session_omm_s_);
                /*********************************************************/

                /*** DACS (for TREP) ***/
                session_omm_s_ = string.Empty;

                // The three DACS entitlement flags get the normalized DACS_ENABLED value only when
                // SESSION_MF is SASS3. For any other MarketFeed type they are written with an
                // empty string.
                if (parameters.GetValue("SESSION_MF") == "SASS3")
                    session_omm_s_ = parameters.GetValue("DACS_ENABLED").GetNotLocalizedBooleanValue("False", "True");

                theRFAFile.SetValue(@"\Control\Entitlements\dacs_CbeEnabled", "Boolean", session_omm_s_);
                theRFAFile.SetValue(@"\Control\Entitlements\dacs_SbeEnabled", "Boolean", session_omm_s_);
                theRFAFile.SetValue(@"\Control\Entitlements\dacs_NewsCbeEnabled", "Boolean", session_omm_s_);

                // The NewsRic value is set under the service named by IDN_FEEDNAME, the same
                // parameter that ConfigureFeeds and ConfigureDBU store.
                var s_idnFeedName = parameters.GetValue("IDN_FEEDNAME");
                theRFAFile.SetValue(@"\Services\" + s_idnFeedName + @"\NewsRic", "String", "N2_UBMS NFCP_UBMS");

                // Only the FILE_NOT_SAVED code counts as a failed save; any other result leads to
                // OK.
                if (theRFAFile.SaveFile() == (int)RETVAL.FILE_NOT_SAVED)    // hand-ported from "." after the last INI_WRITE() call
                {
                    retVal = (int)RETVAL.FILE_NOT_SAVED;
                    log.Trace("ConfigurationManagerEx.ConfigureRFA -> {0} (file not saved)", (int)RETVAL.FILE_NOT_SAVED);
                    return retVal;
                }

                retVal = (int)RETVAL.OK;
                log.Trace("ConfigurationManagerEx.ConfigureRFA -> {0}", (int)RETVAL.OK);
            }

            return retVal;
        }
        #endregion
    }
}
