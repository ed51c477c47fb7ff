/*
 * Applies a patch file to a folder through a native patch call, passing either the given paths or
 * their short forms. RtPatch first asks RTPatchSupportLongPath whether patchw32.dll in the current
 * product's bin folder is at least version 12.10. If it is not, both paths are converted with
 * GetShortPath before being quoted into one argument string. Any failure in either method is
 * logged and returns false.
 */
using System;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.PInvokes;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Tools.IO
{
    internal class DiffTool : IDiffTool
    {
        private readonly INativeMethods _nativeMethods;
        private readonly IPath _pathTool;
        private readonly IFile _fileTool;
        private readonly ILogger _logger;

        internal DiffTool()
        {
            _nativeMethods = ObjectProvider.GetInstance<INativeMethods>();
            _pathTool = ObjectProvider.GetInstance<IPath>();
            _fileTool = ObjectProvider.GetInstance<IFile>();
            _logger = ObjectProvider.GetInstance<ILogger>();
        }

        public bool RtPatch(string baseFolder, string rtpatchFile)
        {
            try
            {
                var isSupportLongPath = RTPatchSupportLongPath();

                var shortPath = isSupportLongPath ? baseFolder : _pathTool.GetShortPath(baseFolder);
                var shortRtPatchPath = isSupportLongPath ? rtpatchFile : _pathTool.GetShortPath(rtpatchFile);

                // Each path is wrapped in double quotes so that spaces stay inside one argument.
                string args = "\"" + shortPath + "\"" + " " + "\"" + shortRtPatchPath + "\"";


                // Only a return code of zero counts as success.
                return _nativeMethods.RtPatchApply32NoCall(args) == 0;
            }
            catch (Exception e)
            {
                _logger.Error("RtPatch -> Error during apply patch: {1}", e.Message);
                return false;
            }
        }

        public bool RTPatchSupportLongPath()
        {
            try
            {
                var fileVersionInfo = ObjectProvider.GetInstance<IFileVersionInfo>();
                var productManager = ObjectProvider.GetInstance<Controller.IProductManager>();

                var installDirectory = productManager.GetCurrentProduct().EikonXml.BinFolder;
                var requestedVersion = new Version("12.10");
                var patchwDllPath = _pathTool.Combine(installDirectory, "patchw32.dll");
                // A missing dll means long paths are treated as unsupported, so the caller falls
                // back to short paths.
                if (!_fileTool.Exists(patchwDllPath))
                    return false;
                var info = fileVersionInfo.GetVersionInfo(patchwDllPath);
                var patchVersion = new Version(info.FileVersion);

                return (patchVersion >= requestedVersion);
            }
            catch (Exception e)
            {
                _logger.Information("RTPatchSupportLongPath() -> Cannot check the version of patchw32.dll: {1}", e.Message);
            }

            return false;
        }
    }
}
