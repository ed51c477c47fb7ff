/*
 * Decides which DirectWorkflow file the install uses and stores its path in
 * installInfo.PathToDirectWorkflow, the value ExtractEikPackagesTask reads next. GetPath tries its
 * sources in a fixed order: an eik given through the _eikPath parameter, then an http or https
 * workflow parameter, then a DirectWorkflow.xml inside the _webStartPath folder, and finally the
 * web-install path. When a UI object is present, Run also starts this step's progress display
 * before the path is resolved.
 */
using System;
using System.Windows;
using QUADARIO.EikonDM.Common;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.UI;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask
{
    partial class ManageDirectWorkflowTask : PackageInstallerTask
    {
        internal override int Run()
        {
            using (new BlocLog("ManageDirectWorkflowTask.Run"))
            {
                var installInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                var uiObject = ObjectProvider.GetInstance<IUIObject>();
                // Manage DirectWorkflow.xml
                if (uiObject != null)
                {
                    // The UI calls are skipped when no UI object is registered, but the path is
                    // resolved either way.
                    uiObject.SetData("START_RANDOM_IMAGE", string.Empty);

                    var massageMgr = ObjectProvider.GetInstance<IMessagesManager>();
                    uiObject.StartProcessing(++installInfo.CurrentStep, installInfo.TotalStep, massageMgr.GetMessage("DownloadingProgress_MSG"));
                }

                installInfo.PathToDirectWorkflow = GetPath();
                ObjectProvider.GetInstance<Log.ILogger>().Information("The DirectWorkflow.xml path is " + installInfo.PathToDirectWorkflow);
                ObjectProvider.GetInstance<Log.ILogger>().Information("The ManageDirectWorkflow process has been completed.");

                return (int)InstallTaskErrorCode.SUCCESS;
            }
        }

        private string GetPath()
        {
            var param = ObjectProvider.GetInstance<IParameters>();
            var eikPathFromInstallerParam = param.GetValue("_eikPath");

            // An eik path passed in takes priority over every other source.
            if (!string.IsNullOrEmpty(eikPathFromInstallerParam))
            {
                return ManageDoubleClickEik(eikPathFromInstallerParam);
            }

            var pathFromDirectWorkflowParameter = Data.Xml.InstallWorkflow.GetPathFromParameter();
            Uri httpUri;

            // Only the http and https schemes qualify, so file URIs fall through to the web
            // start checks.
            bool isHttpUriForInstall = Uri.TryCreate(pathFromDirectWorkflowParameter, UriKind.Absolute, out httpUri)
                                       && (httpUri.Scheme == Uri.UriSchemeHttp || httpUri.Scheme == Uri.UriSchemeHttps);

            if (!string.IsNullOrEmpty(pathFromDirectWorkflowParameter))
            {
                if (isHttpUriForInstall)
                {
                    return ManageHttpInstall();
                }
            }

            var webStartPathFromInstallerParam = param.GetValue("_webStartPath");

            // Without _webStartPath no source remains, so the step fails with
            // DirectWorkflowNotFoundException.
            if (string.IsNullOrEmpty(webStartPathFromInstallerParam))
            {
                throw new EikonDMException.DirectWorkflowNotFoundException();
            }

            var path = ObjectProvider.GetInstance<IPath>();
            var file = ObjectProvider.GetInstance<IFile>();

            var directWoekFlowPath = path.Combine(webStartPathFromInstallerParam, "DirectWorkflow.xml");

            // A DirectWorkflow.xml found in the web start folder is used as it is and sets the
            // install method to Direct Install; otherwise ManageWebInstall supplies the path.
            if (file.Exists(directWoekFlowPath))
            {
                var instInfo = ObjectProvider.GetInstance<IPackageInstallationInfo>();
                instInfo.InstallMethod = "Direct Install";

                return directWoekFlowPath;
            }

            return ManageWebInstall();
        }

        /// <summary>
        /// Wraps a single eik in a generated workflow, so the double-click case follows the same
        /// extraction path as a full DirectWorkflow file.
        /// </summary>
        private string ManageDoubleClickEik(string eikPath)
        {
            using (new BlocLog("ManageDirectWorkflowTask.ManageDoubleClickEik"))
            {
                var path = ObjectProvider.GetInstance<IPath>();
                var param = ObjectProvider.GetInstance<IParameters>();
                var file = ObjectProvider.GetInstance<IFile>();

                var eikFileName = path.GetFileName(eikPath);

                // The file is named after the eik, so a.eik gives %TEMP%\a.eik.xml. Any file
                // already at that path is deleted before the new workflow is saved there.
                var dummyDirectWorkflowPath = path.Combine(param.ExpandValue("%TEMP%"), eikFileName + ".xml");

                if (file.Exists(dummyDirectWorkflowPath))
                {
                    file.Delete(dummyDirectWorkflowPath);
                }

                var directWorkflow = Data.Xml.InstallWorkflow.Create();

                // The generated workflow holds just this one RunTask, so extraction picks it up
                // only when the name ends in .eik.
                directWorkflow.Tasks.Add(new Data.Xml.RunTask { Filename = eikPath } as Data.Xml.InstallWorkflowTask);

                directWorkflow.Save(dummyDirectWorkflowPath);

                return dummyDirectWorkflowPath;
            }
        }
    }
}
