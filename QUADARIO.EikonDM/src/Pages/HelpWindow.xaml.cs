/*
 * Shows a draggable help window that lists the program's configuration variables and lets the user
 * search them, while an IEikonDM command runs on a background task. After construction, Initialize
 * stores the IEikonDM and the command and hides the exit button. Display then runs the command off
 * the UI thread and shows the window modally. The command reports back through the IEikonDMWindow
 * methods: FinishExecution loads the variable help from embedded XML resources into the grid and
 * shows the exit button, and SetData with "CLOSE" closes the window. Search keeps a static row
 * cursor so that repeated Enter presses move to the next match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading;
using QUADARIO.EikonDM.Configuration;
using QUADARIO.EikonDM.Command;
using ICommand = QUADARIO.EikonDM.Command.ICommand;
using QUADARIO.EikonDM.UI;
using System.Threading.Tasks;
using System.Xml;
using System.Windows.Controls;
using System.Globalization;

namespace QUADARIO.EikonDM.Pages
{
    /// <summary>
    /// Interaction logic for HelpWindow.xaml
    /// </summary>
    public partial class HelpWindow : Window, IEikonDMWindow
    {
        /// <summary>
        /// Set by Initialize and used by the background command, the link handlers and the XML
        /// loading, so all of these need Initialize to have run first.
        /// </summary>
        private IEikonDM theEikonDM;
        private int ExitCode;
        private ICommand theCommand;
        /// <summary>
        /// Nesting depth kept by the Increase and Decrease methods; Information uses it to choose
        /// the message colour.
        /// </summary>
        private int progressLevel;
        private AutoResetEvent theEvent = new AutoResetEvent(false);
        private Thickness marginButtonLeft = new Thickness(325, 408, 0, 0);
        private Thickness marginButtonRight = new Thickness(443, 408, 40, 0);
        /// <summary>
        /// Brush parsed from the hex colour string; Information uses it for top-level messages,
        /// when progressLevel is zero.
        /// </summary>
        private SolidColorBrush brush = new BrushConverter().ConvertFromString("#EAEAEA") as SolidColorBrush;

        public HelpWindow()
        {
            InitializeComponent();

            // A left-button press on any part of the window that does not handle the event itself
            // starts a window drag.
            this.MouseLeftButtonDown += (sender, e) => DragMove();

            // -2 marks that the command has not returned a code yet; Display replaces it only when
            // Execute completes.
            ExitCode = -2;

            // Visible here, but Initialize hides it again until FinishExecution shows it once the
            // command is done.
            ExitButton.Visibility = Visibility.Visible;

            // CQID141282_2 - Fix ALT+F4 and Keyboard tab navigation for EDM Installer
            ExitButton.Focusable = true;
            Keyboard.Focus(ExitButton); // CQ149793
            // AddHandler lets Ctrl+F pressed in any child reach the window, unless a child marks
            // the key event handled first.
            this.AddHandler(Keyboard.KeyDownEvent, new KeyEventHandler(HandleKeyDownEvent));
        }

        void HandleKeyDownEvent(object sender, KeyEventArgs e)
        {
            // The bitwise test lets other modifiers be held as well, so Ctrl+Shift+F also moves
            // focus to the search box.
            if (e.Key == Key.F && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                Keyboard.Focus(SearchTextBox);
            }
        }

        public int GetExitCode()
        {
            return ExitCode;
        }

        public void Display()
        {
            // The command runs on a pool thread so that ShowDialog can run the UI message loop;
            // the command must reach the window's controls through the dispatcher, as
            // FinishExecution and SetData do.
            Task displayTask = Task.Factory.StartNew(() =>
            {
                ExitCode = theCommand.Execute(theEikonDM, this);

            });

            // Blocks until the window closes, either through the exit button or through a CLOSE
            // sent with SetData.
            ShowDialog();

            // Reached only after the window closes; ExitCode stays -2 unless the command has
            // returned.
            // Keep the dispatcher pumping so the command's Dispatcher.Invoke calls can complete,
            // also once closing the last window has started the application's shutdown.
            var waitFrame = new System.Windows.Threading.DispatcherFrame(false);
            // ContinueWith without options runs whether the command completes, faults or is
            // cancelled, so the frame always ends once the task finishes.
            displayTask.ContinueWith(t => waitFrame.Continue = false);
            System.Windows.Threading.Dispatcher.PushFrame(waitFrame);
            // The task has already ended here, so this returns at once; if the command threw, its
            // exception comes out wrapped in an AggregateException.
            Task.WaitAll(displayTask);
        }

        public void Initialize(IEikonDM theEikonDM, ICommand command)
        {
            this.theEikonDM = theEikonDM;
            // Must run before Display, whose task calls Execute on this command.
            theCommand = command;

            ExitButton.Visibility = Visibility.Hidden;
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            this.theEvent.Set();
            // Closing ends ShowDialog in Display, which then still waits for the command task to
            // finish.
            Close();
        }

        public bool ShouldContinueWhenFailed(string stepName, int errorCode)
        {
            // Always true, so a failed step is never stopped through this window.
            bool success = true;

            return success;
        }

        /// <summary>
        /// This window shows no progress, so this method and the two progress methods below accept
        /// calls and do nothing.
        /// </summary>
        public void SetProgressText(string message, bool setAsInformation = true)
        {
            return;
        }

        public void SetProgressValueSubStep(int valueStep, int subtotalSteps)
        {
        }

        public void StartProcessing(int currentStep, int totalSteps, string description)
        {
        }

        List<HelpItem> dataGrid1List;
        /// <summary>
        /// Static, so every HelpWindow instance shares this cursor; it holds the index after the
        /// last match, where the next Enter search starts.
        /// </summary>
        static int dataGrid1CurrentRow = 0;

        public void FinishExecution(int currentStep, int totalSteps, int errorCode)
        {
            // Marshalled to the UI thread so that the command can call FinishExecution from its
            // background task; parsing all twelve resources happens inside this call.
            this.Dispatcher.Invoke(new Action(() =>
            {
                dataGrid1List = LoadCollectionData();
                dataGrid1.ItemsSource = dataGrid1List;

                ExitButton.Visibility = Visibility.Visible;

                // CQID141282_2 - Fix ALT+F4 and Keyboard tab navigation for EDM Installer
                ExitButton.Focusable = true;
                Keyboard.Focus(SearchTextBox); //CQ149793

                // When the _returnCodes parameter is "1" (its default is "0"), setting the text
                // fires SearchTextBox_TextChanged, which scrolls to the first row whose ID or
                // description contains "Return Codes".
                if (Parameters.Instance.GetValue("_returnCodes", "0").Equals("1", StringComparison.OrdinalIgnoreCase))
                {
                    SearchTextBox.Text = "Return Codes";                    
                }
            }));
        }
        /// <summary>
        /// Error, Warning and Information all pass through AddMessageToShowDetailsPanel, which
        /// returns without showing the message, so the chosen colours have no visible effect.
        /// </summary>
        public void Error(string message)
        {
            AddMessageToShowDetailsPanel(message, Brushes.Red);
        }

        public void Warning(string message)
        {
            AddMessageToShowDetailsPanel(message, Brushes.Yellow);
        }

        public void Information(string message)
        {
            // Nested messages (progressLevel above zero) get gray, and top-level ones get the
            // field brush.
            AddMessageToShowDetailsPanel(message,
                                         progressLevel > 0 ? Brushes.Gray : brush);
        }

        private void AddMessageToShowDetailsPanel(string message, SolidColorBrush color)
        {
            return;
        }

        public void SetData(string name, object data)
        {
            // check for magic names        
            switch (name)
            {
                case "CLOSE":
                    // Close must run on the UI thread, so the caller waits here until the window
                    // has closed and ShowDialog in Display has returned.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        Close();
                    }));
                    break;
                // Accepted and ignored; any other name also falls through without effect.
                case "PROCESS_RUNNING":
                    break;
            }
        }

        public void IncreaseProgressLevel()
        {
            progressLevel++;
        }

        public void DecreaseProgressLevel()
        {
            // The guard keeps the level at zero when decreases outnumber increases.
            if (progressLevel > 0)
            {
                progressLevel--;
            }
        }

        private void CustomerZone_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each link handler passes IExplore.exe and the matching IEikonDM link to
            // systemUtilities.StartProcess; MouseDown fires for any mouse button.
            theEikonDM.systemUtilities.StartProcess("IExplore.exe", theEikonDM.CustomerZoneLink);
        }

        private void MySolneto_MouseDown(object sender, MouseButtonEventArgs e)
        {
            theEikonDM.systemUtilities.StartProcess("IExplore.exe", theEikonDM.MySolnetoLink);
        }

        private void Help_MouseDown(object sender, MouseButtonEventArgs e)
        {
            theEikonDM.systemUtilities.StartProcess("IExplore.exe", theEikonDM.HelpLink);
        }

        private void ContactUs_MouseDown(object sender, MouseButtonEventArgs e)
        {
            theEikonDM.systemUtilities.StartProcess("IExplore.exe", theEikonDM.ContactUsLink);
        }

        private void AboutUs_MouseDown(object sender, MouseButtonEventArgs e)
        {
            theEikonDM.systemUtilities.StartProcess("IExplore.exe", theEikonDM.AboutUsLink);
        }

        private void TextBlock_MouseEnter_1(object sender, MouseEventArgs e)
        {
            // This handler already runs on the UI thread, where Dispatcher.Invoke runs the action
            // at once; the leave handler below restores the arrow.
            Dispatcher.Invoke(new Action(() =>
            {
                this.Cursor = Cursors.Hand;
            }));

        }

        private void TextBlock_MouseLeave_1(object sender, MouseEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                this.Cursor = Cursors.Arrow;
            }));
        }

        /// <summary>
        /// This method will load the help information of variables defined in the XML files.
        /// </summary>        
        private List<HelpItem> LoadCollectionData()
        {
            List<HelpItem> helpItems;
            string resourceFile;
            try
            {
                // Files are read in this fixed order, which sets the row order in the grid and the
                // order in which Enter searches step through it.
                helpItems = new List<HelpItem>();

                resourceFile = string.Empty;

                resourceFile = "Variables_Install.xml";
                // CollectData catches its own errors, so a missing or bad file adds no rows and
                // the remaining files still load.
                CollectData(resourceFile, ref helpItems);

                resourceFile = "Variables_Options.xml";
                CollectData(resourceFile, ref helpItems);

                resourceFile = "Variables_CONFIG.xml";
                CollectData(resourceFile, ref helpItems);

                resourceFile = "Variables_DACS.xml";
                CollectData(resourceFile, ref helpItems);

                resourceFile = "Variables_DBU.xml";
                CollectData(resourceFile, ref helpItems);

                resourceFile = "Variables_FEEDS.xml";
                CollectData(resourceFile, ref helpItems);

                resourceFile = "Variables_LOG.xml";
                CollectData(resourceFile, ref helpItems);

                resourceFile = "Variables_MISC.xml";
                CollectData(resourceFile, ref helpItems);

                resourceFile = "Variables_REALTIME.xml";
                CollectData(resourceFile, ref helpItems);

                resourceFile = "Variables_RUS.xml";
                CollectData(resourceFile, ref helpItems);

                resourceFile = "Variables_SystemTest.xml";
                CollectData(resourceFile, ref helpItems);
                
                resourceFile = "Variables_ERRORCODE.xml";
                CollectData(resourceFile, ref helpItems);

                return helpItems;
            }
            catch (Exception exception)
            {
                // An exception that reaches here drops every item gathered so far, and the grid is
                // bound to an empty list.
                helpItems = new List<HelpItem>();
                theEikonDM.logger.Warning("LoadCollectionData -> " + exception.Message);
                return helpItems;
            }
        }

        /// <summary>
        /// This method will collect, from the XML file, all the help information necessary for 'Help' view
        /// </summary>
        /// <param name="resourceFile">XML resource file</param>
        private void CollectData(string resourceFile, ref List<HelpItem> helpItems)
        {
            StreamReader streamReader = null;
            try
            {
                // The resource name is the fixed namespace prefix plus the file name. A missing
                // resource gives a null stream, the StreamReader constructor then throws, and the
                // catch logs a warning.
                var streamResource = Assembly.GetExecutingAssembly().GetManifestResourceStream("QUADARIO.EikonDM.Configuration.ResourcesXML." + resourceFile);
                streamReader = new StreamReader(streamResource);
                var xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(streamReader.ReadToEnd());
                streamReader.Dispose();
                XmlNodeList xmlNodeList = theEikonDM.xmlUtilities.GetChildElement(xmlDocument.DocumentElement, "param");
                string id = string.Empty;
                string description = string.Empty;
                string @default = string.Empty;
                string internalUse = string.Empty;
                string obsolete = string.Empty;
                string valueName = string.Empty;
                string valueDescription = string.Empty;
                string msgId = string.Empty;
                // These locals are reused across params, and each iteration reassigns every one it
                // reads, so no value carries over from the previous param.
                bool addToList = false;
                int paramsCount = xmlNodeList.Count;
                XmlNodeList paramValuesList = null;
                XmlNode paramValues = null;
                XmlNode param = null;
                for (int i = 0; i < paramsCount; i++)
                {
                    param = xmlNodeList[i];
                    id = theEikonDM.xmlUtilities.GetNodeAttribute(param, "id");
                    description = theEikonDM.xmlUtilities.GetNodeChildText(param, "help");
                    @default = theEikonDM.xmlUtilities.GetNodeChildText(param, "defaultValue");
                    internalUse = theEikonDM.xmlUtilities.GetNodeAttribute(param, "internalUse");
                    obsolete = theEikonDM.xmlUtilities.GetNodeAttribute(param, "obsolete");
                    addToList = true;
                    // SelectNodes with a relative name takes only the direct "value" children of
                    // this param.
                    paramValuesList = param.SelectNodes("value");
                    int valuesCount = paramValuesList.Count;
                    for (int j = 0; j < valuesCount; j++)
                    {
                        paramValues = paramValuesList[j];
                        valueName = theEikonDM.xmlUtilities.GetNodeAttribute(paramValues, "name");
                        msgId = theEikonDM.xmlUtilities.GetNodeAttribute(paramValues, "msgId");

                        // A value with no msgId uses its own inner text; otherwise its text is
                        // looked up through GetMessageFromResourceXML.
                        if (string.IsNullOrEmpty(msgId))
                        {
                            valueDescription = paramValues.InnerText;
                        }
                        else
                        {
                            valueDescription = theEikonDM.GetMessageFromResourceXML(msgId);
                        }
                        // Add the parameter description...
                        // It Checks if help contants default values

                        description += Environment.NewLine;
                        // For help "Mode", default "1" and values 0 "Off" and 1 "On", the
                        // description becomes "Mode", then the line "• 0\t|  Off", then the line
                        // "• 1\t|  On (Default)".
                        description += "• " + valueName;
                        if (!string.IsNullOrEmpty(valueDescription))
                        {
                            description += "\t|  " + valueDescription;
                        }
                        // Exact, case-sensitive match against the defaultValue text.
                        if (valueName == @default)
                        {
                            description += " (Default)";
                        }
                    }

                    // The prefix checks ignore case, so "Yes" counts too; internal items are
                    // labelled and are listed only when IsHelpInternal is set.
                    if (internalUse.StartsWith("yes", StringComparison.CurrentCultureIgnoreCase))
                    {
                        description = "[Internal] " + description;
                        if (!theEikonDM.IsHelpInternal)
                        {
                            addToList = false;
                        }
                    }

                    // "hide" and obsolete always drop the item, even when IsHelpInternal is set.
                    if (internalUse.StartsWith("hide", StringComparison.CurrentCultureIgnoreCase) ||
                        obsolete.StartsWith("yes", StringComparison.CurrentCultureIgnoreCase))
                    {
                        addToList = false;
                    }

                    if (addToList)
                    {
                        // Items go into the caller's list in place, so if a later param in this
                        // file fails, the rows added before it stay.
                        helpItems.Add(
                            new HelpItem
                            {
                                ID = id,
                                Description = description,
                                Default = @default
                            }
                        );
                    }

                }
            }
            catch (System.Exception exception)
            {
                if (streamReader != null)
                    streamReader.Dispose();
                // The error is logged and not rethrown, so LoadCollectionData goes on with the
                // next file.
                theEikonDM.logger.Warning("CollectData -> " + exception.Message);
            }

        }

        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // New text restarts the search at the first row, while Enter in SearchTextBox_KeyDown
            // keeps the cursor so it finds the next match.
            dataGrid1CurrentRow = 0;
            SearchDataGrid(SearchTextBox.Text);
        }

        private void SearchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SearchDataGrid(SearchTextBox.Text);
            }
        }

        private void SearchDataGrid(string searchString)
        {
            // Exceptions are swallowed and the search does nothing, for example while
            // dataGrid1List is still null before FinishExecution.
            try
            {
                // Wraps to the top when the cursor is at or past the last index. With 10 rows, a
                // match at 8 sets the cursor to 9, and the next Enter starts again at 0.
                if (dataGrid1CurrentRow >= dataGrid1List.Count - 1)
                {
                    dataGrid1CurrentRow = 0;
                }
                // Both sides are upper-cased, so the match ignores case; an empty search string
                // matches every row.
                for (int i = dataGrid1CurrentRow; i < dataGrid1List.Count; i++)
                {
                    if (
                        (dataGrid1List[i].ID.ToUpperInvariant().Contains(searchString.ToUpperInvariant())) ||
                        (dataGrid1List[i].Description.ToUpperInvariant().Contains(searchString.ToUpperInvariant()))
                    )
                    {
                        // Uses index i in dataGrid1.Items, which relies on the grid showing
                        // dataGrid1List in list order.
                        dataGrid1.ScrollIntoView(dataGrid1.Items[i]);
                        dataGrid1CurrentRow = i + 1;
                        return;
                    }
                    else
                    {
                        // When nothing matches, the cursor ends at Count, so the next search wraps
                        // to the top.
                        dataGrid1CurrentRow = i + 1;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Row bound to the help grid: the variable id, its help text with value lines appended, and
    /// its default.
    /// </summary>
    internal class HelpItem
    {
        /// <summary>
        /// Variable ID
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Help 'description' for variable
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Default value for variable
        /// </summary>
        public string Default { get; set; }
    }

    /// <summary>
    /// In this multi-binding converter, values[0] is the value to test (taken through ToString) and
    /// values[1] is the search key; the result is true only when both are non-empty and the value
    /// contains the key, ignoring case.
    /// </summary>
    public class SearchValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string value = values[0] == null ? string.Empty : values[0].ToString();
            string searchKey = values[1] as string;

            // An empty key, or a key that is not a string, gives false.
            if (!string.IsNullOrEmpty(searchKey) && !string.IsNullOrEmpty(value))

                return value.ToLower().Contains(searchKey.ToLower());

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Returns null because the converter only works one way.
            return null;
        }
    }
}
