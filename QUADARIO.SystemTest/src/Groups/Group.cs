using System.ServiceProcess;
using System.Collections.Generic;

namespace QUADARIO.SystemTest.Groups
{
    /// <summary>
    /// There are 3 types of groups defined
    /// </summary>
    public class Group : Displayable
    {
        /// <summary>
        /// Identification of group
        /// </summary>
        protected string _groupId;

        /// <summary>
        /// Id field. was once required by TAF XML
        /// </summary>
        public string Id
        {
            // A group with no id reads as "?", matching Title's fallback.
            get { return _groupId != null ? _groupId : "?"; }
        }

        /// <summary>
        /// DO NOT USE
        /// </summary>
        protected Group()
        {
        }

        /// <summary>
        /// Constructor that called from derrived class and will insert object into list object
        /// </summary>
        /// <param name="list">List where add new group</param>
        protected Group(DisplayableList list)
        {
            // Registration happens in the constructor, so every group built this way is already in
            // the list before the derived constructor body runs.
            list.Add(this);
        }
    }
}
