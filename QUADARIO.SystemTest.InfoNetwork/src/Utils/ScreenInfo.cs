using System.Drawing;

namespace QUADARIO.SystemTest.Utils
{
    /// <summary>
    /// One display: Id is the number of its device (\\.\DISPLAY2 gives 2, 0 when it has none).
    /// </summary>
    public class ScreenInfo
    {
        public int Id { get; set; }
        public bool IsPrimary { get; set; }
        public Rectangle Bound { get; set; }
        public string FriendlyName { get; set; }
    }
}
