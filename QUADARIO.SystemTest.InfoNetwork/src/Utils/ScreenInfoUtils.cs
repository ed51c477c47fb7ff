/*
 * Builds one ScreenInfo per Windows Forms screen, then can swap the device name kept in
 * FriendlyName for the description of the monitor attached to that device, using the Win32
 * display-device enumeration. RetrieveScreenFriendlyNames reads the device name back out of
 * FriendlyName. It therefore only works on a list from GetBasicInfoOfAllScreens whose names have
 * not yet been replaced.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QUADARIO.SystemTest.Utils
{
    public static class ScreenInfoUtils
    {
        /// <summary>
        /// Id, primary flag and bounds of every screen; the friendly name starts as the device
        /// name.
        /// </summary>
        public static List<ScreenInfo> GetBasicInfoOfAllScreens()
        {
            return Screen.AllScreens.Select(screen =>
            {
                // Id joins every digit of the device name. For example, "\\.\DISPLAY2" gives 2. A
                // name with no digits, or with too many digits for an int, fails TryParse and
                // gives 0.
                var digits = new string(screen.DeviceName.Where(char.IsDigit).ToArray());
                int id;
                return new ScreenInfo
                {
                    Id = int.TryParse(digits, out id) ? id : 0,
                    IsPrimary = screen.Primary,
                    Bound = screen.Bounds,
                    FriendlyName = screen.DeviceName
                };
            }).ToList();
        }

        /// <summary>
        /// Replaces each friendly name (the device name until then) with the name of the monitor
        /// attached to that device.
        /// </summary>
        public static void RetrieveScreenFriendlyNames(List<ScreenInfo> screens)
        {
            foreach (var screen in screens)
            {
                // cb must hold the struct's marshalled size before the call. Device index 0 asks
                // for the first monitor on the adapter named by lpDevice.
                var device = new DISPLAY_DEVICE { cb = Marshal.SizeOf(typeof(DISPLAY_DEVICE)) };
                // A failed call or a blank description leaves the device name in place.
                if (EnumDisplayDevices(screen.FriendlyName, 0, ref device, 0) && !string.IsNullOrWhiteSpace(device.DeviceString))
                {
                    screen.FriendlyName = device.DeviceString;
                }
            }
        }

        /// <summary>
        /// Field order and the fixed buffer lengths must match the Win32 DISPLAY_DEVICEW layout.
        /// Changing them changes cb and the marshalled data.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAY_DEVICE
        {
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceString;
            public int StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceKey;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, uint dwFlags);
    }
}
