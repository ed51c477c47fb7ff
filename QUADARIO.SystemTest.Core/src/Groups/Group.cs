/*
 * Displayable group whose Id falls back to "?" until a subclass sets _groupId; one constructor
 * adds the group to a given list.
 */
namespace QUADARIO.SystemTest.Groups
{
    public class Group : Displayable
    {
        protected string _groupId;

        public string Id
        {
            get
            {
                return _groupId ?? "?";
            }
        }

        protected Group()
        {
        }

        protected Group(DisplayableList list)
        {
            list.Add(this);
        }
    }
}
