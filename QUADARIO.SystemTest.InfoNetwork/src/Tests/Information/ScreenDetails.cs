/*
 * Collects information about all attached screens. It takes their basic data, tries to add
 * friendly names, and orders them with the primary screen first, then by id. It builds two strings
 * from that order: a display description kept in a static field, and a debug string returned as
 * the raw value. RunTestCase reruns the collection for its side effects and returns the list
 * ordered by id only. ToJson turns each screen with a non-zero id into a SCRN{id}RES entry.
 */
using System;
using System.Text;
using System.Collections.Generic;
using QUADARIO.SystemTest.OpsConsole.Core;
using Status = QUADARIO.SystemTest.TestStatus;

namespace QUADARIO.SystemTest.Tests.Information
{
    using System.Linq;


    /// <summary>
    /// Screen Details
    /// </summary>
    public class ScreenDetails : BaseTestCase<List<Utils.ScreenInfo>>
    {
        /// <summary>
        /// Set by GetScreenInformations. It stays null until a retrieval succeeds, and it keeps the
        /// previous list if the basic retrieval throws.
        /// </summary>
        private List<Utils.ScreenInfo> screenInfoList; 
        #region Private fields
        /// <summary>
        /// Static, so it is shared by every instance. The constructor clears it, and ProcessValue
        /// reads whatever the last GetScreenInformations call stored here, so GetValue must run
        /// first.
        /// </summary>
        private static string _screenDetailsDescription = String.Empty;

        #endregion

        #region Constructors

        public ScreenDetails()
            : base("SCRNRES")
        {
            this._title = Messages.Messages.TESTMSG_DC_TITLE_TEST_142;
            this._groupId = "#group.information.system";
            this._testId = "142";
            this._defaultDescription = Messages.Messages.TESTMSG_DEFAULT_DESCRIPTION_TEST_142;
            this._groupName = "information";
            _screenDetailsDescription = string.Empty;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Gets the value.
        /// </summary>
        protected override void GetValue()
        {
            this.RawValue = this.GetScreenInformations();
        }

        protected override void ProcessValue()
        {
            this._status = Status.PASSED;
            this._description = _screenDetailsDescription;
        }

        #endregion

        #region Private Methods

        private static bool IsOperationError(int error)
        {
            return error != 0;
        }

        /// <summary>
        /// Get the screen informations.
        /// </summary>
        /// <returns>The screen informations.</returns>
        private string GetScreenInformations()
        {
            string debugInfo = String.Empty;
            try
            {
                screenInfoList = Utils.ScreenInfoUtils.GetBasicInfoOfAllScreens();
                try
                {
                    // A friendly-name failure is only logged. The screens keep whatever names the
                    // basic retrieval gave them, and processing continues.
                    Utils.ScreenInfoUtils.RetrieveScreenFriendlyNames(screenInfoList);
                }
                catch (Exception exp)
                {
                    Logger.Error("ScreenDetail.RetriveFriendlyName(): " + exp.ToString());
                }
                // Sorting descending on the boolean puts the primary screen first. For example,
                // screens with id 1 and id 2 where id 2 is primary come out as 2, then 1.
                List<Utils.ScreenInfo> orderedByVisiblePrimary = screenInfoList.OrderByDescending(eachScreen => eachScreen.IsPrimary).ThenBy(eachScreen => eachScreen.Id).ToList();
                _screenDetailsDescription = GetDisplayResult(orderedByVisiblePrimary.ToList());
                debugInfo = GetDebugInfo(orderedByVisiblePrimary.ToList());
            }
            catch (Exception e)
            {
                Logger.Error("ScreenDetails.GetScreenInformations():" + e.ToString());
                // On failure the description keeps its earlier value, and this text becomes the
                // raw value.
                debugInfo = "Unable to retrieve screen details";
            }

            return debugInfo;
        }

        private static string GetDebugInfo(IList<Utils.ScreenInfo> screenInfoList)
        {
            StringBuilder debugInfo = new StringBuilder();
            for (int i = 0; i < screenInfoList.Count; i++)
            {
                // A comma is written before every entry except the first.
                if (debugInfo.Length != 0)
                {
                    debugInfo.Append(",");
                }

                debugInfo.Append("{")
                    .Append("Primary Screen=")
                    .Append(screenInfoList[i].IsPrimary.ToString())
                    .Append(",")
                    .Append(screenInfoList[i].Bound.ToString())
                    .Append("}");
            }

            if (debugInfo.Length != 0)
            {
                // The wrapper is added only when at least one entry exists, so an empty list gives
                // an empty string. One screen gives "Screens:[{Primary Screen=True,<bounds>}]".
                debugInfo.Insert(0, "Screens:[").Append("]");
            }

            return debugInfo.ToString();
        }

        private static string GetDisplayResult(IList<Utils.ScreenInfo> screenInfoList)
        {
            StringBuilder screeninfoStr = new StringBuilder();
            for (int i = 0; i < screenInfoList.Count; i++)
            {
                // Only the primary screen gets "(Main)". The others start with a bare space, so
                // two screens give "(Main) A: 1920x1080,  B: 1280x1024".
                screeninfoStr.Append(screenInfoList[i].IsPrimary ? "(Main)" : string.Empty).Append(" ").Append(screenInfoList[i].FriendlyName)
                    .Append(":").Append(" ").Append(screenInfoList[i].Bound.Width).Append("x").Append(screenInfoList[i].Bound.Height);
                if (i < screenInfoList.Count - 1)
                {
                    screeninfoStr.Append(", ");
                }
            }

            return screeninfoStr.ToString();
        }
        #endregion

        protected override List<Utils.ScreenInfo> RunTestCase()
        {
            // The returned debug text is ignored. The call runs to refresh screenInfoList and the
            // static description.
            this.GetScreenInformations();
            if (screenInfoList == null)
            {
                return new List<Utils.ScreenInfo>();
            }
            // Ordered by id alone, which differs from the primary-first order used for the
            // description.
            return screenInfoList.OrderBy(x => x.Id).ToList();
        }

        protected override string ToJson(List<Utils.ScreenInfo> screenInfos)
        {
            if (screenInfos == null)
            {
                return string.Empty;
            }
            // Builds one JSON string per screen and joins them with newlines. For example, id 1 at
            // 1920x1080 gives StatName "SCRN1RES" and Value "1920 x 1080". Screens with id 0 are
            // skipped, and an empty list gives an empty string.
            var jsonResults = string.Join(Environment.NewLine, screenInfos.Where(x => x.Id != 0).Select(x =>
                                                                        {
                                                                            return new JsonResultDataContract<string>
                                                                                       {
                                                                                           StatName = string.Format("SCRN{0}RES", x.Id),
                                                                                           Value = string.Format("{0} x {1}", x.Bound.Width, x.Bound.Height)
                                                                                       }.ToJsonString();
                                                                        })
                                                            );
            return jsonResults;
        }
    }
}
