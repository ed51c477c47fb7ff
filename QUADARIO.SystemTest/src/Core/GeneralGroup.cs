/*
 * Concrete group and subgroup types that store the ids passed to them; each base constructor takes
 * the DisplayableList, and SubGroup's adds the new object to that list.
 */
using QUADARIO.SystemTest.Groups;
using QUADARIO.SystemTest.SubGroups;

namespace QUADARIO.SystemTest.Core
{
    public class GeneralSubGroup : SubGroup
    {
        public GeneralSubGroup(string id, string parentId, DisplayableList list) : base(list)
        {
            _groupId    = id;
            _parentGroupId = parentId;
        }
    }

    public class  GeneralGroup : Group
    {
        public GeneralGroup(string id, QUADARIO.SystemTest.DisplayableList list) : base(list)
        {
            _groupId = id;
        }
    }
}
