/*
 * Installs an add-on package into a target install folder, and weights install steps for the
 * progress bar. UpdateTargetFoldersForAddon reads the package under pathRoot and can merge a
 * ".LAS" variant of its "Files" folder. For a diff package it replays the Add, Remove and Patch
 * entries of FilesDiff.xml against the current install. For a full package it copies the whole
 * "Files" folder, then the variant. It advances the shared subStep counter against totalSubSteps,
 * and GetTotalSubSteps sums weighted sub-steps for a list of install step nodes. Failures return
 * -2 instead of throwing, and several of them delete the partly built target folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;


using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools;
using QUADARIO.EikonDM.Tools.System;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Utilities;
using Microsoft.Win32;
using System.Security.Principal;

namespace QUADARIO.EikonDM.Installation
{
    internal partial class InstallWorkflow
    {
        #region Private Methods

        /// <summary>
        /// Returns 0 when the target folder is ready and -2 on any failure; targetProgramDataFolder
        /// is not read here. On the success path subStep is advanced three times, and on an early
        /// return fewer times.
        /// </summary>
        private int UpdateTargetFoldersForAddon(string targetInstallFolder, string targetProgramDataFolder)
        {
            // The BlocLog, named after the class and method, lives for the whole method body
            // because everything sits inside this using block.
            using (new BlocLog(GetType().Name + "." + MethodBase.GetCurrentMethod().Name))
            {
                try
                {
                    // Stays 0 unless a failure branch sets -2 just before returning it.
                    int r = 0;

                    bool largeAddressSpaceAllowed = false;
                    string standardPackageFolder = "Files";
                    string largeAddressSpacePackageFolder = "";
                    // The ".LAS" folder is used only when fileUtilities allows it and the package
                    // really contains a folder with that name next to "Files".
                    if (fileUtilities.LargeAddressSpaceAllowed())
                    {
                        largeAddressSpacePackageFolder = standardPackageFolder + ".LAS";
                        largeAddressSpaceAllowed = fileUtilities.FolderExists(fileUtilities.Combine(pathRoot, largeAddressSpacePackageFolder));
                    }

                    subStep++;
                    theUIObject.SetProgressValueSubStep(subStep, totalSubSteps);

                    // Folder list
                    #region Process folders for FIC
                    try
                    {
                        // In the xdelta branch the files already installed in the current install
                        // folder are the patch sources, while results are written to
                        // targetInstallFolder.
                        string sourceInstallfolder = theEikonDM.CurrentInstallFolder;

                        // Handle diff file
                        if (packagebinarytype == DIFF_PACKAGE_STR)
                        {
                            // Update Large folder
                            if (largeAddressSpaceAllowed)
                            {
                                logger.Trace("DoLAS");
                                // Copying the variant folder over "Files" inside the package comes
                                // first, so the Add and Patch steps below pick up the variant's
                                // files wherever both folders hold one.
                                if (!fileUtilities.CopyFolder(fileUtilities.Combine(pathRoot, largeAddressSpacePackageFolder), fileUtilities.Combine(pathRoot, standardPackageFolder), true))
                                {
                                    throw new Exception("Could not copy LAS files.");
                                }
                            }

                            // FilesDiff.xml is looked up in the parent folder of the path field,
                            // not inside pathRoot.
                            string sfileDiff = fileUtilities.Combine(fileUtilities.GetParentFolder(path), "FilesDiff.xml");
                            logger.Trace("fileDiff.xml={0}", sfileDiff);
                            XmlDocument fileDiffXmlDoc = new XmlDocument();
                            // The loader signals failure with a non-zero result; the exception
                            // raised here is caught below, which deletes the target folder.
                            if (xmlUtilities.loadDocumentFromUrl(ref fileDiffXmlDoc, sfileDiff) != 0)
                            {
                                throw new Exception("Could not load file : " + sfileDiff);
                            }

                            // Check the file diff package, then do modification if need.
                            XmlNodeList nodeFolderList = xmlUtilities.GetChildElement(fileDiffXmlDoc.DocumentElement, "Folder");

                            XmlNode nodeFolder = null;
                            XmlNode nodeFile = null;
                            XmlNode nodeSub = null;
                            XmlNodeList nodeFileLst = null;

                            string sNodeTxt = string.Empty;
                            string sFolderName = string.Empty;
                            string sDestFolder = string.Empty;

                            int iFolder = nodeFolderList.Count;
                            // Each Folder element carries a Name, meaning the package subfolder,
                            // and a Target, meaning a destination path that can start with
                            // [INSTALLDIR].
                            for (int i = 0; i < iFolder; i++)
                            {
                                nodeFolder = nodeFolderList[i];
                                sFolderName = xmlUtilities.GetNodeAttribute(nodeFolder, "Name", "");
                                sDestFolder = xmlUtilities.GetNodeAttribute(nodeFolder, "Target", "");

                                // Only the entry named "Files" is processed; Folder elements with
                                // any other Name are skipped without error.
                                if (!string.IsNullOrEmpty(sFolderName) && sFolderName == standardPackageFolder)
                                {
                                    ///////////////////////////////////////////////////////////////
                                    // Update Files folder
                                    ///////////////////////////////////////////////////////////////

                                    nodeSub = null;
                                    // Add, Remove and Patch run in this order, so a file that is
                                    // both added and removed ends up absent, and patches run after
                                    // both.
                                    nodeSub = nodeFolder.SelectSingleNode("Add");
                                    // Process 'Add' files
                                    string sOldPath = "";
                                    string sNewPath = "";
                                    string sDestPath = "";
                                    if (nodeSub != null)
                                    {
                                        nodeFileLst = nodeSub.SelectNodes("File");
                                        if (nodeFileLst != null)
                                        {
                                            int count = nodeFileLst.Count;

                                            for (int j = 0; j < count; j++)
                                            {
                                                nodeFile = nodeFileLst[j];
                                                // Example: Target "[INSTALLDIR]\Bin" and file
                                                // "a.dll" give "[INSTALLDIR]\Bin\a.dll" when Combine
                                                // joins with a separator. The source is then
                                                // pathRoot\Files\Bin\a.dll and the destination is
                                                // targetInstallFolder\Bin\a.dll.
                                                sNodeTxt = fileUtilities.Combine(sDestFolder, nodeFile.InnerText);

                                                // Copy file
                                                sOldPath = sNodeTxt.Replace("[INSTALLDIR]", fileUtilities.Combine(pathRoot, sFolderName));
                                                sDestPath = sNodeTxt.Replace("[INSTALLDIR]", targetInstallFolder);

                                                // The first failed copy stops the whole diff run;
                                                // files copied before it are left in place until the
                                                // catch below deletes the target folder.
                                                if (!fileUtilities.CopyFile(sOldPath, sDestPath, true))
                                                {
                                                    throw new Exception("Failed to add file : " + sDestPath);
                                                }
                                            }
                                        }
                                    }

                                    // Process 'Remove' files
                                    nodeSub = null;
                                    nodeSub = nodeFolder.SelectSingleNode("Remove");
                                    if (nodeSub != null)
                                    {
                                        nodeFileLst = nodeSub.SelectNodes("File");
                                        if (nodeFileLst != null)
                                        {
                                            int count = nodeFileLst.Count;

                                            for (int j = 0; j < count; j++)
                                            {
                                                nodeFile = nodeFileLst[j];
                                                sNodeTxt = fileUtilities.Combine(sDestFolder, nodeFile.InnerText);

                                                // Remove file
                                                sDestPath = sNodeTxt.Replace("[INSTALLDIR]", targetInstallFolder);

                                                // Removal acts only on targetInstallFolder, never on
                                                // the package or the current install.
                                                if (!fileUtilities.RemoveFile(sDestPath))
                                                {
                                                    throw new Exception("Failed to remove file : " + sDestPath);
                                                }
                                            }
                                        }
                                    }

                                    // Process 'Patch' files
                                    nodeSub = null;
                                    nodeSub = nodeFolder.SelectSingleNode("Patch");
                                    // An absent or empty Type attribute selects the xdelta branch;
                                    // any non-empty value selects the RTPatch branch, whatever its
                                    // text.
                                    string patchType = xmlUtilities.GetNodeAttribute(nodeSub, "Type", "");
                                    if (string.IsNullOrEmpty(patchType))
                                    {
                                        // The old version - xdelta
                                        if (nodeSub != null)
                                        {
                                            nodeFileLst = nodeSub.SelectNodes("File");
                                            if (nodeFileLst != null)
                                            {
                                                // The xdelta executable is taken from the
                                                // baseVersion folder, a sibling of the current
                                                // install folder, not from the package.
                                                string sBasePath = fileUtilities.Combine(fileUtilities.GetParentFolder(theEikonDM.InstallFolder), this.baseVersion);
                                                string sPatchTool = fileUtilities.Combine(sBasePath, "Bin\\xdelta3-3.0.7.x86-32.exe");

                                                string sParam = "";
                                                int iFile = nodeFileLst.Count;
                                                int iExitCode = 0;
                                                for (int j = 0; j < iFile; j++)
                                                {
                                                    nodeFile = nodeFileLst[j];
                                                    sNodeTxt = fileUtilities.Combine(sDestFolder, nodeFile.InnerText);

                                                    // Add Patch cmd line
                                                    sNewPath = sNodeTxt.Replace("[INSTALLDIR]", fileUtilities.Combine(pathRoot, sFolderName));
                                                    sNewPath += ".xdeltapatch";

                                                    sOldPath = sNodeTxt.Replace("[INSTALLDIR]", sourceInstallfolder);
                                                    sDestPath = sNodeTxt.Replace("[INSTALLDIR]", targetInstallFolder);

                                                    // xdelta3 options: -d decodes, -f allows overwriting
                                                    // the output and -s names the source file. The
                                                    // source is the current installed file, the delta is
                                                    // the package file with ".xdeltapatch" appended, and
                                                    // the output is the file in targetInstallFolder.
                                                    sParam = String.Format("-d -f -s \"{0}\" \"{1}\" \"{2}\"", sOldPath, sNewPath, sDestPath);
                                                    System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo()
                                                    {
                                                        FileName = sPatchTool,
                                                        Arguments = sParam,
                                                        WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                                                        CreateNoWindow = true,
                                                    };

                                                    // A null process is treated as exit code -1, so a
                                                    // start failure is reported the same way as a failed
                                                    // patch.
                                                    System.Diagnostics.Process p = SecureProcess.Start(processStartInfo);
                                                    if (p == null)
                                                    {
                                                        iExitCode = -1;
                                                    }
                                                    else
                                                    {
                                                        // Waiting on each process runs the patches one at a
                                                        // time, and the exit code can only be read once the
                                                        // process has ended.
                                                        p.WaitForExit();
                                                        iExitCode = p.ExitCode;
                                                    }

                                                    // Any non-zero exit code aborts the remaining
                                                    // patches and sends control to the catch, which
                                                    // deletes the target folder.
                                                    if (0 != iExitCode)
                                                    {
                                                        throw new Exception("Failed to patch file : " + sDestPath);
                                                    }
                                                }  // for
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // RT Patch

                                        if (nodeSub != null)
                                        {
                                            logger.Trace("Using RTPatch");
                                            nodeFileLst = nodeSub.SelectNodes("File");
                                            if (nodeFileLst != null)
                                            {
                                                int iFile = nodeFileLst.Count;
                                                int iExitCode = 0;
                                                string targetFilePath = "";

                                                for (int j = 0; j < iFile; j++)
                                                {
                                                    nodeFile = nodeFileLst[j];

                                                    // The output location is built from the File text
                                                    // alone: its directory part is joined to
                                                    // targetInstallFolder, and the Target prefix is not
                                                    // used. Example: "Bin\a.dll" gives
                                                    // targetInstallFolder\Bin.
                                                    targetFilePath = nodeFile.InnerText;
                                                    // Change the base 
                                                    targetFilePath = fileUtilities.GetDirectoryName(targetFilePath);

                                                    targetFilePath = fileUtilities.Combine(targetInstallFolder, targetFilePath);


                                                    sNodeTxt = fileUtilities.Combine(sDestFolder, nodeFile.InnerText);

                                                    sNewPath = sNodeTxt.Replace("[INSTALLDIR]", fileUtilities.Combine(pathRoot, sFolderName));
                                                    // The RTPatch file sits in the package "Files"
                                                    // folder at the same relative path, with ".RTP"
                                                    // appended.
                                                    sNewPath += ".RTP";

                                                    // The helper's non-zero result is put into the
                                                    // exception text so the specific error code reaches
                                                    // the log.
                                                    iExitCode = systemUtilities.AppyRTPatch32(targetFilePath, sNewPath);

                                                    if (0 != iExitCode)
                                                    {
                                                        throw new Exception("ErrorCode " + iExitCode + " Failed to patch file :" + sNewPath);
                                                    }
                                                }  // for
                                            }
                                        }
                                    }  // End RT Patch

                                } // if

                            }  // folder list

                        }  // PACKAGE_DIFF

                    }
                    catch (Exception ex)
                    {
                        // Every exception from the diff section ends here. The error is logged,
                        // the whole target folder is deleted recursively and -2 is returned, so
                        // the caller never sees a half-patched folder.
                        logger.Error(ex.Message);
                        logger.Warning("Remove the incompleted folder : " + targetInstallFolder);
                        fileUtilities.RemoveFolder(targetInstallFolder, true);
                        r = -2;
                        logger.Trace("Prepare -> {0}", r);
                        return r;
                    }
                    #endregion

                    subStep++;
                    theUIObject.SetProgressValueSubStep(subStep, totalSubSteps);

                    ///////////////////////////////////////////////////
                    // Final copy
                    ///////////////////////////////////////////////////
                    {
                        string strSourceFolder = string.Empty;
                        strSourceFolder = fileUtilities.Combine(pathRoot, standardPackageFolder);

                        // A diff package has already placed its files above, so for it this block
                        // only advances progress and returns 0.
                        if (packagebinarytype == FULL_PACKAGE_STR)
                        {
                            logger.Trace("FULL_PACKAGE_STR");
                            // Firstly, copy standard package files.
                            if (!fileUtilities.CopyFolder(strSourceFolder, targetInstallFolder, true))
                            {
                                // A failed standard copy deletes the target folder before
                                // returning -2.
                                fileUtilities.RemoveFolder(targetInstallFolder, true);
                                r = -2;
                                logger.Trace("Prepare -> {0}", r);
                                return r;
                            }

                            // Secondly, copy largeAddress folders over standard package files.
                            if (largeAddressSpaceAllowed)
                            {
                                // The variant files are copied after the standard ones so they
                                // overlay them in the target; if this copy fails, -2 is returned
                                // without removing the target folder.
                                if (!fileUtilities.CopyFolder(fileUtilities.Combine(pathRoot, largeAddressSpacePackageFolder), targetInstallFolder, true))
                                {
                                    r = -2;
                                    logger.Trace("Prepare -> {0}", r);
                                    return r;
                                }
                            }
                        }

                        // Reached by both package types, making the third progress advance for a
                        // full run.
                        subStep++;
                        theUIObject.SetProgressValueSubStep(subStep, totalSubSteps);

                        r = 0;
                        return r;
                    }
                }
                catch (Exception ex)
                {
                    // Catches anything thrown outside the diff section, such as from the progress
                    // UI or the folder copies. It logs a warning and returns -2 without deleting
                    // the target folder.
                    Logger.Instance.Warning(ex.Message);
                    return -2;
                }
            }
        }

        /// <summary>
        /// Adds a weight for each install step node according to its element name, giving the total
        /// that progress sub-steps are counted against. A null list throws, and an empty list gives
        /// 0.
        /// </summary>
        private int GetTotalSubSteps(XmlNodeList installNodes)
        {        
            int iTotalSubSteps = 0;

            // The localization add-on command line uses lighter weights for prepare and switch;
            // every other node name counts 1 in both modes.
            if (!theEikonDM.isCmdInstallLocalizationAddOn)
            {
                for (int i = 0; i < installNodes.Count; i++)
                {
                    XmlNode node = installNodes[i];

                    switch (node.Name)
                    {
                        // Example: nodes prepare, switch and one other give 15 + 10 + 1 = 26
                        // sub-steps in the normal mode.
                        case "prepare":
                            iTotalSubSteps += 15;
                            break;
                        case "switch":
                            iTotalSubSteps += 10;
                            break;
                        default:
                            iTotalSubSteps += 1;
                            break;
                    }
                }  // for
            }
            else
            {
                // Modify addon steps
                for (int i = 0; i < installNodes.Count; i++)
                {
                    XmlNode node = installNodes[i];

                    switch (node.Name)
                    {
                        // The same three nodes give 7 + 2 + 1 = 10 sub-steps when installing a
                        // localization add-on.
                        case "prepare":
                            iTotalSubSteps += 7;
                            break;
                        case "switch":
                            iTotalSubSteps += 2;
                            break;
                        default:
                            iTotalSubSteps += 1;
                            break;
                    }
                }  // for
            }
            return iTotalSubSteps;
        }
        #endregion
    }
}
