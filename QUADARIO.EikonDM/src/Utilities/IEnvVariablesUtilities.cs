/*
 * Saves the current environment variables to a file and reads one variable's value back from such
 * a file.
 */
namespace QUADARIO.EikonDM.Utilities
{
    public interface IEnvVariablesUtilities
    {
        int SaveCurrentToFile(string path);
        string GetValue(string path, string variable);
    }
}
