/*
 * Loads a file, then reads, sets or removes typed values by path. SaveFile takes no path, so it
 * relies on state left by an earlier LoadFromFile.
 */
using System;

namespace QUADARIO.EikonDM.Utilities
{
    interface IRFAFile
    {
        int LoadFromFile(String path);
        int SetValue(String path, String dataType, String value);
        Boolean RemoveValue(String path);
        int SaveFile();
        String GetValue(String path, String dataType, String defaultValue);
    }
}
