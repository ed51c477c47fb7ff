using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using QUADARIO.EikonDM.Data.Xml;
using QUADARIO.EikonDM.PInvokes;
using QUADARIO.EikonDM.Tools.Download;

namespace QUADARIO.EikonDM.Utilities
{
    /// <summary>
    /// File and folder helpers. Failures are returned as false or empty values, not thrown.
    /// </summary>
    public static partial class FileUtilities
    {
        public static string Combine(string path1, string path2)
        {
            return Path.Combine(path1 ?? string.Empty, (path2 ?? string.Empty).TrimStart('\\', '/'));
        }

        public static bool FileExists(string filename)
        {
            return !string.IsNullOrEmpty(filename) && File.Exists(filename);
        }

        public static bool FolderExists(string foldername)
        {
            return !string.IsNullOrEmpty(foldername) && Directory.Exists(foldername);
        }

        /// <summary>
        /// The folder that holds path ("C:\A\B\" and "C:\A\B" both give "C:\A").
        /// </summary>
        public static string GetParentFolder(string path)
        {
            return Path.GetDirectoryName(RemoveTrailingSlash(path)) ?? string.Empty;
        }

        public static string GetDirectoryName(string path)
        {
            return Path.GetDirectoryName(path) ?? string.Empty;
        }

        public static string GetFileName(string filePath)
        {
            return Path.GetFileName(filePath);
        }

        public static string GetFileExtension(string filePath)
        {
            return Path.GetExtension(filePath);
        }

        public static string GetRandomFileName()
        {
            return Path.GetRandomFileName();
        }

        public static string GetTempPath()
        {
            return Path.GetTempPath();
        }

        public static Guid GenerateGuid()
        {
            return Guid.NewGuid();
        }

        public static string AddDoubleQuote(string input)
        {
            return "\"" + input + "\"";
        }

