/*
 * Shows a startup animation dialog while an installation is pending in an interactive session. The
 * constructor decides once whether the animation applies and sets the dialog title. Show creates a
 * named mutex and displays the dialog only if that call created it, so a second instance that
 * finds the mutex already there shows nothing. Dispose closes the dialog and releases the mutex
 * handle, so the expected order is construct, Show, then Dispose.
 */
namespace QUADARIO.EikonDM.Utilities
{
    using System;
    using System.Threading;
    using QUADARIO.EikonDM.UI;

    /// <summary>
    /// Utility class to show Startup animation
    /// </summary>
    internal class StartupAnimation : IDisposable
    {
        #region variables

        private readonly bool _shouldShowAnimation;
        private readonly IAnimationDialog _animationDialog;
        private Mutex _mutex;

        #endregion

        #region constructor

        /// <summary>
        /// Sets variables
        /// </summary>
        /// <param name="theEikonDm">eikonDM: this is required to get workflow </param>
        public StartupAnimation(IEikonDM theEikonDm)
        {
            // Stays false for a null argument, with no pending installation or in a
            // non-interactive process, and then Show and Dispose do nothing.
            _shouldShowAnimation = false;
            if (theEikonDm == null) 
            {
                return;
            }
            
            theEikonDm.parameters.GetValue("_execute");
            string workFlow = theEikonDm.parameters.GetValue("_installWorkflow");

            //if workflow is case sensitive
            if (string.IsNullOrEmpty(workFlow))
            {
                workFlow = theEikonDm.parameters.GetValue("_InstallWorkflow");
            }

            if (!theEikonDm.IsPendingInstallation() || !Environment.UserInteractive)
            {
                return;
            }

            _shouldShowAnimation = true;

            _animationDialog = theEikonDm.AnimationDialog;
            _animationDialog.SetTitle(theEikonDm.GetMessage("STARTINGPRODUCT_MSG"));
        }


        #endregion

        /// <summary>
        /// Show startup animation
        /// </summary>
        public void Show()
        {
            if (!_shouldShowAnimation)
            {
                return;
            }

            bool result;
            // result is true only when this call created the mutex; the handle is kept in a field
            // so the name stays taken until Dispose.
            _mutex = new Mutex(true, "{752F7281-A8AC-4C53-AE75-C4D9D539040D}", out result);

            if (result)
            {
                _animationDialog.Show();
            }
        }

        /// <summary>
        /// Clean up resources
        /// </summary>
        public void Dispose()
        {
            // Close runs whenever the animation applied, even if Show found the mutex already
            // present or was never called.
            if (_shouldShowAnimation && _animationDialog != null)
            {
                _animationDialog.Close();
            }

            if (_mutex != null)
            {
                _mutex.Dispose();
            }
        }
    }
}
