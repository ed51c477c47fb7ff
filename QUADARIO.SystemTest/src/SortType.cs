/*
 * Enum of the two sort orders, by group or by status.
 */
using System.Windows.Forms;


namespace QUADARIO.SystemTest
{
    public enum SortType
    {
        ByGroup,
        ByStatus
    }
}
