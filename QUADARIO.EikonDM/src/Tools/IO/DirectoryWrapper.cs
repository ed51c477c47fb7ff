using System;
using System.IO;
using System.Linq;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Tools.IO
{
    /// <summary>
    /// Wraps System.IO directory calls so that failures come back as false or null instead of
    /// exceptions; only Exists can still throw.
    /// </summary>
    internal class DirectoryWrapper : IDirectory
    {
        #region Class Variables

        private readonly ILogger _logger;

        #endregion

		public DirectoryWrapper()
		{
			_logger = ObjectProvider.GetInstance<ILogger>();
		}

        #region Implementation of IDirectory

        /// <summary>
        ///     Return true if path exists
        /// </summary>
        /// <param name="path">The folder to check</param>
        /// <returns>True if it exists / false otherwise</returns>
        public bool Exists(string path)
        {
            return Directory.Exists(path);
        }

        #endregion

        #region Implementation of IDirectory

        /// <summary>
        ///     Gets the parent folder of path
        /// </summary>
        /// <param name="path">The path whom we want to get the parent</param>
        /// <returns>The parent of the path. Null if an error occurs</returns>
        public IDirectoryInfo GetParent(string path)
        {
			using (var block = new BlocLog(String.Format("{0}.GetParent({1})", "DirectoryWrapper", path)))
			{ 
				try 
				{
					// Expansion runs before trimming, so a parameter that expands to a value
					// ending in a backslash is trimmed as well.
					Parameters.Instance.Expand(ref path);
					// Without the trim, Directory.GetParent of "C:\a\b\" gives "C:\a\b" rather
					// than "C:\a".
					path = path.TrimEnd('\\');
					// At a drive root Directory.GetParent returns null, and that null is passed on
					// into the wrapper.
					return new DirectoryInfoWrapper(Directory.GetParent(path));
				}
				catch (Exception e)
				{
					// This catch logs through Logger.Instance, not through the injected _logger
					// used elsewhere in the class.
					Logger.Instance.Trace(e.Message);
					return null;
				}
			}
        }

        /// <summary>
        ///     Delete path.
        /// </summary>
        /// <param name="path">The folder to delete</param>
        /// <param name="recursive">True to recusrively delete elements inside</param>
        /// <returns>True if success / false otherwise</returns>
        public bool Delete(string path, bool recursive = true)
        {
			using (var block = new BlocLog(String.Format("{0}.Delete({1},{2}", "DirectoryWrapper", path, recursive)))
			{ 
				try
				{
					// A missing folder counts as already deleted, so repeated calls succeed.
					if (!Directory.Exists(path))
						return true;

					// remove RO/Hidden attribute
					var directory = new DirectoryInfo(path) { Attributes = FileAttributes.Normal };

					// remove RO/Hidden attributes on content
					var content = directory.GetFileSystemInfos("*", SearchOption.AllDirectories);
					// Every nested file and folder is reset to Normal first, because
					// Directory.Delete throws on read-only entries.
					foreach (var item in content)
						item.Attributes = FileAttributes.Normal;

					// With recursive false and content present this throws, and the catch turns it
					// into false.
					directory.Delete(recursive);
					return true;
				}
				catch (Exception e)
				{
					_logger.Trace(e.Message);
					return false;
				}
			}
        }

        /// <summary>
        ///     Delete path if path is existing and if the folder is empty
        /// </summary>
        /// <param name="path">The folder to delete</param>
        /// <returns>True if success / false otherwise</returns>
        public bool DeleteIfEmpty(string path)
        {
            // A null result here means the enumeration failed, for example because the path is
            // missing. It is treated like an empty folder, so the method goes on to Delete.
            var folderDirs = GetDirectories(path, "*.*", SearchOption.AllDirectories);
            if (folderDirs != null && folderDirs.Length > 0)
                return false;

            var folderFiles = GetFiles(path, "*.*", SearchOption.AllDirectories);
            if (folderFiles != null && folderFiles.Length > 0)
                return false;

            // The result of Delete is ignored, so true only means that no entries were found, not
            // that the folder is gone.
            Delete(path);
            return true;
        }

        /// <summary>
        ///     Move a folder to another location.
        ///     If we are on the same volume, it's faster to use move
        /// </summary>
        /// <param name="source">The source folder</param>
        /// <param name="destination">The destination folder</param>
        /// <param name="overWrite">If true and destination exists, it will be overwritten </param>
        /// <returns>True if success / false otherwise</returns>
        public bool Move(string source, string destination, bool overWrite, bool copyIfFailed = true)
        {
            try
            {
                // A missing source is reported as a failure, not as a no-op.
                if (!Directory.Exists(source))
                    return false;

                // When overWrite is false and the destination exists, the source is later moved or
                // merged into it.
                if (Directory.Exists(destination))
                    if (overWrite)
                        Delete(destination);

                // This creates the parent of the destination only. Directory.Move needs the parent
                // to exist and the target itself to be absent.
                if (!Directory.Exists(destination))
                    CreateDirectory(Path.GetDirectoryName(destination));

                // check if we are on the same volume
                if (Directory.GetDirectoryRoot(source) == Directory.GetDirectoryRoot(destination))
                {
                    try
                    {
                        // Directory.Move throws if the destination already exists, so a kept
                        // destination falls into the copy fallback below.
                        Directory.Move(source, destination);
                    }
                    catch (Exception)
                    {
                        if (!copyIfFailed)
                            throw;
                        _logger.Information("Failed to move a folder. Try to copy it insteads.");
                        // After the fallback copy the source is left in place; only the copy
                        // result is returned.
                        return Copy(source, destination, overWrite, true);
                    }
                }
                else // copy + delete source
                {
                    // The source is deleted only after a complete copy; a failed copy returns
                    // false and keeps the source. The result of Delete is not checked here.
                    if (!Copy(source, destination, overWrite, true))
                        return false;
                    Delete(source);
                }

                return true;
            }
            catch (Exception e)
            {
                // Any failure before the move, including GetDirectoryRoot on an invalid path, ends
                // here as false.
                _logger.Warning("Failed to move folder from \"" + source + " to \"" + destination + " with error : " +
                                e.Message);
                return false;
            }
        }

        /// <summary>
        ///     Make a copy of a folder to another location
        ///     (Do not copy the subfolders)
        /// </summary>
        /// <param name="source">The source folder</param>
        /// <param name="destination">The destination folder</param>
        /// <param name="overWrite">If true and destination exists, it will be overwritten </param>
        /// <param name="recursive">True to copy also subfolders</param>
        /// <returns>True if success / false otherwise</returns>
        public bool Copy(string source, string destination, bool overWrite, bool recursive = false)
        {
            try
            {
                // Copies files and, when recursive, subfolders. An existing destination is merged
                // into, not cleared.
                var dir = new DirectoryInfo(source);
                if (!dir.Exists)
                    return false;

                // The destination is created before the emptiness check, so an empty source still
                // leaves an empty destination folder.
                if (!Directory.Exists(destination))
                    Directory.CreateDirectory(destination);

                // copy the files
                var files = dir.GetFiles();

                var dirs = dir.GetDirectories();

                // Make sure destination folder has something to copy to
                if (files.Count(srcFile => srcFile != null) == 0)
                {
                    // Sub directories bust also be checked
                    if (dirs.Count(srcDir => srcDir != null) == 0)
                    {
                        // An empty source counts as success here, unlike
                        // PathWrapper.CopyDirectory, which returns false.
                        return true; // might be a lazy style, but this is not an error
                    }
                }

                foreach (var srcFile in files)
                {
                    var destFile = Path.Combine(destination, srcFile.Name);
                    // With overWrite false, an existing target file throws and the whole copy
                    // returns false, leaving earlier files copied.
                    srcFile.CopyTo(destFile, overWrite);
                }

                if (!recursive)
                    return true;

                // copy the sub directories
                foreach (var srcDir in dirs)
                {
                    var destDir = Path.Combine(destination, srcDir.Name);
                    // Recursion stops at the first failing subfolder; the subfolders after it are
                    // not copied.
                    var success = Copy(srcDir.FullName, destDir, overWrite, true);
                    if (!success)
                    {
                        _logger.Error("Failed to copy directory \"" + srcDir.FullName + " to \"" + destDir);
                        return success;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        ///     Return all paths that match the searchPattern
        /// </summary>
        /// <param name="path">The starting folder</param>
        /// <param name="searchPattern">The pattern to match</param>
        /// <param name="searchOption">True to search also sub directories</param>
        /// <returns>All paths that match the searchPattern</returns>
        public string[] GetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            try
            {
                // Returns null rather than an empty array on failure, so callers must check for
                // null.
                return Directory.GetFiles(path, searchPattern, searchOption);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        ///     Return all file folders that match the searchPattern
        /// </summary>
        /// <param name="path">The starting folder</param>
        /// <param name="searchPattern">The pattern to match</param>
        /// <param name="searchOption">True to search also sub directories</param>
        /// <returns>All paths that match the searchPattern</returns>
        public string[] GetDirectories(string path, string searchPattern, SearchOption searchOption)
        {
            try
            {
                return Directory.GetDirectories(path, searchPattern, searchOption);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        ///     Test if there is any files in the folder (also in subfolders)
        /// </summary>
        /// <param name="path">The folder to test</param>
        /// <returns>True if there is any file inside (also in subfolders) / false otherwise</returns>
        public bool IsThereAnyFilesInDirectory(string path)
        {
            try
            {
                // A missing or unreadable folder yields false, the same answer as an empty folder.
                var folderFiles = Directory.GetFiles(path, "*.*", SearchOption.AllDirectories);
                return (folderFiles.Length > 0);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string GetRootFolder(string path)
        {
            try
            {
                // Example: "\Program Files\App" becomes "Program Files\App", then the first
                // segment "Program Files" is returned. For "C:\x" the result is "C:".
                path = path.TrimStart(Path.DirectorySeparatorChar);

                var files = path.Split(Path.DirectorySeparatorChar);
                return files[0];
            }
            catch (Exception)
            {
                return path;
            }
        }

        public bool DeleteDirectoriesByPattern(string path, string searchPattern, SearchOption searchOption)
        {
            // A failed enumeration is treated as nothing to delete. Individual Delete failures are
            // ignored and the result is always true.
            var dirs = GetDirectories(path, searchPattern, searchOption);
            if (dirs == null)
                return true;
            foreach (var dir in dirs)
                Delete(dir);
            return true;
        }

        public bool CreateDirectory(string path)
        {
            try
            {
                // A blank path fails instead of throwing. This happens, for example, when
                // Path.GetDirectoryName returns null for a root.
                if (String.IsNullOrWhiteSpace(path))
                    return false;

                if (!Exists(path))
                    Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string GetParentDirectory(string path)
        {
            try
            {
                var dir = GetParent(path);
                // If GetParent returned null, this throws and the method returns an empty string.
                return dir.FullName;
            }
            catch (Exception)
            {
            }

            return String.Empty;
        }

        #endregion
    }
}
