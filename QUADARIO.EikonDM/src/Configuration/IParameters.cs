/*
 * Declares the variable store that the program reads its settings from. String values are looked
 * up by key, with an optional fallback. Values can be expanded (ExpandValue, Expand,
 * IsExpandable), some variables hold XML, and values can be saved back to a config file. The store
 * is filled by Build from the command-line arguments and by LoadConfigFile.
 */
using System.Xml;

namespace QUADARIO.EikonDM.Configuration
{
    /// <summary>
    /// The program's variables: defaults from the embedded Variables_*.xml, then the config file
    /// and the command line.
    /// </summary>
    public interface IParameters
    {
        string GetValue(string inputKey);
        string GetValue(string varName, string ReturnWhenNotFound);
        void SetVariableValue(string variableName, string value, bool mustExist = true);
        /// <summary>
        /// varFrom labels where a value came from and is "n/a" when the caller gives no source.
        /// IsFrom takes a variable name.
        /// </summary>
        void SetValue(string varName, string varValue, string varFrom = "n/a");
        string ExpandValue(string data);
        string IsFrom(string varName);
        bool Expand(ref string data);
        string GetVariableDefaultValue(string varName);
        string GetLogsPath();
        string[] GetCommandLine();
        Variable GetVariable(string name);
        bool LoadConfigFile(string filePath);
        XmlDocument GetValueXML(string varName, XmlDocument ReturnWhenNotFound = null);
        void SetValueXML(string varName, XmlNode varValue, string varFrom = "n/a");
        int SaveConfig(string fileName);
        string CheckVariables();
        void ResetDirtyAll();
        void SaveOptions();
        bool IsExpandable(string value);
        bool Build(string[] commandLineArgs);
        bool CallLoadCommandLine();
        bool FindFile(string defaultFoldername, string filename, ref string value, bool mustExist = true);
    }
}
