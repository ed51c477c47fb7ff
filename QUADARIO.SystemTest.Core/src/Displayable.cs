/*
 * Base for runnable items with a title, group, tooltip and visibility. Run and Reset do nothing
 * here, and subclasses raise the Executed event through OnExecuted.
 */
using System;

namespace QUADARIO.SystemTest
{
    public class Displayable : IDisplayable
    {
        protected string _title;
        protected string _groupName;
        protected bool _visible = true;

        public Displayable()
        {
        }

        public string Title
        {
            get
            {
                // A title that was never set reads as "?".
                return _title == null ? "?" : _title;
            }
            set
            {
                if (value != _title)
                    _title = value;
            }
        }

        public bool IsVisible
        {
            // Items are visible by default; these setters store the new value without raising any
            // change notification.
            get { return _visible; }
            set
            {
                if (value != _visible)
                    _visible = value;
            }
        }

        public string Tooltip { get; set; }

        public virtual void Run()
        {
        }

        public virtual void Reset()
        {
        }

        public virtual bool Is(TestStatus status)
        {
            return false;
        }

        public string GroupName
        {
            get { return _groupName; }
            set
            {
                if (value != _groupName)
                    _groupName = value;
            }
        }

        public event EventHandler Executed;

        protected void OnExecuted()
        {
            // Copying the delegate first means a handler removed after the null check cannot lead
            // to a call on null.
            EventHandler handler = Executed; 
 	        if (handler != null)
            {
		        handler(this, EventArgs.Empty);
	        }
        }

    }
}
