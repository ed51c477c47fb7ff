#region Using Directives


#endregion

namespace QUADARIO.SystemTest.SubGroups
{
    /// <summary>
    /// The core class for all test-subgroups in Milestone.
    /// </summary>
    public class SubGroup : Displayable
    {
        #region Constructors and Destructor

        /// <summary>
        /// Creates a new SubGroup object and put it into a
        /// DisplayableList object.  This object is the one
        /// used to drive screen display, and is filled with
        /// all the Milestone test results when you click the
        /// Test button.
        /// </summary>
        /// <param name="list">
        /// The DisplayableList object where you want the new 
        /// SubGroup object put into.
        /// </param>
        protected SubGroup(DisplayableList list) : base()
        {
            // Every subgroup adds itself to the list on construction, so creating one is enough to
            // list it.
            list.Add(this);
        }

        #endregion

        protected string _parentGroupId;

        /// <summary>
        /// Identification value of a given subgroup basing on its title.
        /// </summary>
        protected string _groupId;

        public string Id
        {
            // Reports ? when no id was set.
            get { return _groupId ?? "?"; }
        }
    }
}
