/*
 * Checksum validation of the current product or of given paths, optionally filtered per string ID
 * by a condition checker that is initialized from an EikonXml.
 */
using QUADARIO.EikonDM.Data;
using QUADARIO.EikonDM.Data.Xml;

namespace QUADARIO.EikonDM.Tools
{
    interface ICheckSumConditionChecker
    {
        bool ShouldCheck(string stringId);
        void Initialize(EikonXml eikonXml);
    }
    internal interface ICheckSumValidator
    {
        bool CheckCurrentProduct(ICheckSumConditionChecker conditionChecker = null);
        bool CheckPaths(EikonPath4X paths, ICheckSumConditionChecker conditionChecker = null);
    }
}
