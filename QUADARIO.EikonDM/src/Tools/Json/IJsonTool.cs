/*
 * Turns any value into a JSON string and parses strings into a given type or into
 * WriteUpgradeInfo.
 */
using static QUADARIO.EikonUpdater.WriteUpgradeData;

namespace QUADARIO.EikonDM.Tools.Json
{
    internal interface IJsonTool
    {
        string Get<T>(T updatesData);
        T JsonDeserialize<T>(string jsonString);
        WriteUpgradeInfo JsonDeserializeWriteUpgradeInfo(string jsonString);
    }
}
