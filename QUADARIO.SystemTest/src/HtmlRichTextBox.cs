using System;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using QUADARIO.SystemTest.Core.Utils;

namespace QUADARIO.SystemTest
{
	/// <summary>
	/// A RichTextBox that displays simple HTML.
	/// </summary>
	public class HtmlRichTextBox : RichTextBox
    {
        /// <summary>
        /// The html property to bind the RichTextBox to.
        /// </summary>
		public static DependencyProperty HtmlProperty = 
			DependencyProperty.Register("Html", typeof(string), typeof(HtmlRichTextBox), new UIPropertyMetadata("Html", OnHtmlChanged));

        /// <summary>
        /// The property to get or set the HTML value.
        /// </summary>
        public string Html
        {
			get { return (string)GetValue(HtmlProperty); }
			set { SetValue(HtmlProperty, value); }
        }

        /// <summary>
        /// Called when [HTML changed].
        /// </summary>
        /// <param name="s">The s.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        public static void OnHtmlChanged(DependencyObject s, DependencyPropertyChangedEventArgs e)
        {
            // Every change builds a fresh FlowDocument, so earlier content never carries over into
            // the new text.
            HtmlRichTextBox r = (HtmlRichTextBox)s;

			FlowDocument document = new FlowDocument();

			Paragraph paragraph = new Paragraph();

			document.Blocks.Add(paragraph);
			r.Document = document;

			string data = r.Html;

			// A null or empty string collapses the box so it takes no layout space; the new empty
			// document is still assigned first.
			if (string.IsNullOrEmpty(data))
			{
				r.Visibility = Visibility.Collapsed;
				return;
			}

			Analyse(paragraph.Inlines, data);
			r.Visibility = Visibility.Visible;
		}

		private static readonly SolidColorBrush LinkBrush =
			new SolidColorBrush(new Color() {
				A = 255,
				R = 0,
				G = 179,
				B = 227
			});

        /// <summary>
        /// Analyses the specified inlines.
        /// </summary>
        /// <param name="inlines">The inlines.</param>
        /// <param name="data">The data.</param>
		private static void Analyse(InlineCollection inlines, string data)
		{
			if (data.Length == 0)
				return;

			// The loop ends when curIndex is -1; every branch either advances it or returns.
			int curIndex = 0;

			while (curIndex > -1)
			{
				if (data[curIndex] != '<')
				{
					int nextIndex = data.IndexOf('<', curIndex);
					if (nextIndex == -1)
					{
						inlines.Add(new Run(data.Substring(curIndex)));
						curIndex = -1;
						continue;
					}
					{
						string run = data.Substring(curIndex, nextIndex - curIndex);
						inlines.Add(new Run(run));
						curIndex = nextIndex;
					}
				}
				else
				{
					// A '<' with no closing '>' stops parsing, and the rest of the text is
					// dropped.
					int nextEnd = data.IndexOf('>', curIndex);
					if (nextEnd == -1)
						return;
					string s = data.Substring(curIndex, nextEnd - curIndex + 1);

					string tagEnd = null;
					InlineCollection context = null;

					// Only single-quoted hrefs are recognised; any other tag stops parsing at that
					// point.
					if (s.IndexOf("<a href='") == 0)
					{
						tagEnd = "</a>";
						// Index 8 is the opening quote in "<a href='", so the URL starts at 9. For
						// "<a href='x'>" the URL is "x".
						int urlstart = 8;

						int endurlstart = s.IndexOf('\'', urlstart + 1);
						if (endurlstart == -1)
							return;

						string url = s.Substring(urlstart + 1, endurlstart - urlstart - 1);
						// A relative or malformed address leaves the link without a target.
						Uri uri;
						Uri.TryCreate(url, UriKind.Absolute, out uri);
						Hyperlink hyperlink = new Hyperlink()
						{
							Foreground = LinkBrush,
							NavigateUri = uri,
							Cursor = Cursors.Hand
						};

						hyperlink.PreviewMouseLeftButtonDown += DownloadLinkInResult;

						inlines.Add(hyperlink);
						context = hyperlink.Inlines;
					}
					else if (s == "<i>")
					{
						tagEnd = "</i>";
						Italic italic = new Italic();
						inlines.Add(italic);
						context = italic.Inlines;
					}
					else if (s == "<b>")
					{
						tagEnd = "</b>";
						Bold bold = new Bold();
						inlines.Add(bold);
						context = bold.Inlines;
					}
					else if (s == "<u>")
					{
						tagEnd = "</u>";
						Underline underline = new Underline();
						inlines.Add(underline);
						context = underline.Inlines;
					}
					else
						return;

					// The first matching close tag ends the span, so nested tags of the same kind
					// are cut short. For "<b>a<b>c</b>d</b>" the bold span is "a<b>c".
					int nextStart = data.IndexOf(tagEnd, nextEnd);
					if (nextStart == -1)
						return;

					// The inner text is parsed recursively into the new element, so different tag
					// kinds can nest.
					string newdata = data.Substring(nextEnd + 1, nextStart - nextEnd - 1);
					Analyse(context, newdata);
					curIndex = nextStart + tagEnd.Length;
					// Ending exactly at the close tag sets -1, because data[curIndex] would be out
					// of range.
					if (curIndex >= data.Length)
						curIndex = -1;
				}
			}
		}

        /// <summary>
        /// Downloads the link in result.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs" /> instance containing the event data.</param>
		private static void DownloadLinkInResult(object sender, MouseButtonEventArgs e)
		{
			if (! (sender is Hyperlink) )
				return;
			try
			{
				Hyperlink hyperlink = sender as Hyperlink;
				// The browser path is read from the App Paths key in HKLM; if it is absent, the
				// click does nothing.
				object value = new RegistryManager().GetValue(Registry.LocalMachine, "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\IEXPLORE.EXE", null);
				if (value == null)
					return;

				// The absolute URI is passed as a command-line argument to that executable.
				Process.Start(value.ToString(), hyperlink.NavigateUri.AbsoluteUri);
			}
			catch (Exception exception)
			{
				// Failures are only logged, so a bad click never crashes the UI.
				Logger.Error("HtmlRichTextBox.DownloadLinkInResult() - Error while opening Internet Explorer to download link. Error message: " + exception.Message);
			}
		}
    }
}
