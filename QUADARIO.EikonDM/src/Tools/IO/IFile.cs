/*
 * File operations shaped like System.IO.File, most returning a bool where that class returns void,
 * plus a pattern search over a folder.
 */
using System.IO;

namespace QUADARIO.EikonDM.Tools.IO
{
    public interface IFile
    {
        /// <summary>
        /// Exception: no exception
        /// </summary>
        bool Copy(string sourceFileName, string destinationFilename, bool overWrite = false);
        bool Exists(string fileName);
        bool Delete(string fileName);
        bool WriteAllLines(string path, string[] contents);
        bool WriteAllText(string path, string contents);
        bool WriteAllBytes(string path, byte[] bytes);
        string[] SearchFileByPattern(string folder, string fileNamePattern, bool recursive);
        string[] ReadAllLines(string path);
        string ReadAllText(string path);
        void AppendAllText(string path, string contents);
        byte[] ReadAllBytes(string path);
        /// <summary>
        /// Returns an open stream that the caller owns and must dispose; Create below does the
        /// same.
        /// </summary>
        StreamWriter CreateText(string path);
        FileStream Create(string fileName);
    }
}
