/*
 * A templated search field that wraps an inner TextBox and keeps it in step with the Text
 * dependency property. OnApplyTemplate looks up the template parts and wires their handlers.
 * Key-up copies the typed text into Text, or clears it on Escape. Changes to Text are written back
 * into the TextBox, and every TextBox change re-evaluates whether the clear button, search icon
 * and cue text are shown. Paste is intercepted and spliced into Text, and CaretIndex is pushed one
 * way, from the property to the TextBox.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;
using System.Windows.Controls.Primitives;
using System.Text;

namespace CyvaVio.Desktop.SDK.UI
{
    public class SearchBox : Control
    {
        public static readonly DependencyProperty InputLabelProperty =
            DependencyProperty.Register("InputLabel", typeof(string), typeof(SearchBox), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// OnTextChanged writes each new value into the inner TextBox, turning null into an empty
        /// string; before the template is applied the value is only stored.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(SearchBox), new UIPropertyMetadata(null, OnTextChanged));

        public static readonly DependencyProperty TextHeightProperty =
            DependencyProperty.Register("TextHeight", typeof(double), typeof(SearchBox), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty CloseToolTipProperty =
            DependencyProperty.Register("CloseToolTip", typeof(string), typeof(SearchBox), new FrameworkPropertyMetadata());

        /// <summary>
        /// When false, the clear part stays collapsed whatever the text is, and the search icon may
        /// show instead.
        /// </summary>
        public static readonly DependencyProperty ShowClearProperty =
            DependencyProperty.Register("ShowClear", typeof(bool), typeof(SearchBox), new FrameworkPropertyMetadata(true));

        public static readonly DependencyProperty ShowSearchIconProperty =
            DependencyProperty.Register("ShowSearchIcon", typeof(bool), typeof(SearchBox), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Flows only from this property to the TextBox: caret moves made by typing are not written
        /// back here.
        /// </summary>
        public static readonly DependencyProperty CaretIndexProperty =
    DependencyProperty.Register("CaretIndex", typeof(int), typeof(SearchBox), new UIPropertyMetadata(0, OnCaretIndex));

        /// <summary>
        /// The template parts below stay null until OnApplyTemplate, and stay null if the template
        /// lacks the named part.
        /// </summary>
        private Border _close;

        private TextBox _input;

        private ScrollViewer _inputContentHost;

        private Border _search;

        private TextBlock _cueTextBlock;

        static SearchBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchBox), new FrameworkPropertyMetadata(typeof(SearchBox)));
        }

        public string InputLabel
        {
            get { return (string)GetValue(InputLabelProperty); }
            set { SetValue(InputLabelProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public double TextHeight
        {
            get { return (double)GetValue(TextHeightProperty); }
            set { SetValue(TextHeightProperty, value); }
        }

        public string CloseToolTip
        {
            get { return (string)GetValue(CloseToolTipProperty); }
            set { SetValue(CloseToolTipProperty, value); }
        }

        public bool ShowClear
        {
            get { return (bool)GetValue(ShowClearProperty); }
            set { SetValue(ShowClearProperty, value); }
        }

        public bool ShowSearchIcon
        {
            get { return (bool)GetValue(ShowSearchIconProperty); }
            set { SetValue(ShowSearchIconProperty, value); }
        }

        public int CaretIndex
        {
            get { return (int)GetValue(CaretIndexProperty); }
            set { SetValue(CaretIndexProperty, value); }
        }

        /// <summary>
        /// Gets the text input control that is part of the SearchBox.
        /// </summary>
        public TextBox Input
        {
            get { return _input; }
        }

        /// <summary>
        /// Reads through Input, so the template must have been applied first; before that Input is
        /// null.
        /// </summary>
        public bool IsKeyboardFocused
        {
            get { return Input.IsKeyboardFocused; }
        }

        /// <summary>
        /// Code to override base class OnApplyTemplate methods
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _input = GetTemplateChild("PART_Input") as TextBox;
            _close = GetTemplateChild("PART_Close") as Border;
            _search = GetTemplateChild("PART_Search") as Border;
            _cueTextBlock = GetTemplateChild("PART_CueText") as TextBlock;
            // Handlers are wired only when the input, clear and search parts all exist; the cue
            // text block is optional.
            if (_input != null && _close != null && _search != null)
            {
                _input.KeyUp += _input_KeyUp;
                _input.TextChanged += input_TextChanged;
                _close.MouseLeftButtonDown += _close_MouseLeftButtonDown;
                _search.MouseLeftButtonDown += search_MouseLeftButtonDown;
                DataObject.AddPastingHandler(_input, OnInputPaste);

                // Initialize
                if (!string.IsNullOrEmpty(Text))
                {
                    _input.Text = Text;
                    ToggleCloseVisibility(Visibility.Visible);
                }
                else
                {
                    ToggleCloseVisibility(Visibility.Collapsed);
                }
            }

            this.Loaded += new RoutedEventHandler(InputBox_Loaded);
        }

        private void search_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the click as handled so it does not travel further up the visual tree.
            e.Handled = true;
        }

        /// <summary>
        /// Event handler for key up on the input element
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event Arguments</param>
        private void _input_KeyUp(object sender, KeyEventArgs e)
        {
            // Text is synced on key-up rather than on every text change. Setting Text fires
            // OnTextChanged, which writes the same text back into the TextBox, or empties it on
            // Escape.
            Text = e.Key == Key.Escape ? string.Empty : _input.Text;
        }

        private void OnInputPaste(object sender, DataObjectPastingEventArgs e)
        {
            try
            {
                _input.AcceptsReturn = true;
                // Worked example: Text "abcd", caret 2, pasted "XY" gives "ab"+"XY"+"cd" =
                // "abXYcd". The index is 3, so the caret lands at 3+2-1 = 4, just after the pasted
                // text.
                int index = _input.CaretIndex + 1;
                string pastedText = Convert.ToString(e.DataObject.GetData(DataFormats.Text));
                StringBuilder sb = new StringBuilder();
                sb.Append(Text == null ? string.Empty : Text.Substring(0, _input.CaretIndex));
                sb.Append(pastedText);
                sb.Append(Text == null ? string.Empty : Text.Substring(_input.CaretIndex, Text.Length - _input.CaretIndex));
                Text = sb.ToString();
                _input.CaretIndex = index + pastedText.Length - 1;
                CaretIndex = _input.CaretIndex;
            }
            finally
            {
                _input.AcceptsReturn = false;
                // Cancelling the built-in paste stops the TextBox from inserting the text a second
                // time. This sits in finally, so it runs even if the splice throws.
                e.CancelCommand();
                e.Handled = true;
            }
        }
        /// <summary>
        /// Event handler for CaretIndex changes
        /// </summary>
        /// <param name="d">The dependency objec.t</param>
        /// <param name="e">Event Arugments</param>
        private static void OnCaretIndex(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SearchBox searchBox = d as SearchBox;

            if (searchBox == null || searchBox.Input == null)
            {
                return;
            }

            // Only the TextBox's caret is moved; focus and selection are left as they are.
            searchBox.Input.CaretIndex = (int)e.NewValue;
        }

        private void ToggleCloseVisibility(Visibility visibility)
        {
            if (_close != null)
            {
                // ShowClear overrides the requested visibility.
                _close.Visibility = !ShowClear ? Visibility.Collapsed : visibility;
            }

            if (_search != null)
            {
                // The icon shows when the clear part is not offered (ShowClear off or text empty)
                // and ShowSearchIcon is on. For example, text "a" with ShowClear on collapses it;
                // with ShowClear off it is visible.
                _search.Visibility = ((!ShowClear || visibility == Visibility.Collapsed) && ShowSearchIcon) ? Visibility.Visible : Visibility.Collapsed;
            }

            if (_cueTextBlock != null)
            {
                // The cue text follows the TextBox's own text rather than the visibility argument,
                // so it is correct whichever caller asks.
                _cueTextBlock.Visibility = string.IsNullOrEmpty(_input.Text) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Event handler for Text changes
        /// </summary>
        /// <param name="d">The dependency objec.t</param>
        /// <param name="e">Event Arugments</param>
        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SearchBox searchBox = d as SearchBox;

            if (searchBox == null || searchBox.Input == null)
            {
                return;
            }

            searchBox.Input.Text = e.NewValue == null ? string.Empty : (string)e.NewValue;
            if (searchBox.Input.Text.Length == 0)
            {
                // Setting the property rather than the TextBox field routes through OnCaretIndex,
                // so the property and the TextBox agree at 0.
                searchBox.CaretIndex = 0;
            }
        }

        /// <summary>
        /// Event handler for close mouse down
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event Arguments</param>
        private void _close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_input != null)
            {
                // Clearing Text empties the TextBox through OnTextChanged. That raises
                // TextChanged, which collapses the clear part.
                Text = string.Empty;
                e.Handled = true;
            }
        }

        private void InputBox_Loaded(object sender, RoutedEventArgs e)
        {
            if (_input != null)
            {
                // Reaches into the TextBox's own template, so this needs that template to be
                // applied by Loaded. The cast throws if the part is not a ScrollViewer.
                _inputContentHost = (ScrollViewer)_input.Template.FindName("PART_ContentHost", _input);
                // Insets the text area by 20 on the right and by 1 or 2 on the other sides.
                _inputContentHost.Margin = new Thickness(1, 2, 20, 1);
            }
        }

        /// <summary>
        /// Event handler for TextChanged event
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event Arugments</param>
        private void input_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any non-empty text asks for the clear part; ToggleCloseVisibility still applies
            // ShowClear and ShowSearchIcon.
            if (_input.Text.Length > 0)
            {
                ToggleCloseVisibility(Visibility.Visible);
            }
            else
            {
                ToggleCloseVisibility(Visibility.Collapsed);
            }
        }
    }
}
