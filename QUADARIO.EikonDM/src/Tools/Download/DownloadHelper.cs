/*
 * Reduces a list of downloaded file paths to the ones worth installing: the newest core package
 * and, for each add-on prefix, only the last add-on in name order. Paths are wrapped in EIKFile so
 * filenames can be matched and ordered, while the full paths are what gets returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADARIO.EikonDM.Tools.Download
{
    /// <summary>
    /// Pairs a full path with its file name; Filename stays empty for a null or whitespace path, so
    /// such entries never match a core or add-on marker.
    /// </summary>
    class EIKFile
    {
        public string Filename = string.Empty;
        public string Path = string.Empty;

        public EIKFile(string path)
        {
            Path = path;
            if(!string.IsNullOrWhiteSpace(path))
                Filename = global::System.IO.Path.GetFileName(path);
        }
    }

    class DownloadHelper
    {
        const string Core = "Core_";
        const string Addon = "Add-On_";

        /// <summary>
        /// Example: "X_Add-On_1", "X_Add-On_2" and "Y_Add-On_1" become [X_Add-On_2, Y_Add-On_1],
        /// after the highest-named core file if there is one.
        /// </summary>
        public static List<string> SortDownloadedFiles(List<string> downloadList)
        {
            // Lists of zero or one entry come back unchanged (the same instance), so a lone file
            // is kept even if it matches neither marker.
            if (downloadList == null || downloadList.Count == 0 || downloadList.Count == 1) return downloadList;

            var downloadedFiles = downloadList.Select(path => new EIKFile(path)).ToList();
            var result = new List<string>();

            // Descending order puts the highest file name first, so only that core file is kept;
            // the marker match is case-sensitive.
            var coreFiles = downloadedFiles.FindAll(item => item.Filename.Contains(Core)).OrderByDescending(item => item.Filename);
            var addons = downloadedFiles.FindAll(item => item.Filename.Contains(Addon)).OrderBy(item => item.Filename);

            if (coreFiles.Count() > 0) result.Add(coreFiles.First().Path);
            // Files that match neither marker are dropped from the result.
            if (addons.Count() == 0) return result;

            EIKFile previous = null;

            foreach (var addon in addons)
            {
                if (previous != null)
                {
                    // The add-on's group is the text before its first "Add-On_"; because the list
                    // is sorted ascending, the last member of each group is the one seen just
                    // before the group changes.
                    string previousAssign = previous.Filename.Substring(0, previous.Filename.IndexOf(Addon, StringComparison.Ordinal)), 
                            nextAssign = addon.Filename.Substring(0, addon.Filename.IndexOf(Addon, StringComparison.Ordinal));
                    
                    if (previousAssign != nextAssign)
                        result.Add(previous.Path);
                }

                previous = addon;

                // The final group never sees a change, so its last item is added here; the
                // comparison is by reference, which holds because each path got its own EIKFile.
                if (addon == addons.Last())
                    result.Add(addon.Path);
            }

            return result;
        }
    }
}
