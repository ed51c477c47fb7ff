/*
 * Shows a startup animation dialog while a pending update or pending install workflow runs
 * interactively. The constructor decides once whether the animation applies and prepares the
 * dialog. Show displays it only when this process is the first to create a named global mutex, and
 * Dispose closes the dialog and releases the mutex. Callers therefore construct, call Show and
 * then dispose.
 */
using System;
using QUADARIO.EikonDM.Controller;
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Tools
{
    internal class StartupAnimation : IDisposable
    {
        private readonly bool _shouldShowAnimation;
        private readonly IAnimationDialog _animationDialog;
        private IMutex _mutex;

        internal StartupAnimation()
        {
            _shouldShowAnimation = false;
            // The animation is skipped in non-interactive processes, such as services, and when
            // the workflow passed as a parameter is not a pending one.
            if (!IsPendingInstallation() || !Environment.UserInteractive)
            {
                return;
            }

            _shouldShowAnimation = true;
            _animationDialog = new AnimationDialogEx();

            _animationDialog.SetTitle(ObjectProvider.GetInstance<IMessagesManager>().GetMessage(@"STARTINGPRODUCT_MSG"));
        }

        public void Show()
        {
            if (!_shouldShowAnimation)
            {
                return;
            }

            var mt = ObjectProvider.GetInstance<IMutex>();
            _mutex = mt.CreateGlobalMutex(@"{752F7281-A8AC-4C53-AE75-C4D9D539040D}");

            // A process that opens an already existing mutex stays silent, so concurrent starts
            // show a single dialog.
            if (_mutex.IsNewlyCreated())
            {
                _animationDialog.Show();
            }
        }

        public void Dispose()
        {
            if (_shouldShowAnimation && _animationDialog != null)
            {
                _animationDialog.Close();
            }

            if (_mutex != null)
            {
                _mutex.Dispose();
            }
        }

        /// <summary>
        /// True when the install workflow path given as a parameter equals the product's pending
        /// updates XML or pending install workflow XML path, ignoring case; products whose paths
        /// are not EikonPath4X never count as pending.
        /// </summary>
        private bool IsPendingInstallation()
        {
            var productManager = ObjectProvider.GetInstance<IProductManager>();
            Product product = productManager.GetCurrentProduct();

            var paths  = product.Info.Paths as EikonPath4X;
            if (paths == null)
            {
                return false;
            }

            string installWorkflowFromParameter = InstallWorkflow.GetPathFromParameter();
            return string.Equals(installWorkflowFromParameter, paths.PendingUpdatesXmlFile,
                                 StringComparison.InvariantCultureIgnoreCase)
                   || string.Equals(installWorkflowFromParameter, paths.PendingInstallWorkflowXmlFile,
                                    StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
