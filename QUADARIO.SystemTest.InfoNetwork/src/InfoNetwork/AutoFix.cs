/*
 * Builds the Information group and its Computer Information subgroup on the given list, then adds
 * one computer-name test to that list.
 */
using QUADARIO.SystemTest.AutoFix;
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Tests.Information;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.InfoNetwork
{
    public class AutoFix 
    {
        public AutoFix(DisplayableList list, IAutoFixProvider provider)
        {
            // Neither group object is kept, so any effect comes from their constructors, which
            // receive the list.
            GeneralGroup generalGroup = new GeneralGroup("#group.information", list) { Title = "Information", GroupName = "Information" };
            GeneralSubGroup generalSubGroup = new GeneralSubGroup("#group.information.system", "#group.information", list)
            {
                 Title = "Computer Information", GroupName = "Information"
            };
            list.Add(new ComputerName());
        }
    }
}
