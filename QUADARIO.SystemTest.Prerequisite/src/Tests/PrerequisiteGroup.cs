/*
 * Two constructors fill a caller-supplied DisplayableList with prerequisite test objects and set
 * the title, identifiers and name of the group they form. PrerequisitesSoftware is a subgroup
 * whose parent id is "#group.prerequisites". It adds a fixed sequence of software, browser,
 * network and framework checks, then a few more whose inclusion depends on the running mode and on
 * CommonUtil checks. PrerequisiteSupport adds a single check to the list it is given.
 */
using System;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.SubGroups;
using QUADARIO.SystemTest;

namespace QUADARIO.SystemTest.Tests {
    namespace Prerequisites {

        /// <summary>
        /// This is the group object for the prerequisite software test.
        /// </summary>
        public class PrerequisitesSoftware : SubGroup {
            /// <summary>
            /// Tests go into the same list handed to the base constructor, in the order written, so
            /// moving an Add line changes that test's position in the list.
            /// </summary>
            public PrerequisitesSoftware(DisplayableList list)
                : base(list) {
                _title = Messages.Messages.TESTMSG_DC_TITLE_GROUP_PREREQUISITES_SOFTWARE;
                // The parent id is the prefix of _groupId, which places this subgroup under the
                // prerequisites group.
                _parentGroupId = "#group.prerequisites";
                _groupId = "#group.prerequisites.software";
                _groupName = "Prerequisites";
                list.Add(new WmiService());
                list.Add(new OperatingSystem());
                list.Add(new ServicePack());
                list.Add(new ExcelVersion());
                list.Add(new PowerPointVersion());
                list.Add(new WordVersion());
                list.Add(new Office(null, null));
                list.Add(new OperatingSystemLanguage());
                list.Add(new VBAVersion());
                list.Add(new ExcelVBA());
                list.Add(new MSIVersion());
                list.Add(new MSXML3Version());
                list.Add(new MSXML6Version());
                list.Add(new BrowserVersion());
                list.Add(new IETempFolder());
                list.Add(new DeleteBrowsingHistoryOnExit());
                list.Add(new BrowserJavaScript());
                list.Add(new EnableHTTP11());
                list.Add(new HttpsConnection());
                list.Add(new SolnetoDomainConnection());
                list.Add(new EnableProxyHTTP11());
                list.Add(new DotNetCacheSSLPages());
                list.Add(new LegacyCyvaVioProducts());
                list.Add(new DotNetFrameworkVersion());
                // KB2580188Installation is skipped only in OnlyLiteForCheckUpdate mode.
                if (SystemTestProxy.Instance.RunningMode != SystemTestMode.OnlyLiteForCheckUpdate) {
                    list.Add(new QUADARIO.SystemTest.Prerequisite.Tests.PrerequisiteSoftware.KB2580188Installation());
                }
                // Both conditions must hold, so a check-update run in OnlyLiteForCheckUpdate mode
                // still skips this test.
                if (SystemTestProxy.Instance.RunningMode != SystemTestMode.OnlyLiteForCheckUpdate && Utils.CommonUtil.IsRunningByCheckUpdate()) {
                    list.Add(new QUADARIO.SystemTest.Prerequisite.Tests.PrerequisiteSoftware.InstalledMicrosoftInstallerTransform());
                }
                // These two connection tests depend only on IsRunningSystemTest, not on the
                // running mode checked above.
                if (Utils.CommonUtil.IsRunningSystemTest()) {
                    list.Add(new PelmevanConnectionInternet());
                    list.Add(new PelmevanConnectionPrivateNetwork());
                }
            }

        }

        /// <summary>
        /// This is the group object for the prerequisite support test.
        /// </summary>
        public class PrerequisiteSupport : Groups.Group {
            /// <summary>
            /// Unlike the software subgroup, this derives from Groups.Group and sets no parent
            /// group id.
            /// </summary>
            public PrerequisiteSupport(DisplayableList list)
                : base(list) {
                _title = Messages.Messages.TESTMSG_DC_TITLE_GROUP_PREREQUISITES;
                _groupId = "#group.prerequisites.support";
                _groupName = "Prerequisites";
                list.Add(new Eikon4Ready());
            }
        }
    }
}
