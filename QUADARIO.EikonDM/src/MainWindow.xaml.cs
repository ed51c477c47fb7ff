/*
 * Derives a window type from EikonFrameWindow without adding any members; its parameterless
 * constructor does nothing beyond base construction.
 */
using System.Windows;
using System.Windows.Controls;
using CyvaVio.Desktop.SDK.UI;

using QUADARIO.EikonDM.Pages;
using QUADARIO.EikonDM.UI;
using QUADARIO.EikonDM.Command;
using System.Windows.Interop;
using System.Windows.Media.Animation;

namespace QUADARIO.EikonDM
{
    public class MainWindow : EikonFrameWindow
    {
        public MainWindow()
        {
        }
    }
}
