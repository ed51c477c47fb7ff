/*
 * Reads a configuration property by name and writes a named setting together with its source.
 */
namespace QUADARIO.SystemTest.Utils
{
    public interface IEikon
    {
        string GetKobraConfigPropertyValue(string name);
        void SetSettingValue(string source, string name, string value);
    }
}
