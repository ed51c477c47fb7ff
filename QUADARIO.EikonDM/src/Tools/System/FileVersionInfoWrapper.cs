/*
 * Exposes three version-resource strings of a file; the public constructor makes an empty object
 * whose GetVersionInfo returns a wrapper holding that file's data.
 */
using System.Diagnostics;

namespace QUADARIO.EikonDM.Tools.System
{
    class FileVersionInfoWrapper : IFileVersionInfo
    {
        private readonly FileVersionInfo _info;

        public FileVersionInfoWrapper()
        {
        }

        private FileVersionInfoWrapper(FileVersionInfo info)
        {
            _info = info;
        }

        public IFileVersionInfo GetVersionInfo(string fileName)
        {
            return new FileVersionInfoWrapper(FileVersionInfo.GetVersionInfo(fileName));
        }

        /// <summary>
        /// Read these only on objects returned by GetVersionInfo; the empty object has no info
        /// behind it.
        /// </summary>
        public string FileDescription
        {
            get { return _info.FileDescription; }
        }

        public string OriginalFilename
        {
            get { return _info.OriginalFilename; }
        }

        public string FileVersion
        {
            get { return _info.FileVersion; }
        }
    }
}
