/*
 * Defines the product information subgroup, placed under "#group.information" by its parent id.
 * The constructor sets the title, ids and group name. It then adds five tests, in this order, to
 * the DisplayableList it also passes to the base SubGroup: product name, product version, MSI
 * version, product id string and machine id.
 */
using QUADARIO.SystemTest.Core;
using QUADARIO.SystemTest.Messages;
using QUADARIO.SystemTest.OpsConsole.Core;
using QUADARIO.SystemTest.SubGroups;
using QUADARIO.SystemTest.Tests.Network;
using QUADARIO.SystemTest.Utils;

namespace QUADARIO.SystemTest.Tests.Information
{
    //GROUP-INFORMATION-PRODUCT_INFORMATION = product-information  : 
    public class ProductInformation : SubGroup
    {
        public ProductInformation(DisplayableList list)
            : base(list)
        {
            _title = Messages.Messages.TESTMSG_DC_TITLE_GROUP_PRODUCT_INFORMATION;
            _parentGroupId = "#group.information";
            _groupId = "#group.product-information";
            _groupName = "information";

            //METRIC-INFORMATION-PRODUCT_INFORMATION-PRODUCT_NAME
            list.Add(new ProductName());

            //METRIC-INFORMATION-PRODUCT_INFORMATION-PRODUCT_VERSION
            list.Add(new ProductVersion());

            //METRIC-INFORMATION-MSI_VERSION-MSI
            list.Add(new ProductMSIVersion());

            //METRIC-INFORMATION-PRODUCT_INFORMATION-PRODUCT_UUID
            list.Add(new ProductIDString());

            //METRIC-INFORMATION-MACHINE_UUID-MACHINE_UUID
            list.Add(new MachineId());
        }
    }
}
