/*
 * Holds two enumerations: byte-count thresholds grouped by install or update scenario, and numeric
 * result codes.
 */
using QUADARIO.SystemTest.Core;
using WindowsInstaller;

namespace QUADARIO.SystemTest.Tests.Prerequisites
{
    internal enum RequiredDiskSpace
    {
        //Mb 1024 * 1024 - formula used initially
        PREINSTALL_900_1400_OK = 943718400,
        /// <summary>
        /// This shares its value with the OK member above, so the two compare equal and
        /// Enum.ToString may return either name.
        /// </summary>
        PREINSTALL_900_1400_FAIL = 943718400,
        PREINSTALL_900_1400_RECOMMEND = 1717986918,

        /// <summary>
        /// 950 * 1024 * 1024 = 996147200, while the matching FAIL value uses the lower 750 MB
        /// figure.
        /// </summary>
        PREINSTALL_950_750_OK = 996147200,
        PREINSTALL_950_750_FAIL = 786432000,
        PREINSTALL_750_350_OK = 786432000,
        PREINSTALL_750_350_FAIL = 367001600,

        UPDATE_950_950_OK = 996147200,
        UPDATE_950_950_FAIL = 996147200,

        /// <summary>
        /// This takes the 950 MB value, while the OK and FAIL members beside it are 520 * 1048576.
        /// </summary>
        UPDATE_520_520_DISPLAY_OVERRIDE = 996147200,
        UPDATE_520_520_OK = 545259520,
        UPDATE_520_520_FAIL = 545259520,

        UPDATE_950_750_OK = 996147200,
        UPDATE_950_750_FAIL = 786432000,

        UPDATE_200_20_OK = 209715200,
        UPDATE_200_20_FAIL = 20971520,

        UPDATE_450_450_DISPLAY_OVERRIDE = 996147200,
        UPDATE_450_450_OK = 471859200,
        UPDATE_450_450_FAIL = 471859200
    }

    internal enum RetCode
    {
        PREINSTALL_OK = 1,
        PREINSTALL_ALERT = 2,
        /// <summary>
        /// These three take the implicit values 3, 4 and 5, which leaves 6 for PREINSTALL_FAIL.
        /// </summary>
        UPDATE_OK,
        UPDATE_ALERT,
        UPDATE_FAIL,
        PREINSTALL_FAIL = 6
    }

}
