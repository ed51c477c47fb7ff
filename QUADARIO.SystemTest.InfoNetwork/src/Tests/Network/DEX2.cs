/*
 * Defines the DEX2 subgroup under the network group and adds its single data-retrieval test to the
 * shared list.
 */
namespace QUADARIO.SystemTest.Tests.Network
{
    using QUADARIO.SystemTest;
    using QUADARIO.SystemTest.Messages;
    using QUADARIO.SystemTest.SubGroups;

    #region DEX2

    public class DEX2 : SubGroup
    {
        public DEX2(DisplayableList list)
            : base(list)
        {
            this._title = Messages.TESTMSG_DC_TITLE_GROUP_DEX2;

            this._parentGroupId = "#group.network";
            this._groupId = "#group.dex2";
            this._groupName = "network";

            list.Add(new DataRetrieval());
        }
    }

    #endregion DEX2
}
