/*
 * Deletes one file-system entry as a cleanup step. It chooses a recursive directory delete or a
 * single-file delete by what the path is when Run is called.
 */
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Tools.IO;

namespace QUADARIO.EikonDM.Controller.Cleanup
{
    internal class CleanupTaskForPath : ICleanupTask
    {
        private readonly string _path;

        internal CleanupTaskForPath(string path)
        {
            _path = path;
        }

        public void Run()
        {
            IPath path = ObjectProvider.GetInstance<IPath>();
            // The kind of entry is checked at Run time, not at construction. The delete therefore
            // matches what exists on disk at that moment.
            if (path.IsDirectory(_path))
            {
                ObjectProvider.GetInstance<IDirectory>().Delete(_path, true);
            }
            else
            {
                ObjectProvider.GetInstance<IFile>().Delete(_path);
            }
        }

        public bool IsForRecovery { get; set; }
    }
}
