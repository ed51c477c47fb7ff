/*
 * Gives callers one shared progress and message object, created on first use, whose reporting
 * methods accept messages and step counts but perform no action.
 */
using System;

namespace QUADARIO.EikonDM.Progress
{
    class ProgressBar
    {
        /// <summary>
        /// Stays null until Instance is first read, then holds that single object.
        /// </summary>
        private static ProgressBar _Instance;
        
        private ProgressBar()
        {
        }

        public static ProgressBar Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ProgressBar();
                }
                return _Instance;
            }
        }


        /// <summary>
        /// Information, Warning, Error and Trace all ignore their format and arguments and return
        /// true.
        /// </summary>
        public bool Information(string format, params object[] args)
        {
            return true;
        }
        public bool Warning(string format, params object[] args)
        {
            return true;
        }
        public bool Error(string format, params object[] args)
        {
            return true;
        }
        public bool Trace(string format, params object[] args)
        {
            return true;
        }
        /// <summary>
        /// StartLevel, Step and CloseLevel keep no state, so calls need no matching order.
        /// </summary>
        public void StartLevel(Int32 steps)
        {
        }
        public void Step(string comment)
        {
        }
        public void CloseLevel()
        {
        }

        public void WarningBox(string message) {
        }
    }
}
