using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using QUADARIO.EikonDM.Log;

namespace QUADARIO.EikonDM.Tools.IO
{
    /// <summary>
    /// Wraps System.IO.File calls. Failures are logged where shown and returned as false, null, or
    /// empty values instead of exceptions.
    /// </summary>
    internal class FileWrapper : IFile
    {
        #region Implementation of IFile

        /// <summary>
        ///     Copies an existing file to a new file, creating the destination folder if needed.
        /// </summary>
        /// <param name="sourceFileName">The file to copy</param>
        /// <param name="destinationFilename">The destination file</param>
        /// <param name="overWrite">true if the destination file can be overwritten; otherwise, false.</param>
        /// <returns>True if the file it's copied/false otherwise</returns>
        public virtual bool Copy(string sourceFileName, string destinationFilename, bool overWrite = false)
        {
            try
            {
                // A bare file name has an empty directory part and is refused, so a destination is
                // never resolved against the current directory.
                string directory = Path.GetDirectoryName(destinationFilename);
                if (String.IsNullOrWhiteSpace(directory))
                    return false;

                // check if directory exists, create if it doesn't
                if(!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                // With overWrite false, an existing destination throws and the method returns
                // false.
                File.Copy(sourceFileName, destinationFilename, overWrite);

                return true;
            }
            catch (Exception e)
            {
                Logger.Instance.Trace(e.Message);
            }

            return false;
        }

        /// <summary>
        ///     Returns true if the specified path refers to an existing file.
        /// </summary>
        /// <param name="fileName">The file to check</param>
        /// <returns>True if the file exists / false otherwise</returns>
        public bool Exists(string fileName)
        {
            bool exist = File.Exists(fileName);

            // Every existence check is traced together with its result.
            LogManager.GetLogger("").Trace("{0} ( {1} ) -> {2}",
                                            MethodBase.GetCurrentMethod().Name,
                                            fileName,
                                            exist.ToString());
            return exist;
        }

        /// <summary>
        ///     Creates or overwrites a file.
        /// </summary>
        /// <param name="fileName">The destination file</param>
        /// <returns>Returns a FileStream that can be used for writing in the file. Null if an error occurs</returns>
        public FileStream Create(string fileName)
        {
            ILogger logger = LogManager.GetLogger("");

            try
            {
                FileStream stream = File.Create(fileName);
                // On failure null is returned, so callers must check before using the stream; on
                // success they own and must dispose it.
                logger.Trace("{0} ( {1} ) -> {2}",
                              MethodBase.GetCurrentMethod().Name,
                              fileName,
                              stream.ToString());
                return stream;
            }
            catch (Exception e)
            {
                logger.Warning(e.Message);
                return null;
            }
        }

        /// <summary>
        ///     Deletes the specified file
        /// </summary>
        /// <param name="fileName">The file to delete</param>
        /// <returns>True if the file has been deleted / False otherwise</returns>
        public virtual bool Delete(string fileName)
        {
            ILogger logger = LogManager.GetLogger("");
            logger.Information("{0} ({1})",
                                MethodBase.GetCurrentMethod().Name,
                                fileName
                                );
            try
            {
                // A missing file counts as deleted, so repeated calls succeed.
                if (!File.Exists(fileName))
                    return true;

                // Clears read-only, which would otherwise make File.Delete throw
                // UnauthorizedAccessException.
                File.SetAttributes(fileName, FileAttributes.Normal);
                File.Delete(fileName);
                return true;
            }
            catch (Exception e)
            {
                logger.Warning(e.Message);
                return false;
            }
        }

        /// <summary>
        ///     Write all the bytes to a file
        /// </summary>
        /// <param name="path">The file to write</param>
        /// <param name="bytes">The bytes to write</param>
        /// <returns>True if success / false otherwise</returns>
        public bool WriteAllBytes(string path, byte[] bytes)
        {
			using (var block = new BlocLog(String.Format("{0}.WriteAllBytes({1}, ...)", "FileWrapper", path)))
			{ 
				try
				{
                    // Creates or overwrites the file. The parent folder is not created here,
                    // unlike Copy.
                    File.WriteAllBytes(path, bytes);
					return true;
				}
				catch (Exception e)
				{
					LogManager.GetLogger("").Warning(e.Message);
                    return false;
				}
			}
        }

        /// <summary>
        ///     Return all files in folder that match the pattern
        /// </summary>
        /// <param name="folder">The folder to search</param>
        /// <param name="fileNamePattern">The pattern to match</param>
        /// <param name="recursive">True to search also sub directories</param>
        /// <returns>The matching files. Empty if an error occurs</returns>
        public string[] SearchFileByPattern(string folder, string fileNamePattern, bool recursive)
        {
            ILogger logger = LogManager.GetLogger("");
            logger.Information("{0} ({1},{2},{3})",
                                MethodBase.GetCurrentMethod().Name,
                                folder,
                                fileNamePattern,
                                recursive.ToString()
                                );
            try
            {
                // A missing folder gives an empty array rather than null, unlike
                // DirectoryWrapper.GetFiles.
                if (!Directory.Exists(folder))
                {
                    logger.Trace("Source directory does not exist or could not be found: "
                                    + folder);
                    return new string[0];
                }

                return Directory.GetFiles(folder, fileNamePattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            }
            catch (Exception e)
            {
                logger.Information(e.Message);
                return new string[0];
            }
        }

        /// <summary>
        ///     Write all text contents to a file
        /// </summary>
        /// <param name="path">The path to the file to create</param>
        /// <param name="contents">The contents of the file</param>
        /// <returns>True if success / false otherwise</returns>
        public bool WriteAllText(string path, string contents)
        {
			using (var block = new BlocLog(String.Format("{0}.WriteAllText({1}, ...)", "FileWrapper", path)))
			{ 
				try
				{
                    File.WriteAllText(path, contents);
					return true;
				}
				catch (Exception e)
				{
					LogManager.GetLogger("").Warning(e.Message);
					return false;
				}
			}
        }

        /// <summary>
        ///     Read all bytes from a file. If an error occurs, return null
        /// </summary>
        /// <param name="path">The file to read</param>
        /// <returns>The content of the file</returns>
        public byte[] ReadAllBytes(string path)
        {
            try
            {
                // Null on failure, whereas ReadAllText returns an empty string; callers cannot
                // tell an empty file from an error in that case.
                return File.ReadAllBytes(path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        ///     Read all text from a file. If an error occur return a empty string
        /// </summary>
        /// <param name="path">Path to the file we want to read</param>
        /// <returns>The content of the file</returns>
        public string ReadAllText(string path)
        {
            try
            {
                return File.ReadAllText(path);
            }
            catch (Exception)
            {
                // An unreadable file and an empty file both give an empty string.
                return String.Empty;
            }
        }

        /// <summary>
        ///     Reads the lines of the file
        /// </summary>
        /// <param name="path">The path to the file to read</param>
        /// <returns>Return the lines of the file. If an error occur returns an empty array</returns>
        public string[] ReadAllLines(string path)
        {
            try
            {
                return File.ReadAllLines(path);
            }
            catch (Exception)
            {
                return new string[0];
            }
        }

        /// <summary>
        ///     Creates or opens a file for writing UTF-8 encoded text. An exception is raised
        ///     if a file already exists. Use the System.IO.StreamWriter constructor to allow
        ///     overwriting an existing file.
        /// </summary>
        /// <param name="path">The path where we want to create the file</param>
        /// <returns>Return a valid stream. Null if error occurs</returns>
        public StreamWriter CreateText(string path)
        {
            try 
            {
                // Null on failure; the caller owns and must dispose the returned writer.
                return File.CreateText(path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        ///     Creates a new file, writes a collection of strings to the file, and then closes
        ///     the file. You can use the System.IO.File.WriteAllLines method to write text
        ///     to a file in fewer lines of code. If a file already exists, System.IO.File.WriteAllLines
        ///     overwrites the existing file.
        /// </summary>
        /// <param name="path">The file to write to.</param>
        /// <param name="contents">The lines to write to the file.</param>
        /// <returns>True if success / false otherwise</returns>
        public bool WriteAllLines(string path, string[] contents)
        {
            try 
            {
                File.WriteAllLines(path, contents);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        ///     Appends text to a file, creating the file if it does not exist.
        /// </summary>
        /// <param name="path">The file to append to.</param>
        /// <param name="contents">The text to append to the file.</param>
        public void AppendAllText(string path, string contents)
        {
			// The full text being appended is written into the log block label.
			using (var block = new BlocLog(String.Format("{0}.AppendAllText({1}, {2})", "FileWrapper", path, contents)))
			{ 
                try
                {
                    // Errors are only logged; the caller gets no failure signal.
                    File.AppendAllText(path, contents);					
				}
				catch (Exception e)
				{
					LogManager.GetLogger("").Warning(e.Message);
				}
			}
        }

        #endregion
    }
}
