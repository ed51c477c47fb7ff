/*
 * Path helpers and folder operations together: combining, splitting and normalizing paths, short
 * and full forms, trailing-separator handling, and copy, move, delete and emptiness checks on
 * folders.
 */
using System.Collections.Generic;
using System.IO;

namespace QUADARIO.EikonDM.Tools.IO
{
    /// <summary>
    /// This interface is a wrapper around .NET Framework's Path Class.
    /// </summary>
    public interface IPath
    {
        char DirectorySeparatorChar { get; }

        string Combine(params string[] paths);

        string GetDirectoryName(string path);
        string GetFileName(string path);
        string GetFullPath(string path);
        string GetShortPath(string path);
        string GetExtension(string path);
        string GetRandomFileName();
        /// <summary>
        /// recursive defaults to false, as in IDirectory.Copy.
        /// </summary>
        bool CopyDirectory(string sourceFolder, string destinationFolder, bool overWrite, bool recursive = false);
        bool CreateDirectory(string path);
        string AddBackslash(string path);
        string RemoveTrailingSlash(string path);
        /// <summary>
        /// recursive has no default here, unlike IDirectory.Delete; onlyEmpty defaults to false.
        /// </summary>
        bool Delete(string path, bool recursive, bool onlyEmpty = false);
        /// <summary>
        /// Named Exist, not Exists as in IFile and IDirectory.
        /// </summary>
        bool Exist(string path);
        bool ForceDelete(string path);
        bool IsPathRooted(string path);
        /// <summary>
        /// forceReplace defaults to false.
        /// </summary>
        bool MoveDirectory(string sourceFolder, string destinationFolder, bool forceReplace = false);
        bool IsEmptyOfFiles(string path);
        bool IsDirectoryEmpty(string path);
        bool IsFullPath(string path);
        bool IsDirectory(string path);
        IEnumerable<string> GetSubDirectories(string path);
        string GetFullFilenameNoExpand(string defaultFolder, string fileName);
        char[] GetInvalidPathChars();
    }
}
