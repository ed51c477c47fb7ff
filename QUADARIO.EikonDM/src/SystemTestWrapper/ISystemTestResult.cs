/*
 * Public result shape with lower-case member names, separate from the internal
 * SystemTest.ISystemTestResult of the same name.
 */
using QUADARIO.EikonDM.SystemTest;
using QUADARIO.SystemTest;

namespace QUADARIO.EikonDM.SystemTestWrapper
{
    public interface ISystemTestResult
    {
        DisplayableList list { get; }        
        TestStatus summaryResult { get; }
        DisplayableList allList { get; }
    }
}
