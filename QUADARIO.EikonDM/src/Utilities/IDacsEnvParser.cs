/*
 * A key-value file editor. Init takes the file path, and SetKey, Init and Save return int status
 * codes.
 */
namespace QUADARIO.EikonDM.Utilities
{
    //DacsEnv Parser
    internal interface IDacsEnvParser
    {
        int Init(string dacsEnvFilePath);
        int SetKey(string key, string value);
        int Save();
        string GetKey(string p);
    }
}
