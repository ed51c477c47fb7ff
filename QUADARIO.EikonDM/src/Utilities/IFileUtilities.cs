/*
 * File and folder helpers: pattern search, existence checks, copy, move and delete, 7-Zip archive
 * extraction and lookup, path building, checksums and file reading and writing. Most calls report
 * success as a bool. Several hand results back through ref parameters: a file size, file content,
 * or an updated path.
 */
using System;
using System.Collections.Generic;

namespace QUADARIO.EikonDM.Utilities
{
    public interface IFileUtilities
    {
        string[] SearchFileByPattern(string path, string pattern, bool recursive);
        bool RemoveFile(String fileName);
        String GetParentFolder(String path);
        bool FolderExists(string foldername);
        bool FileExists(string filename);
        bool URLExists(string urlString);
        bool IsFullPath(String path);
        bool Uncompress7zipArchive(String sourceFile, String targetFolder, String file, String exclude);
        /// <summary>
        /// recursive defaults to true, so a call that passes only a path asks for a recursive
        /// removal.
        /// </summary>
        bool RemoveFolder(String path, bool recursive = true);
        bool LargeAddressSpaceAllowed();
        bool ExistsIn7zipArchive(String sourceFile, String name);
        String FindIn7zipArchive(String sourceFile, String name);

        /// <summary>
        /// force defaults to true and copyIfFailed to false. The second flag selects a copy as the
        /// fallback when the move does not succeed.
        /// </summary>
        bool MoveFolder(string source, string destination, bool force = true, bool copyIfFailed = false);
        bool CopyFolder(string sourceDirName, string destDirName, bool copySubDirs);
        bool WriteFile(string filePath, string input);
        string Combine(string path1, string path2);
        String GetDirectoryName(string path);
        String GetFullFilename(string path, String filename);
        String GetFileExtension(String filePath);
        String GetFileName(string filePath);
        /// <summary>
        /// The size is written into the ref double, and the bool reports whether it could be read.
        /// </summary>
        bool GetFileSize(string filename, ref double fileSize);
        String GetFileDescription(String filePath);
        /// <summary>
        /// Takes the path by ref so the combined path replaces the caller's string.
        /// </summary>
        void AddFileName(ref String path, String fileName);
        String GetRandomFileName();
        String AddDoubleQuote(String input);
        bool MakeDir(string targetFolder);
        bool RemoveEmptyFolders(String path, bool recursive);

        /// <summary>
        /// These three variants pair removal now with removal scheduled for the next reboot.
        /// </summary>
        bool RemoveFolderOrDelayUntilReboot(String path);
        bool RemoveEmptyFolderOrDelayUntilReboot(string path, bool recursive = true);
        bool RecursiveRemoveFolderAtReboot(string path);

        bool CopyFile(string sourceFileName, string destFileName, bool overwrite = false);
        Guid GenerateGuid();
        bool MoveFile(string source, string destination, bool force);
        List<string> ListFiles(string path);
        bool TryToRemove(String FolderToRemove);
        bool IsDirectoryEmpty(String path);
        String GetMD5Checksum(String filePath);
        /// <summary>
        /// splitter is the character that separates the items in input.
        /// </summary>
        string RemoveDuplicate(string input, char splitter);
        List<string> SortDownloadedFiles(List<string> eikPaths);
        string GetShortPath(string path);
        bool ValidateCheckSum();
        string MakeValidFileName(string filename);
        /// <summary>
        /// Returns an int and delivers the file text through the ref content parameter.
        /// </summary>
        int ReadFile(string fileName, ref string content);
        string[] SearchFolderByPattern(string path, string pattern, bool recursive);

        bool IsThereAnyFilesInDirectory(string path);
        bool RemoveFoldersByPattern(string path, string pattern, bool recursive);
    }
}
