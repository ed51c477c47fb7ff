using global::System.IO;

namespace QUADARIO.EikonDM.Tools.IO
{
    /// <summary>
    /// IDirectoryInfo over DirectoryInfo; a null folder (above a drive root) gives a null Parent chain.
    /// </summary>
    internal class DirectoryInfoWrapper : IDirectoryInfo
    {
        private readonly DirectoryInfo _info;

        public DirectoryInfoWrapper(DirectoryInfo info)
        {
            _info = info;
        }

        public string FullName
        {
            get { return _info == null ? null : _info.FullName; }
        }

        public IDirectoryInfo Parent
        {
            get { return _info == null || _info.Parent == null ? null : new DirectoryInfoWrapper(_info.Parent); }
        }
    }
}
