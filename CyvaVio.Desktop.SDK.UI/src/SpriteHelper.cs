/*
 * Builds three frozen vector brushes once, when the class is first used, one for each close-button
 * state; all three paint the same 30 by 20 cell and differ only in their colours.
 */
using System.Windows;
using System.Windows.Media;

namespace CyvaVio.Desktop.SDK.UI
{
    /// <summary>
    /// The title bar button images: a cross drawn on the background of each button state.
    /// </summary>
    internal static class SpriteHelper
    {
        public static readonly Brush CloseButtonDefaultBrush = CreateCloseBrush(Colors.Transparent, Color.FromRgb(0x60, 0x60, 0x60));

        public static readonly Brush CloseButtonMouseOverBrush = CreateCloseBrush(Color.FromRgb(0xE8, 0x11, 0x23), Colors.White);

        public static readonly Brush CloseButtonPressedBrush = CreateCloseBrush(Color.FromRgb(0x9B, 0x0B, 0x17), Colors.White);

        private static Brush CreateCloseBrush(Color background, Color cross)
        {
            DrawingGroup sprite = new DrawingGroup();
            sprite.Children.Add(new GeometryDrawing(new SolidColorBrush(background), null, new RectangleGeometry(new Rect(0, 0, 30, 20))));
            // The two strokes, (11,6) to (19,14) and (19,6) to (11,14), form an 8 by 8 cross
            // centred at (15,10), the middle of the cell. Stretch.Fill then scales the cell and
            // the cross to the button's size.
            sprite.Children.Add(new GeometryDrawing(null, new Pen(new SolidColorBrush(cross), 1.5), Geometry.Parse("M11,6 L19,14 M19,6 L11,14")));
            DrawingBrush brush = new DrawingBrush(sprite) { Stretch = Stretch.Fill };
            // Freezing makes the shared static brush read-only, so WPF lets any thread use it,
            // including a window that runs on another UI thread.
            brush.Freeze();
            return brush;
        }
    }
}
