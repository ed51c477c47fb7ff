/*
 * Sends update data to the update server together with the registration details it needs to
 * connect. SendData takes the UUID from the registration info, serializes the data to JSON and
 * hands both to WriteUpgradeData. The registration info comes first from the
 * "_registerInformation" parameter, parsed as an update pipe message. If that parameter is empty,
 * it comes from the current product's update history XML, where RegisterInformation is
 * Base64-decoded and then deserialized from JSON. Both lookups catch every exception and only
 * trace it, so the caller always gets an info object, possibly empty or partly filled.
 */
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.EikonDMException;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Model;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Json;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Update;
using QUADARIO.EikonDM.Updater;
using QUADARIO.EikonUpdater;
using QUADARIO.EikonUpdater.Interface;

namespace QUADARIO.EikonDM.Controller
{
    class DeploymentPortal : IDeploymentPortal
    {
        private readonly IParameters _parameters = null;
        private readonly ILogger _logger = null;
        private readonly IUpdaterLogger _updaterLogger = null;
        private readonly IJsonTool _jsonTool = null;
        private readonly IEncoding _encoding = null;

        public DeploymentPortal()
        {
            // Each new portal initializes the updater instance from ObjectProvider before it
            // resolves the other services it keeps in fields.
            ObjectProvider.GetInstance<IEikonUpdater>().Initialize();
            _parameters = ObjectProvider.GetInstance<IParameters>();
            _logger = ObjectProvider.GetInstance<ILogger>();
            _updaterLogger = ObjectProvider.GetInstance<IUpdaterLogger>();
            _jsonTool = ObjectProvider.GetInstance<IJsonTool>();
            _encoding = ObjectProvider.GetInstance<IEncoding>();
        }

        /// <summary>
        /// Returns whatever WriteUpgradeData.SendData reports; connection settings and the UUID
        /// both come from GetRegisterInfo.
        /// </summary>
        public bool SendData(UpdatesData updatesData)
        {

            var writeUpgradeData = new WriteUpgradeData(_updaterLogger);
            WriteUpgradeData.WriteUpgradeInfo writeUpgradeInfo = GetRegisterInfo();
            // The UUID must be set before _jsonTool.Get serializes updatesData, or the payload
            // would carry the caller's value. Any UUID the caller set is replaced, with null when
            // no registration info was found.
            updatesData.UUID = writeUpgradeInfo.Uuid;
            return writeUpgradeData.SendData(writeUpgradeInfo, _jsonTool.Get(updatesData));
        }

        /// <summary>
        /// The parameter takes precedence; the local history file is read only when the parameter
        /// is null or empty.
        /// </summary>
        internal WriteUpgradeData.WriteUpgradeInfo GetRegisterInfo()
        {
            WriteUpgradeData.WriteUpgradeInfo writeUpgradeInfo = new WriteUpgradeData.WriteUpgradeInfo();
            try
            {
                string updPipeMsg = _parameters.GetValue("_registerInformation");
                if (!string.IsNullOrEmpty(updPipeMsg))
                {
                    // If parsing or any of the nested message/parameter accesses throws, the catch
                    // below returns the object with only the fields assigned before the failure.
                    UpdatePipeMessageObject upo = UpdatePipeMessageObject.LoadFromString(updPipeMsg);
                    writeUpgradeInfo.CookieName = upo.message.parameter.cookiename;
                    writeUpgradeInfo.CookieValue = upo.message.parameter.cookievalue;
                    writeUpgradeInfo.ProxyPassword = upo.message.parameter.proxypassword;
                    writeUpgradeInfo.ProxyServer = upo.message.parameter.proxyserver;
                    writeUpgradeInfo.ProxyUsername = upo.message.parameter.proxyusername;
                    writeUpgradeInfo.UpdateServerUrl = upo.message.parameter.updaterserverurl;
                    writeUpgradeInfo.Uuid = upo.message.parameter.uuid;
                }
                else
                {
                    writeUpgradeInfo = RetriveRegisterInfoFromLocalFile();
                }
            }
            catch(System.Exception ex)
            {
                // Failures are only traced, so callers cannot tell a failed lookup from an empty
                // registration.
                _logger.Trace(string.Format("Unable to get registrater information, error : {0}", ex.Message));
            }

            return writeUpgradeInfo;
        }
        /// <summary>
        /// Reads the update history XML path from the current product. Base64-decodes its
        /// RegisterInformation and deserializes the JSON result. Each failed step returns a fresh,
        /// empty info object.
        /// </summary>
        internal WriteUpgradeData.WriteUpgradeInfo RetriveRegisterInfoFromLocalFile()
        {
            WriteUpgradeData.WriteUpgradeInfo writeUpgradeInfo = new WriteUpgradeData.WriteUpgradeInfo();
            try
            {
                IXmlSerializer xmlSerializer = ObjectProvider.GetInstance<IXmlSerializer>();

                IProductManager productManager = ObjectProvider.GetInstance<IProductManager>();
                string updatesHistoryXml = productManager.GetCurrentProduct().ProductInfo.Paths.UpdatesHistoryXmlFile;
                UpdateHistoryXml uhx;
                // A missing or unloadable history file, or one without an UpdatesResult node,
                // yields the empty object without any trace message.
                if (!xmlSerializer.TryLoad(updatesHistoryXml, out uhx) || uhx.UpdatesResult == null)
                {
                    return writeUpgradeInfo;
                }

                string renewInfo = uhx.UpdatesResult.RegisterInformation;
                if (string.IsNullOrEmpty(renewInfo))
                {
                    _logger.Trace(string.Format("There is no register information in local file."));
                    return writeUpgradeInfo;
                }

                string result = string.Empty;
                // A false return means the text was not valid Base64; result is not used in that
                // case.
                if (!_encoding.ConvertStringFromBase64(renewInfo, out result))
                {
                    _logger.Trace(string.Format("Unable to convert to string."));
                    return writeUpgradeInfo;
                }

                // Replaces the default object entirely with whatever the JSON tool produces.
                writeUpgradeInfo = _jsonTool.JsonDeserializeWriteUpgradeInfo(result);
            }
            catch (System.Exception ex)
            {
                _logger.Trace(string.Format("Unable to get registrater information from local file, error : {0}", ex.Message));
            }
            return writeUpgradeInfo;
        }
    }
}
