using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.PInvokes;

namespace QUADARIO.EikonDM.Tools.IO
{
    /// <summary>
    ///     Additionnal methods for working with the Path class of the framework
    /// </summary>
    internal class PathWrapper : IPath
    {
        /// <summary>
        /// The native methods are used only by GetShortPath; the reboot-time delete calls
        /// NativeMethods statically.
        /// </summary>
        private readonly INativeMethods _nativeMethods;

        internal PathWrapper()
        {
            _nativeMethods = ObjectProvider.GetInstance<INativeMethods>();
        }

        public string Combine(params string[] paths)
        {
            try
            {
                // An invalid character or a null element gives an empty string, which callers may
                // then treat as a relative path.
                return Path.Combine(paths);
            }
            catch (Exception)
            {
                return String.Empty; 
            }
        }
        /// <summary>
        /// Removes the trailing '\'
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string RemoveTrailingSlash(string path)
        {
            // Example: "C:\a\\" becomes "C:\a", since all trailing backslashes are removed. A null
            // path throws.
            if (!path.EndsWith("\\"))
                return path;
            return path.TrimEnd('\\');
        }

        /// <summary>
        ///     Get the fullpath for a filename.
        ///     If filename already is a full path, return it
        ///     If filename is not a full path, concatenate fileName with defaultFolder and return it.
        /// </summary>
        /// <param name="defaultFolder"></param>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public string GetFullFilenameNoExpand(string defaultFolder, string fileName)
        {
            // Only the exact empty string short-circuits; a null file name reaches IsFullPath and
            // throws there.
            if (fileName == "")
                return "";

            // check if already containing a whole path
            if (IsFullPath(fileName))
                return fileName;
            // The folder is expanded but the file name is not, so only the folder may hold
            // parameters.
            Parameters.Instance.Expand(ref defaultFolder);
            return Path.Combine(defaultFolder, fileName);
        }

        /// <summary>
        ///     Test if path is a full path or not
        /// </summary>
        /// <param name="path">The path to test</param>
        /// <returns>Returns true if path is a full path / false otherwise</returns>
        public bool IsFullPath(string path)
        {
            if (path == "")
                return false;

            // The tests below run on the expanded value. For example, "C:\x" matches the drive
            // colon at index 1 and "\\srv\s" matches the leading double backslash.
            Parameters.Instance.Expand(ref path);
            if (path.IndexOf(":") == 1)
                return true;
            if (path.IndexOf("\\\\") == 0)
                return true;
            // These checks look for a marker character at index 1 of a path left after expansion.
            if (path.IndexOf("%") == 1)
                return true;
            if (path.IndexOf("[") == 1)
                return true;

            return false;
        }

