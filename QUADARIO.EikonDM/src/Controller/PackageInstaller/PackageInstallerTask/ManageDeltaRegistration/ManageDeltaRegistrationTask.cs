/*
 * Builds delta .reg files during a silent update started by the update check. For each add-on in
 * the incoming package whose workflow has no string id, or whose id matches an installed add-on,
 * it compares the installed Registration folder with the incoming one. The first ActiveSetup reg
 * file and the first per-machine or per-user reg file on each side are diffed. Each diff is merged
 * with the entries IRegistryTool lists as needing repair, then written to
 * Registration_Active_Setup_Delta.reg or Registration_Delta.reg in the incoming folder. Run traces
 * any exception from its body and returns 0, so it never reports failure through its result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Data.Product;
using QUADARIO.EikonDM.Factory;
using QUADARIO.EikonDM.Log;
using QUADARIO.EikonDM.Tools.IO;
using QUADARIO.EikonDM.Tools.Reg;

namespace QUADARIO.EikonDM.Controller.PackageInstaller.PackageInstallerTask.ManageDeltaRegistration
{
  /// <summary>
  /// Manages application's registry installation
  /// </summary>
  internal class ManageDeltaRegistrationTask : PackageInstallerTask
  {
    internal override int Run()
    {
      using (new BlocLog("ManageDeltaRegistrationTask.Run"))
      {
        try
        {
          var parameter = ObjectProvider.GetInstance<IParameters>();
          // Only the exact string "1" counts as true for either flag; any other value, including
          // null, makes the step a no-op.
          var calledByCheckUpdate = parameter.GetValue("_calledByCheckUpdate") == "1" ? true : false;
          var silentMode = parameter.GetValue("_silentMode") == "1" ? true : false;
          var pm = ObjectProvider.GetInstance<IProductManager>();
          var currentProduct = pm.GetCurrentProduct();

          // Deltas are made only for a silent run started by the update check with a product
          // already installed; otherwise 0 is returned at once.
          if (!calledByCheckUpdate ||
              !silentMode ||
              currentProduct == null)
          {
            return 0;
          }

          // installationInfo describes the incoming package: its EikInfos drive the loop and its
          // SetupFolder is the target side of each comparison.
          var installationInfo = GetInstallationInfo();
          var elkInfos = installationInfo.EikInfos;

          // Join the EikInfos that contains DisplayName and EikInfos in DB by comparing StringId between those
          foreach (var eikInfo in elkInfos)
          {
            // A null or empty workflow string id skips the existing-add-on lookup and uses the
            // root Registration folder on both sides.
            var isEmptyStringId = string.IsNullOrEmpty(eikInfo.InstallWorkflow.StringId);
            var currentStringId = isEmptyStringId ? string.Empty : eikInfo.InstallWorkflow.StringId;
            // The existing id returned here names the installed folder; an empty result makes the
            // next check skip this entry.
            var existingStringId = isEmptyStringId ? string.Empty : pm.GetExistingAddOnStringID(currentStringId);

            if (isEmptyStringId || !string.IsNullOrEmpty(existingStringId))
            {
              var path = ObjectProvider.GetInstance<IPath>();
              var file = ObjectProvider.GetInstance<IFile>();

              // the currently installed reg files(active setup and registration)
              var isMachine = currentProduct.ProductInfo.InstallType == "MACHINE" ? true : false;
              // InstallType "MACHINE" selects the per-machine reg files; any other value,
              // including a different letter case, selects the per-user ones.
              var regFileFindPattern = isMachine ? "*PerMachine*.reg" : "*PerUser*.reg";
              var setupFolderPath = path.Combine(currentProduct.Info.Paths.SetupFolder);
              // For example, an existing id "X" gives SetupFolder\X\Registration, while an empty
              // id gives SetupFolder\Registration.
              var registrationfilePath = string.IsNullOrWhiteSpace(existingStringId)
                                          ?
                                              path.Combine(setupFolderPath, "Registration")
                                          :
                                              path.Combine(setupFolderPath, existingStringId, "Registration");

              var existingActiveSetupRegFiles = file.SearchFileByPattern(registrationfilePath, "*ActiveSetup*.reg", false);
              // Only the first matching file is used; if none match, the empty string skips the
              // matching delta below.
              var existingActiveSetupRegFile = existingActiveSetupRegFiles.Any()
                                                ?
                                                  existingActiveSetupRegFiles.FirstOrDefault()
                                                :
                                                  string.Empty;
              var existingRegistrationRegFiles = file.SearchFileByPattern(registrationfilePath, regFileFindPattern, false);
              var existingRegistrationRegFile = existingRegistrationRegFiles.Any()
                                                       ?
                                                         existingRegistrationRegFiles.FirstOrDefault()
                                                       :
                                                         string.Empty;

              // the targeted update reg files(active setup adn registration)
              var toBeSetupFolderPath = installationInfo.Path.SetupFolder;
              // The incoming side is located by the incoming string id, not by the installed one,
              // so the two folder names can differ.
              var toBeRegistrationFilePath = string.IsNullOrWhiteSpace(currentStringId)
                                                   ?
                                                     path.Combine(toBeSetupFolderPath, "Registration")
                                                   :
                                                     path.Combine(toBeSetupFolderPath, currentStringId, "Registration");

              var toBeActiveSetupRegFiles = file.SearchFileByPattern(toBeRegistrationFilePath, "*ActiveSetup*.reg", false);
              var toBeActiveSetupRegFile = toBeActiveSetupRegFiles.Any()
                                                          ?
                                                            toBeActiveSetupRegFiles.FirstOrDefault()
                                                          :
                                                            string.Empty;
              var toBeRegistrationRegFiles = file.SearchFileByPattern(toBeRegistrationFilePath, regFileFindPattern, false);
              var toBeRegistrationRegFile = toBeRegistrationRegFiles.Any()
                                                       ?
                                                         toBeRegistrationRegFiles.FirstOrDefault()
                                                       :
                                                         string.Empty;

              // the targeted update delta reg files(active setup and registration)
              var deltaRegAcitveSetupFile = path.Combine(toBeRegistrationFilePath, "Registration_Active_Setup_Delta.reg");
              // Both delta files are written into the incoming Registration folder, next to the
              // target reg files.
              var deltaRegFile = path.Combine(toBeRegistrationFilePath, "Registration_Delta.reg");

              var reg = ObjectProvider.GetInstance<IRegistryTool>();
              // Only the exact ExcelTarget value "x64" sets is64; it is reset on each pass of the
              // loop.
              var is64 = currentProduct.EikonXml.ExcelTarget == "x64" ? true : false;

              // Create active setup delta reg file (Registration_Active_Setup_Delta.reg)
              if (!string.IsNullOrWhiteSpace(existingActiveSetupRegFile))
              {
                List<KeyEntry> toBeFixedActiveSetupEntryList;
                // The active setup delta is built only when the tool can list the installed
                // entries needing repair; that list seeds the merge.
                if (reg.CreateToBeFixedActiveSetupList(existingActiveSetupRegFile, existingStringId, isMachine, is64, out toBeFixedActiveSetupEntryList))
                {
                  CreateDeltaFile(existingActiveSetupRegFile, toBeActiveSetupRegFile, toBeFixedActiveSetupEntryList, deltaRegAcitveSetupFile);
                }
              }

              // Create registration delta reg file (Registration_Delta.reg)
              if (!string.IsNullOrWhiteSpace(existingRegistrationRegFile))
              {
                // Excel's excecutable is 32-bit.
                if (!currentStringId.Contains("DFO") &&
                    !currentStringId.Contains("INSL"))
                {
                  // The registration delta uses 32-bit unless the incoming id contains "DFO" or
                  // "INSL"; an empty id therefore always gives false here.
                  is64 = false;
                }

                List<KeyEntry> tobeFixedRegistrationEntryList;
                // Uses the same seeding as the active setup delta, but with the possibly reset
                // is64 and without isMachine.
                if (reg.CreateToBeFixedRegistrationList(existingRegistrationRegFile, existingStringId, is64, out tobeFixedRegistrationEntryList))
                {
                  CreateDeltaFile(existingRegistrationRegFile, toBeRegistrationRegFile, tobeFixedRegistrationEntryList, deltaRegFile);
                }
              }
            }
          }
        }
        catch (Exception ex)
        {
          // An exception ends the whole loop, so add-ons not yet reached get no delta files; it is
          // only traced, never rethrown.
          ObjectProvider.GetInstance<ILogger>().Trace("Unexpected error with message: {0}", ex.Message);
        }
        return 0;
      }
    }

    /// <summary>
    /// Create a delta file that is a registry file compared between current and target version.
    /// </summary>
    /// <param name="currentRegFile">Current registry file</param>
    /// <param name="targetRegFile">Target registry file</param>
    /// <param name="toBeFixedEntryList">
    /// Key entries to be fixed after comparing.the comparision is between the currently installed entries and backup(original) entries.
    /// </param>
    /// <param name="targetDeltaRegFile">Delta registry file that is generated by comparison between current and target reg file.</param>
    private void CreateDeltaFile(string currentRegFile, string targetRegFile, List<KeyEntry> toBeFixedEntryList, string targetDeltaRegFile)
    {
      // On either failure the target delta path is deleted, so no delta file from an earlier run
      // stays behind to be applied.
      using (new BlocLog("ManageDeltaRegistrationTask.CreateDeltaFile"))
      {
        var reg     = ObjectProvider.GetInstance<IRegistryTool>();
        var logger  = ObjectProvider.GetInstance<ILogger>();
        var file    = ObjectProvider.GetInstance<IFile>();

        List<KeyEntry> diffEntryList;
        if (!reg.GetDiffEntriesFromRegFiles(currentRegFile, null, targetRegFile, null, out diffEntryList))
        {
          file.Delete(targetDeltaRegFile);
          logger.Trace("Failed to get the diff registry between \"{0}\", \"{1}\"", currentRegFile, targetRegFile);
          return;
        }
           
        // MergeDeltaEntry edits toBeFixedEntryList in place and returns its contents as an array.
        var entriesToFix = MergeDeltaEntry(toBeFixedEntryList, diffEntryList);

        if (!reg.CreateRegFile(targetDeltaRegFile, entriesToFix))
        {
          file.Delete(targetDeltaRegFile);
          logger.Trace("Failed to create {0}", targetDeltaRegFile);
          return;
        }

        logger.Trace("Success to create {0}", targetDeltaRegFile);
      }
    }

    /// <summary>
    /// Merges the diff between the two registry entries - one is current and the other is original one.
    /// </summary>
    /// <param name="toBeFixedEntryList">Key entries to be fixed after comparing.the comparision is 
    /// between the currently installed entries and backup(original) entries.</param>
    /// <param name="diffEntryList">Different key entries between current version and targeted version</param>
    /// <returns>Merged key entries</returns>
    protected virtual KeyEntry[] MergeDeltaEntry(List<KeyEntry> toBeFixedEntryList, List<KeyEntry> diffEntryList)
    {
      // For each diff key, the first repair entry with the same full path (case ignored) is
      // reconciled. A key marked deleted drops that whole repair entry; otherwise repair values
      // with the same name (case ignored) are dropped, and a key left with no values is dropped.
      // Example: repair key K holds A and B, and diff key K holds A; K keeps only B, then diff
      // K(A) is appended.
      using (new BlocLog("ManageDeltaRegistrationTask.MergeDeltaEntry"))
      {
        var logger = ObjectProvider.GetInstance<ILogger>();
        logger.Trace("Number of toBeFixedEntryList: {0}", toBeFixedEntryList.Count);
        logger.Trace("Number of diffEntryList: {0}", diffEntryList.Count);

        foreach (var diffEntry in diffEntryList)
        {
          // Only the first repair entry with a matching path is reconciled; duplicates further
          // down the list are left unchanged.
          var sameKeyEntry = toBeFixedEntryList.FirstOrDefault(key => key.FullPath.Equals(diffEntry.FullPath, StringComparison.OrdinalIgnoreCase));
          if (sameKeyEntry != null)
          {
            if (diffEntry.MarkAsDeleted)
            {
              toBeFixedEntryList.Remove(sameKeyEntry);
              continue;
            }

            var valueEntries = diffEntry.Values;
            var targetValueEntries = sameKeyEntry.Values;
            foreach (var diffValueEntry in valueEntries)
            {
              var targetValueEntry = targetValueEntries.FirstOrDefault(key => key.Name.Equals(diffValueEntry.Name, StringComparison.OrdinalIgnoreCase));
              // Only a found value, one whose Name is not null, is removed from the repair key.
              if (targetValueEntry.Name != null)
              {
                sameKeyEntry.Values.Remove(targetValueEntry);
              }
            }

            if (sameKeyEntry.Values.Count == 0)
            {
              toBeFixedEntryList.Remove(sameKeyEntry);
            }
          }
        }

        // Every diff entry is appended, including those marked deleted, so for any overlapping
        // value the diff's version is the one that remains.
        toBeFixedEntryList.AddRange(diffEntryList);

        return toBeFixedEntryList.ToArray();
      }
    }
  }
}
