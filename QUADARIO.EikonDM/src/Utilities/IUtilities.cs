/*
 * An internal helper contract that mixes file and folder operations, XML loading and attribute
 * lookup, 7-Zip extraction, a large address space check and a prerequisite check.
 */
using System;
using System.Management;
using QUADARIO.EikonDM.UI;
using System.Xml;
using QUADARIO.EikonDM.Tools.System;

namespace QUADARIO.EikonDM.Utilities
{
    interface IUtilities
    {
        void Sleeps(int p);
        void RemoveFolder(string tempFolder);
        bool gWriteFile(string watchDog, string p);
        /// <summary>
        /// The XmlDocument is passed by ref, so the callee can replace the caller's reference with
        /// the loaded document.
        /// </summary>
        void loadDocumentFromUrl(ref XmlDocument xmlWorkflow, string InstallWorkflow);
        void Run_CheckPrerequisites();
        string GetNodeAttribute(XmlNode xmlNode, string p, string p_2);
        string[] SearchFileByPattern(string p, string p_2, bool p_3);
        void RemoveFile(string watchDog);
        bool CopyFolder(String p, String target, bool p_2);
        bool MoveFolder(string p, string target, bool p_2);
        /// <summary>
        /// Returns a string array, unlike IFileUtilities.GetParentFolder, which returns a single
        /// string.
        /// </summary>
        string[] GetParentFolder(string p);
        bool FolderExists(string target);
        bool FileExists(string watchDog);
        bool Uncompress7zipArchive(string eikFileName, string tempFolder, string source, string p);
        bool LargeAddressSpaceAllowed();
        bool ExistsIn7zipArchive(string eikFileName, string sourceLAS);

    }
}
