
/*
 * Two enums: one classifies displayable entries as group, subgroup or test, and the other lists
 * system test modes.
 */
namespace QUADARIO.SystemTest
{
    public enum DisplayableType
    {
        Group,
        SubGroup,
        Test
    }

    public enum SystemTestMode
    {
        Silent,
        StandaloneSelectCountry,
        StandaloneStartTest,
        SysTemTestForEikon,
        SystemTestForFXT,
        OnlyLiteForCheckUpdate,
        SystemTest
    }
}
