/*
 * Builds the connection part of the configuration held in theRFAFile, where each connection lives
 * under \Connections\<name> and each session lists its connections in a comma-separated
 * connectionList, filling values from the IParameters instance obtained through ObjectProvider.
 * RetrieveNames works out the market-feed and OMM session names, takes the first connection of
 * each session and routes on its connectionType to pick which connection names the Write methods
 * should target. For SASS3, WriteRV writes four RV connections and links them, then
 * CheckSASS3Connections uses SameRVConnection to fold links that duplicate the subscriber.
 * ConfigureConnectionType turns the deployment mode into machine and local-override settings,
 * ending with the SSO mode. LoadInputConfiguration loads an optional file or URL before the
 * command line, and Remove3xRegistries deletes older registry keys.
 */
using System;
using System.Collections.Generic;

using Microsoft.Win32;

using static QUADARIO.EikonDM.Data.Constants;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.Extension;
using QUADARIO.EikonDM.Tools.Reg;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.Utilities;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Configuration
{
    internal partial class ConfigurationManagerEx : IConfigurationManager
    {
        #region Methods

        /// <summary>
        /// Turns connectionName into a multicast consumer connection. It writes the type, then the
        /// five port and address values from parameters, then makes sure interfaceName exists, and
        /// finally sets the dictionary access mode. That mode is global, not per connection.
        /// </summary>
        protected virtual void WriteRSSLMCAST(string connectionName)
        {
            // BlocLog is disposed when the block exits, including when an exception is thrown, so
            // its scope always covers the whole method.
            using (var log = new BlocLog("ConfigurationManagerEx.WriteRSSLMCAST(" + connectionName + ")"))
            {
                // Every value in this method except the dictionary option is written under this
                // per-connection prefix, for example \Connections\Connection_RSSL_CONS_MCAST.
                string path = "\\Connections\\" + connectionName;

                // One IParameters instance supplies every value read below.
                var parameter = ObjectProvider.GetInstance<IParameters>();

                // connectionType is the value that GetConnectionType reads back, and RetrieveNames
                // routes on it. This method writes "RSSL_CONS_MCAST", the value RetrieveNames maps
                // to the multicast names.
                theRFAFile.SetValue(path + "\\connectionType", 
                                    "String", 
                                    "RSSL_CONS_MCAST");

                // Each key is a parameter name and each value is the subkey suffix it is written
                // to. For example, RSSL_CONS_MCAST_RECV_PORT goes to <path>\recvPort. To add a
                // setting, add a pair here.
                Dictionary<string, string> parMap = new Dictionary<string, string>() 
                {
                    { "RSSL_CONS_MCAST_UNICAST_PORT", "\\unicastPort" },
                    { "RSSL_CONS_MCAST_RECV_ADDRESS", "\\recvAddress" },
                    { "RSSL_CONS_MCAST_RECV_PORT",    "\\recvPort" },
                    { "RSSL_CONS_MCAST_SEND_ADDRESS", "\\sendAddress" },
                    { "RSSL_CONS_MCAST_SEND_PORT",    "\\sendPort" },
                };

                // Each pair in the map is written exactly once, and every value is stored with the
                // "String" type, ports included.
                foreach (string key in parMap.Keys)
                {
                    // The parameter value is passed through as read. No range or format check is
                    // made here.
                    string value = parameter.GetValue(key);
                    theRFAFile.SetValue(path + parMap[key],
                                        "String",
                                        value);
                }

                //
                // If interface name is null set it to an empty string
                //

                string s = theRFAFile.GetValue(path + "\\interfaceName",
                                               "String",
                                               String.Empty);
                // The value is written only when it is missing or empty. A non-empty interfaceName
                // already present in the file is kept, so this step never overwrites a user-set
                // interface. When it is missing, the write creates the value as an empty string.
                if (String.IsNullOrEmpty(s))
                {
                    // The explicit empty string makes sure the value exists in the file even when
                    // nothing was configured.
                    theRFAFile.SetValue(path + "\\interfaceName",
                                        "String",
                                        String.Empty);
                }

                //
                // Write the dict. dwonload / load option
                //

                string dictDownloadOption = parameter.GetValue("RSSL_DOWNLOAD_DATA_DICT").
                                                      GetNotLocalizedBooleanValue("FALSE".ToLower(), 
                                                                                  "TRUE".ToLower());

                // The parameter is normalised with lower-case false/true, and only a result equal
                // to "true" selects DOWNLOAD; any other result selects LOAD. This is the same
                // global key that WriteRSSL writes from the same parameter, so whichever runs last
                // sets the stored value.
                theRFAFile.SetValue("\\XTRA\\Common\\RDMFDataDictAccess",
                                    "String",
                                     dictDownloadOption == "TRUE".ToLower() ? "DOWNLOAD" : "LOAD");
            } // using
        } // WriteRSSLMCAST

        /// <summary>
        /// Turns connectionName into a SASS3 connection backed by four RV connections (subscriber,
        /// listener, publisher, contributor). The order matters: CheckSASS3Connections reads the
        /// links that the WriteRV calls have just stored, so it must run after all four.
        /// </summary>
        protected virtual void WriteSASS3(string connectionName)
        {
            using (BlocLog log = new BlocLog("ConfigurationManagerEx.WriteSASS3(" + connectionName + ")"))
            {
                // "SASS3" is the type RetrieveNames routes to the SASS3 connection names.
                theRFAFile.SetValue("\\Connections\\" + connectionName + "\\connectionType",
                                                       "String",
                                                       "SASS3");
                // The empty separate-flag name makes WriteRV treat the subscriber as always
                // separate. Its link is therefore always set and becomes the reference for the
                // other three.
                WriteRV(connectionName, "subscriber", "SASS3_SUBSCRIBE", "");
                // Listener, publisher and contributor each get a separate link only when their
                // *_SEPARATE parameter normalises to "true". Otherwise their link is written as an
                // empty string.
                WriteRV(connectionName, "listener", "SASS3_UPDATE", "SASS3_UPDATE_SEPARATE");
                WriteRV(connectionName, "publisher", "SASS3_PUBLISH", "SASS3_PUBLISH_SEPARATE");
                WriteRV(connectionName, "contributor", "SASS3_CONTRIB", "SASS3_CONTRIB_SEPARATE");
                // Runs only after all four links exist in the file, and folds empty or duplicate
                // links onto the subscriber.
                CheckSASS3Connections(connectionName);

                // The adapter flag is stored with the "Boolean" type and the literal text "true"
                // on every SASS3 write, whatever the parameters say.
                theRFAFile.SetValue("\\Adapters\\SASS3_Adapter\\downloadFullMarketFeedDataDict",
                                    "Boolean",
                                    "true");
            }
        }

        /// <summary>
        /// Tidies the RV links of a SASS3 connection after WriteRV. A listener link that is empty
        /// or equivalent to the subscriber is removed. A publisher or contributor link that is
        /// empty or equivalent is replaced by the subscriber's connection name. The CMLF check only
        /// controls whether warnings are logged; the file changes the same way in every mode.
        /// </summary>
        protected virtual void CheckSASS3Connections(string connectionName)
        {
            using (BlocLog log = new BlocLog("ConfigurationManagerEx.CheckSASS3Connections(" + connectionName + ")"))
            {
                IParameters parameter = ObjectProvider.GetInstance<IParameters>();
                string session = parameter.GetValue("SESSION_MF");
                string mode = parameter.GetValue("DEPLOYMENT_MODE");
                // Warnings are logged only when both SESSION_MF is "SASS3" and DEPLOYMENT_MODE is
                // "CMLF". Both comparisons are exact and case-sensitive.
                bool isCMLF = session == "SASS3" && mode == "CMLF";

                // These reads return "" when a link value is absent. WriteRV stores "" for a link
                // that is not separate, so both cases take the empty branch below.
                string subscriberRV_Connection = theRFAFile.GetValue("\\Connections\\" + connectionName + "\\subscriberRV_Connection", "String", "");
                string listenerRV_Connection = theRFAFile.GetValue("\\Connections\\" + connectionName + "\\listenerRV_Connection", "String", "");
                string publisherRV_Connection = theRFAFile.GetValue("\\Connections\\" + connectionName + "\\publisherRV_Connection", "String", "");
                string contributorRV_Connection = theRFAFile.GetValue("\\Connections\\" + connectionName + "\\contributorRV_Connection", "String", "");
                var logger = ObjectProvider.GetInstance<ILogger>();

                //
                // Check if the connections are the same

                bool eraseListener = false;
                // An empty link is checked first, so SameRVConnection is only called with a
                // non-empty listener name.
                if (listenerRV_Connection == "")
                {
                    if (isCMLF) logger.Warning("No listener connection set, removing entry");
                    // The listener is dropped rather than pointed at the subscriber, unlike the
                    // publisher and contributor below.
                    eraseListener = true;
                }
                else if (SameRVConnection(subscriberRV_Connection, listenerRV_Connection))
                {
                    if (isCMLF)  logger.Warning("Subscriber and listener connections are the same, erasing listener");
                    eraseListener = true;
                }

                bool forcePublisherName = false;
                // When the publisher is not separate, WriteRV wrote "" here, so this branch
                // replaces it with the subscriber's name, for example
                // Connection_XTRA_RV_subscriber.
                if (publisherRV_Connection == "")
                {
                    if (isCMLF)  logger.Warning("No publisher connection set, using subscriber");
                    forcePublisherName = true;
                }
                else if (SameRVConnection(subscriberRV_Connection, publisherRV_Connection))
                {
                    if (isCMLF) logger.Warning("Subscriber and publisher connections are the same, using subscriber name");
                    forcePublisherName = true;
                }

                bool forceContributorName = false;
                // Same rule as the publisher: a missing or equivalent contributor ends up sharing
                // the subscriber connection.
                if (contributorRV_Connection == "")
                {
                    if (isCMLF) logger.Warning("No contributor connection set, using subscriber");
                    forceContributorName = true;
                }
                else if (SameRVConnection(subscriberRV_Connection, contributorRV_Connection))
                {
                    if (isCMLF) logger.Warning("Subscriber and contributor connections are the same, using subscriber name");
                    forceContributorName = true;
                }

                //
                // Update registry if needed

                if (eraseListener)
                {
                    // Removes the value itself rather than writing an empty string, so later reads
                    // of listenerRV_Connection fall back to their defaults.
                    theRFAFile.RemoveValue("\\Connections\\" + connectionName + "\\listenerRV_Connection");
                }

                // All three decisions are made from the values read at the top before any write,
                // so writing one link does not change how another is judged.
                if (forcePublisherName)
                {
                    // Copies the subscriber link value as it was read, which is a connection name
                    // and not the connection's settings.
                    theRFAFile.SetValue("\\Connections\\" + connectionName + "\\publisherRV_Connection", 
                                        "String", 
                                        subscriberRV_Connection);
                }

                if (forceContributorName)
                {
                    theRFAFile.SetValue("\\Connections\\" + connectionName + "\\contributorRV_Connection",
                                        "String",
                                        subscriberRV_Connection);
                }
            }
        }

        /// <summary>
        /// Decides whether two RV connection names describe the same RV transport. Names equal
        /// under a case-insensitive comparison match at once, without reading the file. Otherwise
        /// the service, daemon and network values of both connections must each match, also
        /// ignoring case.
        /// </summary>
        protected virtual bool SameRVConnection(string rv_connection_name1, 
                                                string rv_connection_name2)
        {
            using (BlocLog log = new BlocLog("ConfigurationManagerEx.SameRVConnection"))
            {
                // OrdinalIgnoreCase makes "Conn_A" and "conn_a" the same name, and in that case no
                // values are read.
                if (String.Compare(rv_connection_name1, rv_connection_name2, 
                                   StringComparison.OrdinalIgnoreCase) == 0)
                {
                    ObjectProvider.GetInstance<ILogger>().Trace(rv_connection_name1 + " = " + rv_connection_name2);
                    return true;
                }

                // Missing values read as "", so two connections with no settings at all compare as
                // equal.
                string service1 = theRFAFile.GetValue("\\Connections\\" + rv_connection_name1 + "\\service", "String", "");
                string daemon1 = theRFAFile.GetValue("\\Connections\\" + rv_connection_name1 + "\\daemon", "String", "");
                string network1 = theRFAFile.GetValue("\\Connections\\" + rv_connection_name1 + "\\network", "String", "");
                string service2 = theRFAFile.GetValue("\\Connections\\" + rv_connection_name2 + "\\service", "String", "");
                string daemon2 = theRFAFile.GetValue("\\Connections\\" + rv_connection_name2 + "\\daemon", "String", "");
                string network2 = theRFAFile.GetValue("\\Connections\\" + rv_connection_name2 + "\\network", "String", "");

                //
                // If daemon is the same as a default one, set it to ""

                if (daemon1 == "tcp:7500")
                {
                    daemon1 = "";
                }
                if (daemon2 == "tcp:7500")
                {
                    daemon2 = "";
                }

                //
                // Is the rest the same ?

                bool res = true;
                if (String.Compare(service1, service2, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    res = false;
                }
                if (String.Compare(daemon1, daemon2, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    res = false;
                }
                if (String.Compare(network1, network2, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    res = false;
                }

                return res;
            }
        }

        /// <summary>
        /// Writes the RV connection Connection_XTRA_RV_&lt;connectionTag&gt; and links it from
        /// connectionName\&lt;connectionTag&gt;RV_Connection. The RV connection's service, daemon
        /// and network come from the parameters &lt;varNameBase&gt;_SERVICE, _DAEMON and _NETWORK,
        /// for example SASS3_UPDATE_SERVICE. They are written even when the link is left empty, so
        /// SameRVConnection can still read them.
        /// </summary>
        protected virtual void WriteRV(string connectionName, string connectionTag, string varNameBase, string separateVarName)
        {
            using (BlocLog log = new BlocLog("ConfigurationManagerEx.WriteRV"))
            {
                //
                // Do we need a separate RV connection for update ?
                //

                string connection_name = "Connection_XTRA_RV_" + connectionTag;

                // The RV connection entry is created with type "RV" on every call, whether or not
                // it ends up linked.
                theRFAFile.SetValue("\\Connections\\" + connection_name + "\\connectionType",
                                                        "String",
                                                        "RV");

                var parameter = ObjectProvider.GetInstance<IParameters>();

                bool separate;
                // An empty separateVarName means "no flag to read", and the connection is always
                // separate. WriteSASS3 relies on this for the subscriber.
                if (separateVarName == "")
                {
                    separate = true;
                }
                else
                {
                    // The flag is normalised with lower-case false/true, and only the exact result
                    // "true" makes the connection separate.
                    string separateValue = parameter.GetValue(separateVarName).GetNotLocalizedBooleanValue("FALSE".ToLower(), "TRUE".ToLower());
                    separate = (separateValue == "TRUE".ToLower());
                }

                // Example: with tag "listener" and the flag false, the value listenerRV_Connection
                // is written as "", which CheckSASS3Connections then treats as missing.
                theRFAFile.SetValue("\\Connections\\" + connectionName + "\\" + connectionTag + "RV_Connection",
                                                        "String",
                                                        separate ? connection_name : "" );

                // Parameter names are built from the base, for example SASS3_PUBLISH becomes
                // SASS3_PUBLISH_SERVICE, _DAEMON and _NETWORK.
                string service = parameter.GetValue(varNameBase + "_SERVICE");
                string daemon = parameter.GetValue(varNameBase + "_DAEMON");
                string network = parameter.GetValue(varNameBase + "_NETWORK");

                theRFAFile.SetValue("\\Connections\\" + connection_name + "\\service",
                                                        "String",
                                                        service);
                theRFAFile.SetValue("\\Connections\\" + connection_name + "\\daemon",
                                                        "String",
                                                        daemon);
                theRFAFile.SetValue("\\Connections\\" + connection_name + "\\network",
                                                        "String",
                                                        network);
            }
        }

        /// <summary>
        /// Turns connectionName into an SSLED connection: type, port, server list, a global
        /// dictionary access mode, and a forced full-dictionary download on the adapter.
        /// </summary>
        protected virtual void WriteSSLED(string connectionName)
        {
            using (BlocLog log = new BlocLog("ConfigurationManagerEx.WriteSSLED(" + connectionName + ")"))
            {
                theRFAFile.SetValue("\\Connections\\" + connectionName + "\\connectionType",
                                                            "String",
                                                            "SSLED");

                var parameter = ObjectProvider.GetInstance<IParameters>();

                string port = parameter.GetValue("SSLED_PORTNUMBER");
                // The port is stored with the "Integer" type, unlike WriteRSSL, which stores its
                // port as "String". The parameter text is passed through without conversion here.
                theRFAFile.SetValue("\\Connections\\" + connectionName + "\\PortNumber",
                                                            "Integer",
                                                            port);

                string hostnames = parameter.GetValue("SSLED_HOSTNAMES");
                // The host list parameter is stored as the serverList text as read.
                theRFAFile.SetValue("\\Connections\\" + connectionName + "\\serverList",
                                                            "String",
                                                            hostnames);

                //
                // Add an option to download data dict (sometimes we were loading a corrupted dict),
                // if on load the data dictionnay used by Eikon.
                //

                string dictDownloadOption = parameter.GetValue("SSLED_DOWNLOAD_DATA_DICT").
                                                      GetNotLocalizedBooleanValue("FALSE".ToLower(), 
                                                                                  "TRUE".ToLower());

                // The option is normalised to lower-case false/true, so the literal "true" here
                // selects DOWNLOAD and anything else selects LOAD. The key is the market-feed
                // dictionary key, separate from the RDMF key written for the RSSL connections.
                theRFAFile.SetValue("\\XTRA\\Common\\MfeedDataDictAccess",
                                    "String",
                                     dictDownloadOption == "true" ? "DOWNLOAD" : "LOAD");

                //
                // We force downloading of full market feed dictionary for SSLED. Because the Ads
                // and subscription service are crashing if they don't receive the dictionary...
                //

                theRFAFile.SetValue("\\Adapters\\SSLED_Adapter\\downloadFullMarketFeedDataDict",
                                    "Boolean",
                                    "true");
            }
        }

        /// <summary>
        /// Turns connectionName into an RSSL connection. Port and server list come from parameters,
        /// and the global RDMF dictionary access mode is set from RSSL_DOWNLOAD_DATA_DICT.
        /// </summary>
        protected virtual void WriteRSSL(string connectionName)
        {
            // The BlocLog is not kept in a variable; the using block still disposes it at the end
            // of the scope.
            using (new BlocLog("ConfigurationManagerEx.WriteRSSL(" + connectionName + ")"))
            {
                theRFAFile.SetValue("\\Connections\\" + connectionName + "\\connectionType",
                                                "String",
                                                "RSSL");

                var parameter = ObjectProvider.GetInstance<IParameters>();

                string port = parameter.GetValue("RSSL_PORTNUMBER");
                // The port is stored under the name rsslPort with the "String" type, not
                // PortNumber as in WriteSSLED.
                theRFAFile.SetValue("\\Connections\\" + connectionName + "\\rsslPort",
                                                "String",
                                                port);

                string hostnames = parameter.GetValue("RSSL_HOSTNAMES");
                theRFAFile.SetValue("\\Connections\\" + connectionName + "\\serverList",
                                                "String",
                                                hostnames);

                string newOption = parameter.GetValue("RSSL_DOWNLOAD_DATA_DICT").
                                             GetNotLocalizedBooleanValue("FALSE".ToLower(), 
                                                                         "TRUE".ToLower());

                //
                // Add an option to download dict (sometimes we load a corrupted dict),
                // if on load the data dictionnay used by Eikon.
                //

                theRFAFile.SetValue("\\XTRA\\Common\\RDMFDataDictAccess",
                                                "String",
                                                 newOption == "true" ? "DOWNLOAD" : "LOAD");

                //
                // We do not force downloading of full market feed dictionary for RSSL as compare
                // to SSLED because there's no problems with RSSL adapters.
                //
            }
        }

        /// <summary>
        /// Fills the caller's name variables. The SSLED, SASS3, RSSL and multicast names first get
        /// fixed defaults, each *Full copy equal to its short name. They are then replaced by what
        /// the OMM and market-feed sessions point to, depending on the connectionType of each
        /// session's first connection. The *Full values hold the session's whole connectionList,
        /// while the short names hold only its first entry.
        /// </summary>
        protected virtual void RetrieveNames(
                                    ref string OMMSessionName,
                                    ref string MFSessionName,
                                    ref string OMMConnectionName,
                                    ref string MFConnectionName,
                                    ref string OMMConnectionType,
                                    ref string MFConnectionType,
                                    ref string SSLEDConnectionName,
                                    ref string SASS3ConnectionName,
                                    ref string RSSLConnectionName,
                                    ref string SSLEDConnectionNameFull,
                                    ref string SASS3ConnectionNameFull,
                                    ref string RSSLConnectionNameFull,
                                    ref string RSSLMCASTConnectionName,
                                    ref string RSSLMCASTConnectionNameFull)
        {
            using (new BlocLog("ConfigurationManagerEx.RetrieveNames"))
            {
                //
                // If there's an error in retrieving general names, don't start names extraction
                //

                if (OMMSessionName == null || MFSessionName == null || OMMConnectionName == null)
                {
                    return;
                }

                //
                // Default names
                //

                SSLEDConnectionName = "Connection_XTRA_SSLED";
                SSLEDConnectionNameFull = SSLEDConnectionName;

                SASS3ConnectionName = "Connection_XTRA_SASS3";
                SASS3ConnectionNameFull = SASS3ConnectionName;

                RSSLConnectionName = "Connection_XTRA_RSSL";
                RSSLConnectionNameFull = RSSLConnectionName;

                RSSLMCASTConnectionName = "Connection_RSSL_CONS_MCAST";
                RSSLMCASTConnectionNameFull = RSSLMCASTConnectionName;

                //
                // Retrieve OMM information
                //

                OMMSessionName = GetOMMSessionName();
                OMMConnectionName = GetFirstConnection(OMMSessionName);
                OMMConnectionType = GetConnectionType(OMMConnectionName);
                // Only RSSL and RSSL_CONS_MCAST are valid OMM types. Any other non-empty type,
                // SSLED included, is logged as an error and reported as "NONE", and in that case
                // the defaults above are kept.
                switch (OMMConnectionType)
                {
                    case "":
                        {
                            OMMConnectionType = "NONE";
                            break;
                        }
                    case "RSSL":
                        {
                            RSSLConnectionName = OMMConnectionName;
                            // Example: connectionList "Conn_A, Conn_B" gives RSSLConnectionName
                            // "Conn_A" and RSSLConnectionNameFull "Conn_A, Conn_B".
                            RSSLConnectionNameFull = GetAllConnection(OMMSessionName);
                            break;
                        }
                    case "RSSL_CONS_MCAST":
                        {
                            RSSLMCASTConnectionName = OMMConnectionName;
                            RSSLMCASTConnectionNameFull = GetAllConnection(OMMSessionName);
                            break;
                        }
                    default:
                        Logger.Instance.Error("Invalid OMM connection type: \"" + OMMConnectionType + "\"");
                        OMMConnectionType = "NONE";
                        break;
                }

                //
                // Retrieve MF information
                //

                MFSessionName = GetMFSessionName();
                MFConnectionName = GetFirstConnection(MFSessionName);
                MFConnectionType = GetConnectionType(MFConnectionName);
                // Only SSLED and SASS3 are valid market-feed types. An empty type becomes "NONE"
                // quietly, while any other type is logged as an error and also becomes "NONE".
                switch (MFConnectionType)
                {
                    case "":
                        {
                            MFConnectionType = "NONE";
                            break;
                        }
                    case "SSLED":
                        {
                            SSLEDConnectionName = MFConnectionName;
                            SSLEDConnectionNameFull = GetAllConnection(MFSessionName);
                            break;
                        }

                    case "SASS3":
                        {
                            SASS3ConnectionName = MFConnectionName;
                            SASS3ConnectionNameFull = GetAllConnection(MFSessionName);
                            break;
                        }
                    default:
                        Logger.Instance.Error("Invalid MarketFeed connection type: \"" + MFConnectionType + "\"");
                        MFConnectionType = "NONE";
                        break;
                }
            } // using
        } // RetrieveNames

        /// <summary>
        /// Returns the market-feed session name. When rfaConfig5x is set, the name is read from the
        /// 64-bit registry view. Otherwise it comes from the setting provider.
        /// </summary>
        public virtual string GetMFSessionName()
        {
            using (BlocLog log = new BlocLog("ConfigurationManagerEx.GetMFSessionName"))
            {
                var logger = ObjectProvider.GetInstance<ILogger>();

                if (rfaConfig5x)
                {
                    var registryTool = ObjectProvider.GetInstance<IRegistryTool>();

                    string mfSession;

                    // code dealing with registry:

                    Boolean res = registryTool.ReadValue(@"HKEY_LOCAL_MACHINE\Software\Calleria\Common\Realtime\RFASessionName",
                                                        "DefaultXtraSession",
                                                        out mfSession,
                                                        is64View: true);

                    // A failed read and an empty value are handled the same way, so this branch
                    // never returns an empty name.
                    if (!res || mfSession == "")
                    {
                        mfSession = @"XtraSession";
                    }

                    logger.Trace("{0} -> {1}", "ConfigurationManagerEx.GetMFSessionName", mfSession);
                    return mfSession;
                }
                else
                {
                    string mfSession;
                    // The setting provider is given "XtraSession" as the default value, the same
                    // fallback the registry branch uses.
                    ObjectProvider.GetInstance<ISettingProvider>().GetValueEx("",
                                                         SettingName.COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_RFA_MARKETFEEDSESSIONNAME,
                                                         out mfSession,
                                                         "XtraSession");
                    logger.Trace("ConfigurationManagerEx.GetMFSessionName -> " + mfSession);
                    return mfSession;
                }
            }
        }

        /// <summary>
        /// Returns the connectionType stored for a connection, or "" for an empty name or a missing
        /// value. The file is not read at all when the name is empty.
        /// </summary>
        protected virtual string GetConnectionType(string connectionName)
        {
            using (BlocLog log = new BlocLog("ConfigurationManagerEx.GetConnectionType(" + connectionName + ")"))
            {
                string conType = "";

                if (connectionName != "")
                {
                    conType = theRFAFile.GetValue("\\Connections\\" + connectionName + "\\connectionType",
                                                                     "String",
                                                                     "");
                }

                ObjectProvider.GetInstance<ILogger>().Trace("ConfigurationManagerEx.GetConnectionType -> [" + conType + "]");

                return conType;
            }
        }

        /// <summary>
        /// Returns the first entry of the session's connectionList, trimmed. An empty session name
        /// or an empty list returns "".
        /// </summary>
        protected virtual string GetFirstConnection(string sessionName)
        {
            using (BlocLog log = new BlocLog("ConfigurationManagerEx.GetFirstConnection(" + sessionName + ")"))
            {
                if (sessionName == "")
                {
                    ObjectProvider.GetInstance<ILogger>().Trace("ConfigurationManagerEx.GetFirstConnection -> empty (empty session name)");
                    return "";
                }

                string parameter = theRFAFile.GetValue("\\Sessions\\" + sessionName + "\\connectionList", "String", "");
                string resultName;
                if (parameter == "")
                {
                    resultName = "";
                }
                else
                {
                    // Example: "Conn_A , Conn_B" splits into "Conn_A " and " Conn_B", and Trim
                    // gives "Conn_A". A list with no comma returns the whole value trimmed.
                    string[] connections = parameter.Split(',');
                    resultName = connections[0].Trim();
                }

                return resultName;
            }
        }

        /// <summary>
        /// Returns the session's connectionList as stored, commas and spaces kept, or "" for an
        /// empty session name or a missing list. RetrieveNames uses it for the *Full names.
        /// </summary>
        public virtual string GetAllConnection(string sessionName)
        {
            using (BlocLog log = new BlocLog("ConfigurationManagerEx.GetAllConnection(" + sessionName + ")"))
            {
                if (sessionName == "")
                {
                    ObjectProvider.GetInstance<ILogger>().Trace("ConfigurationManagerEx.GetAllConnection -> empty (empty session name)");
                    return "";
                }

                string parameter = theRFAFile.GetValue("\\Sessions\\" + sessionName + "\\connectionList", "String", "");

                // Both branches return the same text, so the value is returned exactly as stored.
                string res = (parameter == "") ? "" : parameter;

                return res;
            }
        }

        /// <summary>
        /// With rfaConfig5x set, there is no OMM session and the result is always "". Otherwise the
        /// name comes from the setting provider, with "XtraOMMSession" as the default.
        /// </summary>
        public virtual string GetOMMSessionName()
        {
            using (BlocLog log = new BlocLog("ConfigurationManagerEx.GetOMMSessionName"))
            {
                if (rfaConfig5x)
                {
                    ObjectProvider.GetInstance<ILogger>().Trace("ConfigurationManagerEx.GetOMMSessionName -> empty (5x)");
                    return "";
                }
                else
                {
                    string ommSession;
                    ObjectProvider.GetInstance<ISettingProvider>().GetValueEx("",
                                                         SettingName.COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_RFA_OMMSESSIONNAME,
                                                         out ommSession,
                                                         "XtraOMMSession");
                    return ommSession;
                }
            }
        }

        /// <summary>
        /// Maps DEPLOYMENT_MODE to a set of settings: hosted configuration, intranet override file,
        /// path and flag, local override flag, the main configuration file, and an always-on
        /// open-in flag. It then sets the SSO connection mode. The result is the SSO write's
        /// result, with any negative value replaced by -2. The return values of the earlier
        /// SetValue calls are not checked.
        /// </summary>
        protected virtual int ConfigureConnectionType()
        {
            using (BlocLog log = new BlocLog("ConfigurationManagerEx.ConfigureConnectionType"))
            {
                //
                // Get deployment mode
                //

                var parameter = ObjectProvider.GetInstance<IParameters>();
                string mode = parameter.GetValue("DEPLOYMENT_MODE");
                string intranetUrl = parameter.GetValue("INTRANET_URL");

                Boolean intranetOverride;
                Boolean localOverride;
                // CMLF turns on only the local override, and CMCP turns on only the intranet
                // override. CMH and any unknown or empty mode turn both off. The mode match is
                // exact and case-sensitive.
                switch (mode)
                {
                    case "CMLF":
                        {
                            intranetOverride = false;
                            localOverride = true;
                            break;
                        }
                    case "CMCP":
                        {
                            intranetOverride = true;
                            localOverride = false;
                            break;
                        }
                    case "CMH":
                    default:
                        {
                            intranetOverride = false;
                            localOverride = false;
                            break;
                        }
                }

                // Hosted configuration is "TRUE" only for CMH, written in upper case. The override
                // flags below are written in lower case, as "true" and "false".
                string hostedConfigActivated = (mode == "CMH") ? "TRUE" : "FALSE";

                ISettingProvider settingProvider = ObjectProvider.GetInstance<ISettingProvider>();

                settingProvider.SetValue("Machine",
                                         SettingName.COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_RFA_HOSTEDCONFIGURATIONACTIVATED,
                                         hostedConfigActivated);

                //
                // Open in browser must be always on
                //

                settingProvider.SetValue("LocalOverride",
                                         SettingName.COMMON_REALTIME_OPENNESS_OPEN_IN_ENABLED,
                                         "TRUE");

                // The intranet URL is written as read, even when empty. The path written next is
                // derived from it.
                settingProvider.SetValue("Machine",
                                         SettingName.PROVIDERS_CONFIG_INTRANET_OVERRIDE_FILE,
                                         intranetUrl);

                settingProvider.SetValue("Machine",
                                         SettingName.PROVIDERS_CONFIG_INTRANET_OVERRIDE_PATH,
                                         GetIntranetPath(intranetUrl));

                settingProvider.SetValue("Machine",
                                         SettingName.PROVIDERS_CONFIG_INTRANET_OVERRIDE_ENABLED,
                                         (intranetOverride ? "TRUE" : "FALSE").ToLower());

                settingProvider.SetValue("Machine",
                                         SettingName.PROVIDERS_CONFIG_LOCAL_OVERRIDE_ENABLED,
                                         (localOverride ? "TRUE" : "FALSE").ToLower());

                // Written to the LocalOverride scope, not Machine. The %RDE_INSTALL_PATH_CONFIG%
                // placeholder is stored as is and is not expanded here.
                settingProvider.SetValue("LocalOverride",
                                         SettingName.COMMON_PIXL_CUSTOMERMANAGED_DEFAULT_RFA_CONFIGURATIONFILES_MAINFILE,
                                         @"%RDE_INSTALL_PATH_CONFIG%\rfa.rfa-Configuration-File");
                
                var result = SetSSOConnectionMode();
                // Any negative SSO result is reported as -2. Zero or a positive result passes
                // through unchanged.
                if (result < 0)
                    result = -2;
                return result;
            }
        }

        /// <summary>
        /// Reads SSO_CONNECTIONMODE, replaces any unknown value with "AUTO", writes it to the
        /// Machine scope and returns the setting provider's result.
        /// </summary>
        protected virtual int SetSSOConnectionMode()
        {
            using (BlocLog log = new BlocLog("ConfigurationManagerEx.SetSSOConnectionMode"))
            {
                string connectionMode = ObjectProvider.GetInstance<IParameters>().GetValue("SSO_CONNECTIONMODE");
                CheckSSOConnectionMode(ref connectionMode);

                return ObjectProvider.GetInstance<ISettingProvider>().SetValue("Machine",
                                                       SettingName.BOOTSTRAP_SSO_CONNECTION_MODE,
                                                       connectionMode);
            }
        }

        /// <summary>
        /// Accepts AUTO, INTERNET and MPLS in any letter case and keeps the caller's casing, so
        /// "internet" stays "internet". Anything else, including an empty string, is logged as an
        /// error and replaced by "AUTO".
        /// </summary>
        private static void CheckSSOConnectionMode(ref string connectionMode)
        {
            switch (connectionMode.ToUpper())
            {
                case "AUTO":
                case "INTERNET":
                case "MPLS":
                    {
                        break;
                    }
                default:
                    {
                        ObjectProvider.GetInstance<ILogger>().Error("Unknown SSO connection mode \"{0}\", switching back to default AUTO mode.", connectionMode);
                        connectionMode = "AUTO";
                        break;
                    }
            }
        }

        /// <summary>
        /// Returns the URL or path up to, but not including, its last '/' or '\'. A blank input
        /// gives an empty string. An input with no separator, or whose only separator is its first
        /// character, is logged as an error and also gives an empty string.
        /// </summary>
        private static string GetIntranetPath(string intranetUrl)
        {
            if (String.IsNullOrWhiteSpace(intranetUrl))
                return String.Empty;

            int index = intranetUrl.LastIndexOf('/');
            int index2 = intranetUrl.LastIndexOf('\\');
            // Whichever separator comes later wins. Example: "\\srv\share/cfg.xml" has '/' at
            // index 11 and its last '\' at index 5, so the cut is made at 11.
            int maxIndex = index > index2 ? index : index2;

            // The check is > 0, not >= 0, so "/file.xml" (index 0) is treated as having no usable
            // path.
            if (maxIndex > 0)
            {
                return intranetUrl.Substring(0, maxIndex);
            }

            var logger = ObjectProvider.GetInstance<ILogger>();
            logger.Error("Cannot deduce path from location [{0}]", intranetUrl);

            return String.Empty;
        }

        /// <summary>
        /// Deletes several logging and service keys through IRegistryTool, along with two whole
        /// current-user trees, and resets two values under the FLEXNET key when that key exists.
        /// File-extension and class registrations are removed from HKLM when running as
        /// administrator and from HKCU otherwise. It always returns 0, whatever the individual
        /// calls do.
        /// </summary>
        public Int32 Remove3xRegistries()
        {
            IRegistryTool reg = ObjectProvider.GetInstance<IRegistryTool>();

            reg.RemoveKey(CalculatorLogsRegistryBase,
                          destroy: true);
            reg.RemoveKey(ChartsLogsRegistryBase,
                          destroy: true);
            reg.RemoveKey(TASLogsRegistryBase,
                          destroy: true);
            reg.RemoveKey(RPLUSLogsRegistryBase,
                          destroy: true);
            reg.RemoveKey(FNCServiceRegistryBase3X,
                          destroy: true);

            //"HKEY_CURRENT_USER\Software\Minerex Calleria" is used in 3.X
            reg.RemoveKey("HKEY_CURRENT_USER\\Software\\Minerex Calleria", destroy: true);

            //to clean GetXtraPath need in NoteBook and Market Showcase for 5.X.
            reg.RemoveKey(@"HKEY_CURRENT_USER\Software\Calleria", destroy: true);

            // The values are written only if the key already exists, so this step never creates
            // it. Class becomes DWORD 0 and Param becomes an empty string.
            if (reg.ExistKey(FLEXNETConnectRegistryBase))
            {
                reg.WriteValue(FLEXNETConnectRegistryBase,"Class", "0", RegistryValueKind.DWord);
                reg.WriteValue(FLEXNETConnectRegistryBase, "Param", "", RegistryValueKind.String);
            }

            // Only one hive is cleaned per run: an administrator run does not touch the current
            // user's copies, and a non-administrator run does not touch HKLM.
            if (ObjectProvider.GetInstance<ISystemTool>().IsAdministrator())
            {
            reg.RemoveKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\.kobx", destroy: true);
            reg.RemoveKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\.koex", destroy: true);
            reg.RemoveKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\.kofx", destroy: true);
            reg.RemoveKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\.kowx", destroy: true);
            reg.RemoveKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Kobra.Book.6", destroy: true);
            reg.RemoveKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Kobra.Explorer.6", destroy: true);
            reg.RemoveKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Kobra.Flex.6", destroy: true);
            reg.RemoveKey(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\Kobra.Workspace.6", destroy: true);
            }
            else
            {
                reg.RemoveKey(@"HKEY_CURRENT_USER\SOFTWARE\Classes\.kobx", destroy: true);
                reg.RemoveKey(@"HKEY_CURRENT_USER\SOFTWARE\Classes\.koex", destroy: true);
                reg.RemoveKey(@"HKEY_CURRENT_USER\SOFTWARE\Classes\.kofx", destroy: true);
                reg.RemoveKey(@"HKEY_CURRENT_USER\SOFTWARE\Classes\.kowx", destroy: true);
                reg.RemoveKey(@"HKEY_CURRENT_USER\SOFTWARE\Classes\Kobra.Book.6", destroy: true);
                reg.RemoveKey(@"HKEY_CURRENT_USER\SOFTWARE\Classes\Kobra.Explorer.6", destroy: true);
                reg.RemoveKey(@"HKEY_CURRENT_USER\SOFTWARE\Classes\Kobra.Flex.6", destroy: true);
                reg.RemoveKey(@"HKEY_CURRENT_USER\SOFTWARE\Classes\Kobra.Workspace.6", destroy: true);
            }

            return 0;
        }

        /// <summary>
        /// Loads parameters in two steps: first the optional file or URL named by _configFileName,
        /// then the command line through CallLoadCommandLine. Only a command-line failure changes
        /// the result, to -120. A missing or unreadable file is logged, and the method continues
        /// with default parameters.
        /// </summary>
        public int LoadInputConfiguration()
        {
            using (new BlocLog("ConfigurationManagerEx.LoadInputConfiguration"))
            {
                int res = 0;

                IParameters parameters = ObjectProvider.GetInstance<IParameters>();

                //
                // Read main configuration file name, if defined
                //

                String mainConfigurationFile = parameters.GetValue("_configFileName");

                // A blank or missing _configFileName skips straight to the command line.
                if (!String.IsNullOrWhiteSpace(mainConfigurationFile))
                {
                    Uri configUri;
                    // Only HTTP and HTTPS locations go to LoadConfigurationFromURL. Any other
                    // text, including other URI schemes, is treated as a local file path.
                    bool isWebPath = UriHelper.IsPathHttpOrHttps(mainConfigurationFile, out configUri);
                    if (isWebPath)
                        LoadConfigurationFromURL(configUri);
                    else
                    {
                        ILogger logger = ObjectProvider.GetInstance<ILogger>();
                        // The existence check comes first, so a missing file is logged at
                        // Information level and a file that fails to load is logged as a Warning.
                        if (ObjectProvider.GetInstance<IFile>().Exists(mainConfigurationFile))
                        {
                            if (!parameters.LoadConfigFile(mainConfigurationFile))
                                logger.Warning("Failed to load configuration from [" + mainConfigurationFile + "]. Use default parameters");
                        }
                        else
                        {
                            logger.Information("Cannot find [" + mainConfigurationFile + "]. Use default parameters");
                        }
                    }
                }
                
                // The command line is always processed, whether the file step succeeded, failed or
                // was skipped.
                if (!parameters.CallLoadCommandLine())
                    res = -120;

                return res;
            }
        }
        #endregion Methods

    } // class ConfigurationManagerEx
} // namespace QUADARIO.EikonDM.Configuration
