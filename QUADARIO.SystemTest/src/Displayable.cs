using System.Xml.XPath;

namespace QUADARIO.SystemTest
{
    /// <summary>
    /// This class is basically the same as IDisplayable but it is
    /// a class for it. It implements the basic (generic) behaviour.
    /// </summary>
    public class Displayable
    {
        /// <summary>
        /// User readable string
        /// </summary>
        protected string _title;

        /// <summary>
        /// User readable string
        /// </summary>
        public string Title
        {
            // A null title reads as "?" so displays never show an empty label; setting null again
            // keeps the getter returning "?".
            get { return (_title == null) ? "?" : _title; }
            set
            {
                if (value != _title)
                {
                    _title = value;
                }
            }
        }

        /// <summary>
        /// Called from Page constructor to start it. Used only on top level tests (Each super test os a separate Page)
        /// </summary>
        public virtual void Run()
        {
        }

        /// <summary>
        ///  Everything (defined by derived class)
        /// </summary>
        public virtual void Reset()
        {
        }

        /// <summary>
        /// Is in specified state?
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        public virtual bool Is(TestStatus status)
        {
            // The base class is never in any state; derived classes override this to report their
            // own status.
            return false;
        }

        /// <summary>
        /// Name for group
        /// </summary>
        protected string _groupName;

        /// <summary>
        /// Name for group
        /// </summary>
        public string GroupName
        {
            // Unlike Title and Id, a missing group name is returned as null, not "?".
            get { return _groupName; }
            set
            {
                if (value != _groupName)
                {
                    _groupName = value;
                }
            }
        }

    }
}
