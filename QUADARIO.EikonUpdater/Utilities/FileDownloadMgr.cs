using System;

namespace QUADARIO.EikonUpdater.Utilities
{
    /// <summary>
    /// Holds, for the whole process, whether download code may show dialog boxes to the user.
    /// </summary>
    public class FileDownloadMgr : IDisposable
    {
        internal static bool UIDialogBoxAllowed { get; private set; } = true;

        public void allowUIDialogBox(bool allow)
        {
            UIDialogBoxAllowed = allow;
        }

        public void Dispose()
        {
        }
    }
}
