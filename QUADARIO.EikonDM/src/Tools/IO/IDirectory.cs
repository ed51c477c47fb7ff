/*
 * Directory operations returning bools or paths, plus a minimal directory view whose Parent can be
 * followed upward.
 */
using System.IO;
using System.Security.AccessControl;

namespace QUADARIO.EikonDM.Tools.IO
{
    interface IDirectoryInfo
    {
        string FullName { get; }
        IDirectoryInfo Parent { get; }
    }

    interface IDirectory
    {                  
        bool Exists(string path);
        /// <summary>
        /// recursive defaults to true, so Delete(path) removes contents too, unlike
        /// Directory.Delete(path) in System.IO.
        /// </summary>
        bool Delete(string path, bool recursive = true);
        bool DeleteIfEmpty(string path);
        /// <summary>
        /// copyIfFailed defaults to true; overWrite has no default.
        /// </summary>
        bool Move(string source, string destination, bool overWrite, bool copyIfFailed = true);
        /// <summary>
        /// recursive defaults to false here, the opposite of Delete.
        /// </summary>
        bool Copy(string source, string destination, bool overWrite, bool recursive = false);
        bool CreateDirectory(string path);
        bool IsThereAnyFilesInDirectory(string path);
        IDirectoryInfo GetParent(string path);
        string GetParentDirectory(string path);
        string[] GetFiles(string path, string searchPattern, SearchOption searchOption);
        string[] GetDirectories(string path, string searchPattern, SearchOption searchOption);
        bool DeleteDirectoriesByPattern(string path, string searchPattern, SearchOption searchOption);        
        string GetRootFolder(string path); 
    }
}
