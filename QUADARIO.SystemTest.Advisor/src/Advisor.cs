/*
 * Collects the configured tests tagged "#group.advisor" into the list this group is built on. When
 * a configuration is given, the constructor starts the plugin tests, loads every test into a
 * scratch list and copies the matching ones into the caller's list. A null configuration only logs
 * an error. The finalizer ends the plugin tests when the object is collected.
 */
using QUADARIO.SystemTest.Advisor.Utils;
using QUADARIO.SystemTest.Groups;
using System.Linq;

namespace QUADARIO.SystemTest.Advisor
{
    public class Advisor : QUADARIO.SystemTest.Groups.Group
    {
        private const string AdvisorGroupNameConstant = "Certificates & Registry Keys";
        private const string NetworkGroupNameConstant = "Network";
        private const string AdvisorGroupIdConstant = "#group.advisor";

        public Advisor(DisplayableList list, IConfiguration configuration) : base(list)
        {
            _title = AdvisorGroupNameConstant;
            _groupId = AdvisorGroupIdConstant;
            _groupName = AdvisorGroupNameConstant;
            if (configuration != null)
            {
                PluginDrEikon.InitTests();
                ConfigurationLoader loader = new ConfigurationLoader();
                DisplayableList rlist = new DisplayableList();
                ConfigurationReader.LoadTests(loader, rlist, configuration);
                // Only tests two levels down, in sub-groups of top-level Group entries, are
                // examined. Tests held directly by a top-level group are never copied.
                foreach (Group group in rlist.OfType<Group>())
                {
                    foreach (Group subgroup in group.GroupList)
                    {
                        foreach (Test test in subgroup.TestList)
                        {
                            if (test.GroupId == AdvisorGroupIdConstant)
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

        ~Advisor()
        {
           PluginDrEikon.TermTests();
        }
    }
}
