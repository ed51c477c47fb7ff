/*
 * Declares access to named setting values grouped by source. Every call returns an int status and
 * passes its value through an out or ref parameter, with a default value supplied by the caller.
 */
namespace QUADARIO.EikonDM.Configuration
{
    /// <summary>
    /// The product's setting stores ("Machine", "LocalOverride"); methods return 0 on success.
    /// </summary>
    public interface ISettingProvider
    {
        int SetValue(string source, string name, string value);
        int ExpandValue(string source, string name, string inputValue, out string outputValue, string defaultValue);
        int RemoveValue(string source, string name);
        void ForceLocalSources(bool p);
        void Flush(string source);
        int GetValueEx(string source, string name, out string value, string defaultValue);
        int GetValue(string source, string name, ref string value, string defaultValue);
        int RecoverSource();
    }
}