        public static bool MakeDir(string targetFolder)
        {
            try
            {
                Directory.CreateDirectory(targetFolder);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool RemoveFile(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    File.SetAttributes(fileName, FileAttributes.Normal);
                    File.Delete(fileName);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A missing folder counts as removed. Read-only files are made writable first.
        /// </summary>
        public static bool RemoveFolder(string path, bool recursive = true)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    return true;
                }
                if (recursive)
                {
                    foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                    {
                        File.SetAttributes(file, FileAttributes.Normal);
                    }
                }
                Directory.Delete(path, recursive);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool TryToRemove(string folderToRemove)
        {
            return RemoveFolder(folderToRemove, true);
        }

        public static bool IsDirectoryEmpty(string path)
        {
            return !Directory.EnumerateFileSystemEntries(path).Any();
        }

        public static bool IsThereAnyFilesInDirectory(string path)
        {
            return Directory.Exists(path) && Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories).Any();
        }

        /// <summary>
        /// Removes the empty folders under path (all levels when recursive), then path itself when
        /// it is left empty. False when a folder could not be removed.
        /// </summary>
        public static bool RemoveEmptyFolders(string path, bool recursive)
        {
            if (!Directory.Exists(path))
            {
                return true;
            }
            bool result = true;
            if (recursive)
            {
                foreach (string folder in Directory.GetDirectories(path))
                {
                    result &= RemoveEmptyFolders(folder, true);
                }
            }
            if (IsDirectoryEmpty(path))
            {
                result &= RemoveFolder(path, false);
            }
            return result;
        }

        /// <summary>
        /// Removes the folder; what cannot be removed now is marked for removal at the next
        /// reboot.
        /// </summary>
        public static bool RemoveFolderOrDelayUntilReboot(string path)
        {
            return RemoveFolder(path, true) || RecursiveRemoveFolderAtReboot(path);
        }

        public static bool RemoveEmptyFolderOrDelayUntilReboot(string path, bool recursive = true)
        {
            return RemoveEmptyFolders(path, recursive) || RecursiveRemoveFolderAtReboot(path);
        }

        /// <summary>
        /// Marks every file and folder under path, then path itself, for removal at the next reboot.
        /// </summary>
        public static bool RecursiveRemoveFolderAtReboot(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    return true;
                }
                bool result = true;
                foreach (string file in Directory.GetFiles(path))
                {
                    result &= NativeMethods.MoveFileEx(file, null, NativeMethods.MoveFileFlags.DelayUntilReboot);
                }
                foreach (string folder in Directory.GetDirectories(path))
                {
                    result &= RecursiveRemoveFolderAtReboot(folder);
                }
                return NativeMethods.MoveFileEx(path, null, NativeMethods.MoveFileFlags.DelayUntilReboot) && result;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the folders under path whose name matches pattern.
        /// </summary>
        public static bool RemoveFoldersByPattern(string path, string pattern, bool recursive)
        {
            bool result = true;
            foreach (string folder in SearchFolderByPattern(path, pattern, recursive))
            {
                result &= RemoveFolder(folder, true);
            }
            return result;
        }

        public static string[] SearchFileByPattern(string path, string pattern, bool recursive)
        {
            try
            {
                return Directory.GetFiles(path, pattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            }
            catch (Exception)
            {
                return new string[0];
            }
        }

        public static string[] SearchFolderByPattern(string path, string pattern, bool recursive)
        {
            try
            {
                return Directory.GetDirectories(path, pattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
            }
            catch (Exception)
            {
                return new string[0];
            }
        }

        public static List<string> ListFiles(string path)
        {
            return SearchFileByPattern(path, "*", false).ToList();
        }

        /// <summary>
        /// An existing target file is kept unless overwrite is true; the target folder is created.
        /// </summary>
        public static bool CopyFile(string sourceFileName, string destFileName, bool overwrite = false)
        {
            try
            {
                if (File.Exists(destFileName) && !overwrite)
                {
                    return false;
                }
                MakeDir(GetDirectoryName(destFileName));
                if (File.Exists(destFileName))
                {
                    File.SetAttributes(destFileName, FileAttributes.Normal);
                }
                File.Copy(sourceFileName, destFileName, overwrite);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// With force an existing target is replaced.
        /// </summary>
        public static bool MoveFile(string source, string destination, bool force)
        {
            try
            {
                if (File.Exists(destination))
                {
                    if (!force || !RemoveFile(destination))
                    {
                        return false;
                    }
                }
                MakeDir(GetDirectoryName(destination));
                File.Move(source, destination);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the files of the folder, and of its subfolders when copySubDirs is set; existing
        /// files are replaced.
        /// </summary>
        public static bool CopyFolder(string sourceDirName, string destDirName, bool copySubDirs)
        {
            try
            {
                if (!Directory.Exists(sourceDirName))
                {
                    return false;
                }
                Directory.CreateDirectory(destDirName);
                bool result = true;
                foreach (string file in Directory.GetFiles(sourceDirName))
                {
                    result &= CopyFile(file, Path.Combine(destDirName, Path.GetFileName(file)), true);
                }
                if (copySubDirs)
                {
                    foreach (string folder in Directory.GetDirectories(sourceDirName))
                    {
                        result &= CopyFolder(folder, Path.Combine(destDirName, Path.GetFileName(folder)), true);
                    }
                }
                return result;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Moves the folder. An existing target is removed first when force is set (otherwise the
        /// move fails); when the move fails and copyIfFailed is set, the folder is copied and the
        /// source removed.
        /// </summary>
        public static bool MoveFolder(string source, string destination, bool force = true, bool copyIfFailed = false)
        {
            try
            {
                if (Directory.Exists(destination))
                {
                    if (!force || !RemoveFolder(destination, true))
                    {
                        return false;
                    }
                }
                MakeDir(GetParentFolder(destination));
                Directory.Move(source, destination);
                return true;
            }
            catch (Exception)
            {
                return copyIfFailed && CopyFolder(source, destination, true) && RemoveFolder(source, true);
            }
        }

        public static bool WriteFile(string filePath, string input)
        {
            try
            {
                MakeDir(GetDirectoryName(filePath));
                File.WriteAllText(filePath, input);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 0 when the file was read into content, -1 otherwise.
        /// </summary>
        public static int ReadFile(string fileName, ref string content)
        {
            try
            {
                content = File.ReadAllText(fileName);
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public static bool GetFileSize(string filename, ref double fileSize)
        {
            if (!FileExists(filename))
            {
                return false;
            }
            fileSize = new FileInfo(filename).Length;
            return true;
        }

        public static string GetFileDescription(string filePath)
        {
            return FileExists(filePath) ? FileVersionInfo.GetVersionInfo(filePath).FileDescription ?? string.Empty : string.Empty;
        }

        public static string GetMD5Checksum(string filePath)
        {
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(filePath))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// A path with a drive ("C:\x") or a UNC share ("\\server\x").
        /// </summary>
        public static bool IsFullPath(string path)
        {
            return !string.IsNullOrEmpty(path) && (path.StartsWith(@"\\") || (path.Length >= 3 && path[1] == ':' && (path[2] == '\\' || path[2] == '/')) || (Path.IsPathRooted(path) && Path.DirectorySeparatorChar == '/'));
        }

        /// <summary>
        /// A full path that names a file, not only a folder.
        /// </summary>
        public static bool IsCompleteFileName(string filename)
        {
            return IsFullPath(filename) && !filename.EndsWith("\\") && !filename.EndsWith("/");
        }

        public static void AddTrailingSlash(ref string path)
        {
            if (path != null && !path.EndsWith("\\"))
            {
                path += "\\";
            }
        }

        public static string RemoveTrailingSlash(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path ?? string.Empty;
            }
            string trimmed = path.TrimEnd('\\', '/');
            // a drive root keeps its slash ("C:\")
            return trimmed.Length == 2 && trimmed[1] == ':' ? trimmed + "\\" : trimmed;
        }

        public static void AddFileName(ref string path, string fileName)
        {
            path = Combine(path, fileName);
        }

        /// <summary>
        /// filename when it is a full path, else filename in path; %VARIABLES% are expanded.
        /// </summary>
        public static string GetFullFilename(string path, string filename)
        {
            return GetFullFilenameNoExpand(Environment.ExpandEnvironmentVariables(path ?? string.Empty), Environment.ExpandEnvironmentVariables(filename ?? string.Empty));
        }

        public static string GetFullFilenameNoExpand(string path, string filename)
        {
            return IsFullPath(filename) ? filename : Combine(path, filename);
        }

        /// <summary>
        /// Splits on the splitter and joins the parts back with repeated entries removed; the first
        /// place of each entry is kept ("a;b;a" gives "a;b").
        /// </summary>
        public static string RemoveDuplicate(string input, char splitter)
        {
            return string.Join(splitter.ToString(), (input ?? string.Empty).Split(splitter).Distinct());
        }

        public static List<string> SortDownloadedFiles(List<string> eikPaths)
        {
            return DownloadHelper.SortDownloadedFiles(eikPaths);
        }

        public static string GetShortPath(string path)
        {
            var shortPath = new StringBuilder(260);
            try
            {
                return NativeMethods.GetShortPathName(path, shortPath, shortPath.Capacity) > 0 ? shortPath.ToString() : path;
            }
            catch (Exception)
            {
                return path;
            }
        }

        /// <summary>
        /// Replaces the characters a file name may not hold with '_'.
        /// </summary>
        public static string MakeValidFileName(string filename)
        {
            char[] invalid = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }).ToArray();
            return new string(filename.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }

        public static bool URLExists(string urlString)
        {
            try
            {
                var request = WebRequest.Create(urlString);
                request.Method = request is HttpWebRequest ? "HEAD" : request.Method;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A 32-bit program built to use a large address space gets 4 GB only on a 64-bit system.
        /// </summary>
        public static bool LargeAddressSpaceAllowed()
        {
            return Environment.Is64BitOperatingSystem;
        }

        /// <summary>
        /// Checks the files listed in FilesHash.xml of the setup cache folder (the core) and of its
        /// add-on subfolders (one per string id in addOns): each listed file, in the installed folder
        /// under the list's Target, must have the MD5 of its Key (or of its large address space
        /// variant, Key.LAS). A missing list or file, or another hash, fails.
        /// </summary>
        public static bool ValidateCheckSum(string installedFolder, string setupCacheFolder, List<string> addOns)
        {
            var hashLists = new List<string> { Combine(setupCacheFolder, Data.Constants.Filename.FilesHashXml) };
            hashLists.AddRange((addOns ?? new List<string>()).Select(addOn => Combine(Combine(setupCacheFolder, addOn), Data.Constants.Filename.FilesHashXml)));
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(FileHashXml));
            try
            {
                foreach (string hashList in hashLists)
                {
                    FileHashXml list;
                    using (var stream = File.OpenRead(hashList))
                    {
                        list = (FileHashXml)serializer.Deserialize(stream);
                    }
                    string folder = Combine(installedFolder, list.Target ?? string.Empty);
                    foreach (FileNodeForFileHash file in list.Files ?? new FileNodeForFileHash[0])
                    {
                        string md5 = GetMD5Checksum(Combine(folder, file.Name));
                        if (!string.Equals(md5, file.Key, StringComparison.OrdinalIgnoreCase) && !string.Equals(md5, file.KeyLAS, StringComparison.OrdinalIgnoreCase))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool Uncompress7zipArchive(string sourceFile, string targetFolder, string file, string exclude)
        {
            string arguments = string.Format("x -y \"-o{0}\" \"{1}\"", targetFolder, sourceFile);
            if (!string.IsNullOrEmpty(file))
            {
                arguments += " \"" + file + "\"";
            }
            if (!string.IsNullOrEmpty(exclude))
            {
                arguments += " \"-x!" + exclude + "\"";
            }
            string output;
            return Run7zip(arguments, out output) == 0;
        }

        public static bool ExistsIn7zipArchive(string sourceFile, string name)
        {
            return !string.IsNullOrEmpty(FindIn7zipArchive(sourceFile, name));
        }

        /// <summary>
        /// The path inside the archive of the first entry whose file name is name, or empty.
        /// </summary>
        public static string FindIn7zipArchive(string sourceFile, string name)
        {
            string output;
            if (Run7zip(string.Format("l -slt \"{0}\"", sourceFile), out output) != 0)
            {
                return string.Empty;
            }
            const string pathField = "Path = ";
            return output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(line => line.StartsWith(pathField))
                .Select(line => line.Substring(pathField.Length))
                .Skip(1) // the first Path is the archive itself
                .FirstOrDefault(entry => string.Equals(Path.GetFileName(entry.Replace('\\', '/')), name, StringComparison.OrdinalIgnoreCase)) ?? string.Empty;
        }

        /// <summary>
        /// Runs 7z.exe from the program's folder and waits for it; its exit code, or -1 when it
        /// cannot be started.
        /// </summary>
        private static int Run7zip(string arguments, out string output)
        {
            output = string.Empty;
            try
            {
                var startInfo = new ProcessStartInfo(Combine(AppDomain.CurrentDomain.BaseDirectory, "7z.exe"), arguments)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true
                };
                using (var process = Process.Start(startInfo))
                {
                    output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    return process.ExitCode;
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }
}
