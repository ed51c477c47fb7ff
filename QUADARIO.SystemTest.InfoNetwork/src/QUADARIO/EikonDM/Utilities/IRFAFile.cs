/*
 * Declares calls for loading, reading, setting, removing and saving path-addressed typed values in
 * a file.
 */
namespace QUADARIO.EikonDM.Utilities
{
    internal interface IRFAFile
    {
        int LoadFromFile(string path);
        int SetValue(string path, string dataType, string value);
        bool RemoveValue(string path);
        int SaveFile();
        string GetValue(string path, string dataType, string defaultValue);
    }
}