        public bool IsDirectory(string path)
        {
            try
            {
                // A missing path throws and yields false, so it is not reported as a directory.
                FileAttributes attr = File.GetAttributes(path);

                //detect whether its a directory or file
                return ((attr & FileAttributes.Directory) == FileAttributes.Directory);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        ///     Add a backslash at the end of the string if needed ( string + "\" )
        /// </summary>
        /// <param name="path">The string on which to add the backslash</param>
        /// <returns>The string with the backslash</returns>
        public string AddBackslash(string path)
        {
            // If string already ends with a slash, return it
            var slashStr = Path.DirectorySeparatorChar.ToString();
            var altSlashStr = Path.AltDirectorySeparatorChar.ToString();

            // Forward slash is kept when the path already uses it, so a single style is used.
            // Example: "a/b" becomes "a/b/", and "C:\a" becomes "C:\a\".
            path = path.Trim();
            if (path.EndsWith(slashStr) || path.EndsWith(altSlashStr))
                return path;

            if (path.Contains(altSlashStr))
                return path + altSlashStr;

            return path + slashStr;
        }

        /// <summary>
        ///     Return a random file name
        /// </summary>
        /// <returns>A random file name without spaces</returns>
        public string GetRandomFileName()
        {
            // for the moment, temp path is limited to be in ascii
            return Path.GetRandomFileName();
        }

        /// <summary>
        ///     Copy files in a folder to another
        /// </summary>
        /// <param name="sourceFolder">The folder where to start the copy</param>
        /// <param name="destinationFolder">The destination folder</param>
        /// <param name="overWrite">If we need to overwrite the destination file / folder</param>
        /// <param name="recursive">True to make a recursive copy / false to copy only the files inside sourceFolder</param>
        /// <returns>True if success / false otherwise</returns>
        public virtual bool CopyDirectory(string sourceFolder, string destinationFolder, bool overWrite, bool recursive = false)
        {
            try
            {
                var dir = new DirectoryInfo(sourceFolder);
                if (!dir.Exists)
                    return false;

                // copy the files
                var files = dir.GetFiles();
                var dirs = dir.GetDirectories();

                // Make sure source folder has something to copy from
                if (files.Count(srcFile => srcFile != null) == 0)
                {
                    // Sub directories bust also be checked
                    if (dirs.Count(srcDir => srcDir != null) == 0)
                    {
                        // Returning false here also makes an empty subfolder report failure, so
                        // the recursive loop below skips empty subfolders before calling.
                        return false; // might be a lazy style, but this is an error
                    }
                }

                if (!Directory.Exists(destinationFolder))
                    Directory.CreateDirectory(destinationFolder);

                foreach (var srcFile in files)
                {
                    var destFile = Path.Combine(destinationFolder, srcFile.Name);
                    srcFile.CopyTo(destFile, overWrite);
                }

                if (!recursive)
                    return true;

                // copy the sub directories
                foreach (var srcDir in dirs)
                {
                    var destDir = Path.Combine(destinationFolder, srcDir.Name);
                    // Empty subfolders are skipped; any other subfolder failure fails the copy.
                    if (srcDir.GetFileSystemInfos().Length == 0)
                        continue;
                    if (!CopyDirectory(srcDir.FullName, destDir, overWrite, true))
                        return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        ///     Create a directory
        /// </summary>
        /// <param name="path">The path to the direcotroy to create</param>
        /// <returns>True if success / false otherwise</returns>
        public bool CreateDirectory(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        ///     Deletes an empty directory and, if indicated, any subdirectories and files
        ///     in the directory.
        /// </summary>
        /// <param name="path">The name of the directory to remove.</param>
        /// <param name="recursive">True to remove directories, subdirectories, and files in path.</param>
        /// <param name="onlyEmpty">True to delete only if files are empty directories</param>
        /// <returns>True if the directory has been deleted</returns>
        /// <remarks>The original Directory.Delete() method is the fastest way to delete, so migth be annoying if we can do a better job</remarks>
        public virtual bool Delete(string path, bool recursive, bool onlyEmpty = false)
        {
            // onlyEmpty removes empty folders bottom-up and leaves any folder that still holds
            // files. Otherwise attributes are cleared and Directory.Delete is used.
            try
            {
                // non empty check is because some dll remove the dir before trying to delete it
                // de so it would fail
                if (!Directory.Exists(path))
                    return false;

                // In this mode a folder that stays non-empty still returns true; true only means
                // no error occurred.
                if (onlyEmpty)
                {
                    if (recursive)
                    {
                        // Children are handled before the emptiness test, so a tree made only of
                        // empty folders is removed in one call.
                        foreach (var dir in EnumerateDirectories(path))
                        {
                            // if the subdirectory is also empty, delete it
                            Delete(dir, true, true);
                        }
                    }

                    // check if directory is empty
                    if (!EnumerateFileSystemEntries(path).Any())
                        // exception if directory is not empty
                        Directory.Delete(path, false);
                    return true;
                }

                // remove RO/Hidden attribute
                var directory = new DirectoryInfo(path) { Attributes = FileAttributes.Normal };

                // remove RO/Hidden attributes on content
                var content = directory.GetFileSystemInfos("*", SearchOption.AllDirectories);
                foreach (var item in content)
                    item.Attributes = FileAttributes.Normal;

                directory.Delete(recursive);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// NoInlining keeps the forced collection inside its own frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<string> EnumerateFileSystemEntries(string path)
        {
            IEnumerable<string> result = Directory.EnumerateFileSystemEntries(path);
            // Forces finalizers to run so that handles left open by earlier enumerations are
            // released before the delete. Enumeration itself is lazy and runs after this returns.
            GC.Collect(); // Only to auto-close opened file
            GC.WaitForPendingFinalizers();
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<string> EnumerateDirectories(string path)
        {
            IEnumerable<string> result = Directory.EnumerateDirectories(path);
            GC.Collect(); // Only to auto-close opened file
            GC.WaitForPendingFinalizers();
            return result;
        }

        /// <summary>
        ///     Returns true if the specified directory exists; otherwise, false.
        /// </summary>
        /// <param name="path">The path to test</param>
        /// <returns>True if the path exists / false otherwise</returns>
        public virtual bool Exist(string path)
        {
            try
            {
                return Directory.Exists(path);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        ///     Really delete a directory and, if indicated, any subdirectories and files
        ///     in the directory.
        /// </summary>
        /// <param name="path">The path to delete</param>
        /// <returns>True if the directory has been deleted</returns>
        public virtual bool ForceDelete(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                    return true;

                // A normal recursive delete is tried first; only if it fails is removal scheduled
                // for the next reboot.
                if (Delete(path, true)) // shallow delete first
                    return true;

                // this will delete on next reboot
                return RecursiveDeleteNextReboot(path);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        ///     Returns the directory information for the specified path string.
        /// </summary>
        /// <param name="path">The path of a file or directory.</param>
        /// <returns></returns>
        public string GetDirectoryName(string path)
        {
            try
            {
                return Path.GetDirectoryName(path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public string GetFileName(string path)
        {
            try
            {
                return Path.GetFileName(path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public string GetFullPath(string path)
        {
            try
            {
                return Path.GetFullPath(path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public string GetShortPath(string path)
        {
            try
            {
                // If the short form needs more than 255 characters, GetShortPathName fills
                // nothing, and the empty buffer comes back as an empty string.
                var longName = new StringBuilder(255); // Microsoft docs says 247, ^.... 255 should deal with UNC thigns
                // The return value is ignored, so a missing path also gives an empty string
                // instead of an error.
                _nativeMethods.GetShortPathName(path, longName, longName.Capacity);
                return longName.ToString();
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }

        /// <summary>
        ///     Gets the direct subdirectories of the specified directory.
        /// </summary>
        /// <param name="path">The directory to search.</param>
        /// <returns>The paths of the subdirectories. Null if an error occurs.</returns>
        public virtual IEnumerable<string> GetSubDirectories(string path)
        {
            try
            {
                return Directory.GetDirectories(path, "*", SearchOption.TopDirectoryOnly);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        ///     Test if there is no file in the folder (also in subfolders)
        /// </summary>
        /// <param name="path">The folder to test</param>
        /// <returns>True if there is no file inside (also in subfolders) or the folder doesn't exist / false otherwise</returns>
        public virtual bool IsEmptyOfFiles(string path)
        {
            // Also returns true when the folder is missing.
            if (!Exist(path))
                return true;

            try
            {
                var folderFiles = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories);
                // An enumeration error gives false, which means that files are present.
                return folderFiles.Length <= 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool IsDirectoryEmpty(string path)
        {
            try
            {
                IEnumerable<string> items = Directory.EnumerateFileSystemEntries(path);
                // Stops after the first entry, so large folders are not listed in full. An error
                // gives false, meaning not empty.
                using (IEnumerator<string> en = items.GetEnumerator())
                {
                    return !en.MoveNext();
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        ///     Provides a platform-specific character that is used to separate
        ///     directory levels in a path string that reflects a hierarchical file system
        ///     organization.
        /// </summary>
        public char DirectorySeparatorChar
        {
            get { return Path.DirectorySeparatorChar; }
        }

        /// <summary>
        ///     Move a folder to another location.
        ///     If we are on the same volume, it's faster to use move
        /// </summary>
        /// <param name="sourceFolder">The source folder</param>
        /// <param name="destinationFolder">The destination folder</param>
        /// <param name="forceReplace">If true and destination exists, it will be overwritten </param>
        /// <returns>True if success / false otherwise</returns>
        public bool MoveDirectory(string sourceFolder, string destinationFolder, bool forceReplace = false)
        {
            try
            {
                if (!Directory.Exists(sourceFolder))
                    return false;

                // Without forceReplace, an existing destination makes Directory.Move throw on the
                // same volume, so false is returned, while a cross-volume move merges into it.
                if (Directory.Exists(destinationFolder))
                    if (forceReplace)
                        Delete(destinationFolder, true);

                // This creates only the parent; Directory.Move requires the target itself to be
                // absent.
                if (!Directory.Exists(destinationFolder))
                    CreateDirectory(GetDirectoryName(destinationFolder));

                // check if we are on the same volume
                if (Directory.GetDirectoryRoot(sourceFolder) == Directory.GetDirectoryRoot(destinationFolder))
                {
                    Directory.Move(sourceFolder, destinationFolder);
                }
                else // copy + delete source
                {
                    // Cross-volume moves always overwrite files. The source is kept if the copy
                    // fails, unless it is empty; the result of the delete is not checked.
                    if (!CopyDirectory(sourceFolder, destinationFolder, true, true) && !IsDirectoryEmpty(sourceFolder))
                        return false;
                    Delete(sourceFolder, true);
                }

                return true;
            }
            catch (Exception e)
            {
                LogManager.GetLogger("").Warning("Failed to move folder from \"" + sourceFolder + " to \"" + destinationFolder +
                                " with error : " + e.Message);
                return false;
            }
        }

        /// <summary>
        ///     Returns a value indicating whether the specified path string contains a root.
        /// </summary>
        /// <param name="path">The path to test.</param>
        /// <returns>
        ///     true if path contains a root; otherwise, false. Also returns false if path
        ///     is null or an empty string.
        /// </returns>
        public bool IsPathRooted(string path)
        {
            try
            {
                return Path.IsPathRooted(path);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        ///     Gets an array containing the characters that are not allowed in path names.
        /// </summary>
        /// <returns>An array containing the characters that are not allowed in path names</returns>
        public char[] GetInvalidPathChars()
        {
            return Path.GetInvalidPathChars();
        }

        /// <summary>
        ///     Returns the extension of the specified path string.
        /// </summary>
        /// <param name="path">The path string from which to get the extension.</param>
        /// <returns></returns>
        public string GetExtension(string path)
        {
            try
            {
                return Path.GetExtension(path);
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }

        private bool RecursiveDeleteNextReboot(string path)
        {
            try
            {
                var directoryInfo = new DirectoryInfo(path);
                // Every file, then every subfolder, then the folder itself is registered with
                // MoveFileEx with a null destination, so it is removed at the next reboot.
                var files = directoryInfo.GetFiles();

                // Assurez-vous que tous les fichiers sont mis à effacer
                var success = files.Aggregate(
                    true, 
                    (current, fileInfo) => current && 
                        NativeMethods.MoveFileEx(fileInfo.FullName, null, NativeMethods.MoveFileFlags.DelayUntilReboot)
                );

                // On parcours les sous-dossiers et on appelle la méthode récursive pour les fichiers de chaque dossier
                var directories = directoryInfo.GetDirectories();

                foreach (var directory in directories)
                {
                    // Each subfolder's contents are registered before the subfolder, so at reboot
                    // it is already empty when its turn comes. The recursive result is discarded.
                    RecursiveDeleteNextReboot(directory.FullName);
                    success = success && 
                        NativeMethods.MoveFileEx(directory.FullName, null, NativeMethods.MoveFileFlags.DelayUntilReboot);
                }

                // On met le dossier racine à effacer

                return success && NativeMethods.MoveFileEx(directoryInfo.FullName, null, NativeMethods.MoveFileFlags.DelayUntilReboot);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
