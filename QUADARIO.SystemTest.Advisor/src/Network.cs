/*
 * Follows the same loading path as the certificate and registry group, but keeps only tests tagged
 * "#group.network.advisor" and titles itself "Network". A configuration starts the plugin tests,
 * loads all tests into a scratch list and appends the matches to the caller's list. A null one is
 * only logged. On finalization it calls the plugin's Term method.
 */
using QUADARIO.SystemTest.Advisor.Utils;
using QUADARIO.SystemTest.Groups;
using System.Linq;


namespace QUADARIO.SystemTest.Advisor
{
    public class Network : QUADARIO.SystemTest.Groups.Group
    {
        private const string NetworkGroupNameConstant = "Network";
        private const string NetworkGroupIdConstant = "#group.network.advisor";
        
        public Network(DisplayableList list, IConfiguration configuration) : base(list)
        {
            _title = NetworkGroupNameConstant;
            _groupId = NetworkGroupIdConstant;
            _groupName = NetworkGroupNameConstant;
            if (configuration != null)
            {
                PluginDrEikon.InitTests();
                ConfigurationLoader loader = new ConfigurationLoader();
                DisplayableList rlist = new DisplayableList();
                ConfigurationReader.LoadTests(loader, rlist, configuration);
                foreach (Group group in rlist.OfType<Group>())
                {
                    foreach (Group subgroup in group.GroupList)
                    {
                        foreach (Test test in subgroup.TestList)
                        {
                            // The id match is exact and case-sensitive. A test tagged for the
                            // other group, such as "#group.advisor", is skipped here even though
                            // it came from the same configuration load.
                            if (test.GroupId == NetworkGroupIdConstant)
                            {
                                list.Add(test);
                            }
                        }
                    }
                }
            }
            else
            {
                Logger.Error("Unable to load Advisor tests because of null configuration.");
            }
        }

        ~Network()
        {
            PluginDrEikon.Term();
        }
    }
}
