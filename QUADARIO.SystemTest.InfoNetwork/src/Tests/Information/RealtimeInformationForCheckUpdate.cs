/*
 * Works out the market feed and OMM connection types as the check-update test 991. When the
 * delivery mode is not customer managed or hosted, GetValue reports the fixed pair NONE and RSSL.
 * Otherwise it loads the RFA file and has GetMFSession and GetOMMSession read the session
 * connection lists. Any exception clears both values, and SetRawValue turns a blank value into
 * "Error". ProcessValue reads the two fields that GetValue set and fails only one combination.
 */
using System;
using System.IO;
using QUADARIO.SystemTest.InfoNetwork.Tests.InformationTRSettings;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Information
{
    /// <summary>
    /// The test is need to check update Realtime test (use RT Market Data).
    /// </summary>
    public class RealtimeInformationForCheckUpdate : Test
    {
        private KobraProviderWrapper _provider;

        public RealtimeInformationForCheckUpdate()
        {
            _provider = new KobraProviderWrapper();

            _title = Messages.Messages.ADDITIONAL_TEST_FOR_CHECK_UPDATE_REALTIME;
            _groupId = "#group.information.rde";
            _testId = "991";
            _groupName = "information";
            _description = "%(runPropertyURI='value')";
        }

        /// <summary>
        /// Filled by GetValue and read by ProcessValue, so ProcessValue reflects the last GetValue
        /// call.
        /// </summary>
        private String _MFSession = String.Empty;
        private String _OMMSession = String.Empty;

        protected override void GetValue()
        {
            try
            {
                string deliveryMode = _provider.GetProperty("RDE_DELIVERY_MODE");
                // No RFA file is read here, and the NONE and RSSL pair passes ProcessValue.
                if (!DeliveryModeHelper.IsNotManagedByCyvaVioMode(deliveryMode))
                {
                    _MFSession = "NONE";
                    _OMMSession = "RSSL";

                    // Needed here because this return skips the SetRawValue call at the end.
                    SetRawValue(_MFSession, _OMMSession);
                    return;
                }

                RFAFileEx rfaFile = GetRFAFile();
                if (rfaFile == null)
                {
                    throw new Exception("Can not read an RFA configuration file.");
                }

                _MFSession = GetMFSession(rfaFile);
                _OMMSession = GetOMMSession(rfaFile);
            }
            catch (Exception)
            {
                //not show any message based on TK (main test run only for check update) 
                _MFSession = string.Empty;
                _OMMSession = string.Empty;
            }

            SetRawValue(_MFSession, _OMMSession);
        }
        /// <summary>
        /// Blank values become "Error". Example: "SSLED" and "NONE" give "Market Feed Session:
        /// SSLED; OMM Session: NONE".
        /// </summary>
        private void SetRawValue(string MFSession, string OMMSession) {
            if (String.IsNullOrWhiteSpace(MFSession)) {
                MFSession = "Error";
            }

            if (String.IsNullOrWhiteSpace(OMMSession))
            {
                OMMSession = "Error";
            }


            RawValue = "Market Feed Session: " + MFSession + "; OMM Session: " + OMMSession;
        }

        private RFAFileEx GetRFAFile()
        {
            // The main file is used when its path is set and the file exists; otherwise the
            // copy-to path is tried. If that path does not load either, null is returned and
            // GetValue reports both sessions as Error.
            string filePath = _provider.GetProperty("COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.RFA.CONFIGURATIONFILES.MAINFILE");
            if (String.IsNullOrWhiteSpace(filePath) || !FileExists(filePath))
                filePath = _provider.GetProperty("COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.RFA.CONFIGURATIONFILES.MAINFILECOPYTO");

            RFAFileEx rfaFile = new RFAFileEx();
            int code = rfaFile.LoadFromFile(filePath);
            if (code == 0)
            {
                return rfaFile;
            }

            return null;
        }

        //protected virtual for unit tests
        protected virtual bool FileExists(string path ) {
            return File.Exists(path);
        }

        /// <summary>
        /// Reads the first name in the OMM session's connectionList, then that connection's
        /// connectionType. Example: a list of "C1, C2" leads to "\Connections\C1\connectionType".
        /// The type found is returned as it is, RSSL is returned when the connection has no type,
        /// and NONE when the session has no list.
        /// </summary>
        protected virtual String GetOMMSession(RFAFileEx rfaFile)
        {
            string ommSessionName = _provider.GetProperty("COMMON.PIXL.CUSTOMERMANAGED.DEFAULT.RFA.OMMSESSIONNAME");
            if (String.IsNullOrWhiteSpace(ommSessionName))
            {
                ommSessionName = "XtraOMMSession";
            }

            // The "String" type strips the surrounding quotes, and "#n/a" marks a missing entry.
            string connectionList = rfaFile.GetValue("\\Sessions\\" + ommSessionName + "\\connectionList", "String", "#n/a");
            string[] connections = connectionList.Split(new[] { ',' });
            string connectionName = connections[0].Trim();

            string connectionType = "RSSL";
            if (connectionName == "#n/a")
            {
                connectionType = "NONE";
            }
            else
            {
                string connType = rfaFile.GetValue("\\Connections\\" + connectionName + "\\connectionType", "String", "#n/a");
                if (connType != "#n/a")
                {
                    connectionType = connType;
                }
            }

            return connectionType;
        }

        protected override void ProcessValue()
        {
            // Fails only when there is no OMM connection while the market feed session uses SSLED
            // or SASS3; "Error" values pass.
            _status = (_OMMSession == "NONE" && (_MFSession == "SSLED" || _MFSession == "SASS3")) ? TestStatus.Failed : TestStatus.Passed;
            _resultID = "tr.991.default";
        }

        /// <summary>
        /// Maps the first connection of the market feed session to SSLED or SASS3 by its exact
        /// name; any other name, or a missing list, yields NONE.
        /// </summary>
        protected virtual String GetMFSession(RFAFileEx rfaFile)
        {
            string marketfeedsessionName = _provider.GetProperty("COMMON.PIXL.CALLERIAMANAGED.DEFAULT.RFA.MARKETFEEDSESSIONNAME");
            if (String.IsNullOrWhiteSpace(marketfeedsessionName))
            {
                marketfeedsessionName = "XtraSession";
            }

            string connectionList = rfaFile.GetValue("\\Sessions\\" + marketfeedsessionName + "\\connectionList", "String", "#n/a");
            string[] connections = connectionList.Split(new[] { ',' });
            string connectionName = connections[0].Trim();

            switch (connectionName)
            {
                case "Connection_XTRA_SSLED": return "SSLED";
                case "Connection_XTRA_SASS3": return "SASS3";
                default: return "NONE";
            }

        }
    }
}
