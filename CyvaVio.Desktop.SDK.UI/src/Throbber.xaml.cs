using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.ComponentModel;

namespace CyvaVio.Desktop.SDK.UI
{
    /// <summary>
    /// Interaction logic for Throbber.xaml
    /// </summary>
    public partial class Throbber : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Determines if the Animation should be playing.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(Throbber), new UIPropertyMetadata(true, OnIsActiveChanged));

        /// <summary>
        /// The stroke brush for the animation.
        /// </summary>
        public static readonly DependencyProperty AnimationStrokeProperty = DependencyProperty.Register("AnimationStroke", typeof(Brush), typeof(Throbber), new UIPropertyMetadata(new BrushConverter().ConvertFrom("#E2E2E2"), null));

        /// <summary>
        /// The default background brush used for the animation.
        /// </summary>
        public static readonly DependencyProperty AnimationBackgroundProperty = DependencyProperty.Register("AnimationBackground", typeof(Brush), typeof(Throbber), new UIPropertyMetadata(new BrushConverter().ConvertFrom("#E2E2E2")));

        /// <summary>
        /// The size of the animation.
        /// </summary>
        public static readonly DependencyProperty ThrobberSizeProperty = DependencyProperty.Register("ThrobberSize", typeof(ThrobberSize), typeof(Throbber), new UIPropertyMetadata(ThrobberSize.Small, OnThrobberSizeChanged));

        /// <summary>
        /// Initializes a new instance of the Throbber class.
        /// </summary>
        public Throbber()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the throbber animation should be playing.
        /// </summary>
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating what size the animationshould be..
        /// </summary>
        public ThrobberSize ThrobberSize
        {
            get { return (ThrobberSize)GetValue(ThrobberSizeProperty); }
            set { SetValue(ThrobberSizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating the animation background.
        /// </summary>
        public Brush AnimationBackground
        {
            get
            {
                return (Brush)GetValue(AnimationBackgroundProperty);
            }
            // The property is registered as Brush, so any Brush type matching this signature
            // may be assigned. The same applies to AnimationStroke.
            set { SetValue(AnimationBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating the animation stroke.
        /// </summary>
        public Brush AnimationStroke
        {
            get
            {
                return (Brush)GetValue(AnimationStrokeProperty);
            }
            set { SetValue(AnimationStrokeProperty, value); }
        }

        /// <summary>
        /// Handles IsActive property changes.
        /// </summary>
        /// <param name="d">The dependency object sending the notification.</param>
        /// <param name="e">A DependencyPropertyChangedEventArgs that contains the event data.</param>
        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Throbber throbber = d as Throbber;

            // IsActive affects the animation only through Visibility. Hidden keeps the layout
            // slot, and the IsVisibleChanged handler stops or restarts the storyboards.
            if ((bool)e.NewValue)
            {
                throbber.Visibility = Visibility.Visible;
            }
            else
            {
                throbber.Visibility = Visibility.Hidden;
            }
        }

        private static void OnThrobberSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Make sure the source is a Throbber.
            if (!(d is Throbber))
                return;
            ((Throbber)d).Resize();
        }

        private void Start()
        {
            PlayAnimation();
        }

        private void Stop()
        {
            StopAnimation();
        }

        internal void Resize()
        {
            if (ThrobberSize == ThrobberSize.Small)
            {
                SmallThrobber.Visibility = Visibility.Visible;
                LargeThrobber.Visibility = Visibility.Collapsed;
            }
            else
            {
                SmallThrobber.Visibility = Visibility.Collapsed;
                LargeThrobber.Visibility = Visibility.Visible;
            }

            // Small and large share one set of three storyboards. Stopping before starting ends
            // the clocks on the old shapes before SetTarget points them at the visible ones.
            Stop();
            Start();
        }

        private void PlayAnimation()
        {
            // This checks the control's own Visibility, not IsVisible, so a resize still starts
            // the animation while an ancestor is hidden.
            if (!IsThrobberVisible)
            {
                return;
            }

            if (ThrobberSize == ThrobberSize.Small)
            {
                PlaySmallAnimation();
            }
            else
            {
                PlayLargeAnimation();
            }
        }

        /// <summary>
        /// Each dot fades from 1 to 0.3 and back over 0.8 s. The begin offsets sit inside each
        /// storyboard, so the repeat periods are 0.8 s, 1.0 s and 1.2 s, and the dots drift in
        /// phase over time.
        /// </summary>
        private void PlaySmallAnimation()
        {
            // FindResource throws when the key is absent. These null checks only catch a resource
            // of another type.
            Storyboard sb1 = FindResource("PlayAnimation1") as Storyboard;
            if (sb1 != null)
            {
                Storyboard.SetTarget(sb1, rectangle1);
                sb1.Begin();
            }

            Storyboard sb2 = FindResource("PlayAnimation2") as Storyboard;
            if (sb2 != null)
            {
                Storyboard.SetTarget(sb2, rectangle2);
                sb2.Begin();
            }

            Storyboard sb3 = FindResource("PlayAnimation3") as Storyboard;
            if (sb3 != null)
            {
                Storyboard.SetTarget(sb3, rectangle3);
                sb3.Begin();
            }
        }

        private void PlayLargeAnimation()
        {
            Storyboard sb1 = FindResource("PlayAnimation1") as Storyboard;
            if (sb1 != null)
            {
                Storyboard.SetTarget(sb1, circle1);
                sb1.Begin();
            }

            Storyboard sb2 = FindResource("PlayAnimation2") as Storyboard;
            if (sb2 != null)
            {
                Storyboard.SetTarget(sb2, circle2);
                sb2.Begin();
            }

            Storyboard sb3 = FindResource("PlayAnimation3") as Storyboard;
            if (sb3 != null)
            {
                Storyboard.SetTarget(sb3, circle3);
                sb3.Begin();
            }
        }

        private void StopAnimation()
        {
            Storyboard sb1 = FindResource("PlayAnimation1") as Storyboard;
            if (sb1 != null)
            {
                sb1.Stop();
            }

            Storyboard sb2 = FindResource("PlayAnimation2") as Storyboard;
            if (sb2 != null)
            {
                sb2.Stop();
            }

            Storyboard sb3 = FindResource("PlayAnimation3") as Storyboard;
            if (sb3 != null)
            {
                sb3.Stop();
            }
        }

        private bool IsThrobberVisible
        {
            get
            {
                return this.Visibility == Visibility.Visible;
            }
        }

        /// <summary>
        /// Event handler to control animation based upon the control's visibility.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event Arguments</param>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Stopping first means a hide halts the dots and a show restarts them from the
            // beginning.
            Stop();
            if (e.NewValue is bool && (bool)e.NewValue)
            {
                Start();
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
