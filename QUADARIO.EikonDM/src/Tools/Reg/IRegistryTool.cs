/*
 * Combines IRegistry and IHiveLoader with .reg file work: parsing into KeyEntry arrays,
 * installing, uninstalling, comparing and diffing files, building lists of entries to fix, and
 * writing files. A RegFileArguments from PrepareRegFileArguments can be passed to the parse,
 * install, uninstall, compare and diff calls.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.Json;

namespace QUADARIO.EikonDM.Tools.Reg
{
    public interface IRegistryTool : IRegistry, IHiveLoader
    {
        /// <summary>
        /// The result is an IRegistry with Flush that the caller must dispose.
        /// </summary>
        IVirtualRegistry CreateVirtualRegistry();
        bool IsVirtualContextActivated { get; }
        bool NeedRestart { get; }

        /// <summary>
        /// entries is meaningful only when the call returns true; args may be left null.
        /// </summary>
        bool ParseRegFile(string filePath, out KeyEntry[] entries, RegFileArguments args = null);
        bool InstallFromRegFile(string regFilePath, bool is64View, bool forAllUsers = false, RegFileArguments argumentsData = null, RegistrySecurity targetRegistrySecurity = null);
        bool UninstallFromRegFile(string regFilePath, bool is64View, bool forAllUsers = false, bool onlyActiveSetup = false, RegFileArguments argumentsData = null);
        bool CompareRegFile(string regFile1, RegFileArguments regArg1, string regFile2, RegFileArguments regArg2);        
        bool CreateToBeFixedActiveSetupList(string registrationFilePath, string component, bool forAllUsers, bool is64View, out List<KeyEntry> deltaActiveSetupList);
        bool CreateToBeFixedRegistrationList(string registrationFilePath, string stringId, bool is64View, out List<KeyEntry> deltaRegistrationList);
        bool GetDiffEntriesFromRegFiles(string sourceFile, RegFileArguments sourceArg, string targetFile, RegFileArguments targetArg, out List<KeyEntry> diffEntries);
        /// <summary>
        /// prefixComponentName defaults to "DESKTOP"; productCode and productName default to empty
        /// strings.
        /// </summary>
        RegFileArguments PrepareRegFileArguments(string setupFolder, string installFolder, string prefixComponentName = "DESKTOP", string productCode = "", string productName = "");
        RegistryAccessRule GetRegistryAccessRuleFullControl(string accountName);
        bool CreateRegFile(string filePath, KeyEntry[] entries);
    }

    public interface IVirtualRegistry : IRegistry, IDisposable
    {
        void Flush();
    }

    /// <summary>
    /// NoUpdate is 0, so an unset value means no update.
    /// </summary>
    public enum UpdateRegistryValue
    {
        NoUpdate = 0,
        UpdateAll = 1,
        UpdateOnlyHKCU = 2,
    };
}
