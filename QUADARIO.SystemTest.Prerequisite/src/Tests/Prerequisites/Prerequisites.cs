namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    /// <summary>
    /// The prerequisites group; its software subgroup adds the prerequisite tests to the list.
    /// </summary>
    public class Prerequisites : Groups.Group
    {
        /// <summary>
        /// Every suite that loads this group gets the same tests.
        /// </summary>
        public Prerequisites(DisplayableList list, SystemTestSuite suite)
            : base(list)
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_GROUP_PREREQUISITES;
            _groupId = "#group.prerequisites";
            _groupName = "Prerequisites";
            new PrerequisitesSoftware(list);
        }
    }
}
