/*
 * Lets the user pick a country before a system test starts and records the datacenter tied to that
 * country. The constructor sets the UI culture from configuration, fills a country-to-datacenter
 * dictionary from a file found through the exe path, builds the combo box from it, and preselects
 * the entry whose geo ID matches the user's registry Nation value. The update-site label shows the
 * chosen entry's displayed datacenter and is the value handed to the shared proxy on start, so
 * every selection path keeps that label current. The start button stays disabled and faded while
 * no real country is selected.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Media;
using Microsoft.Win32;

namespace QUADARIO.SystemTest
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Navigation;
    using System.Windows.Shapes;
    using System.Threading;
    using System.Globalization;
    using System.Windows.Threading;
    using System.Management;
    using System.Net.NetworkInformation;
    using OpsCon = QUADARIO.SystemTest.OpsConsole;
    using QUADARIO.SystemTest.Utils;

    /// <summary>
    /// Interaction logic for SelectCountry.xaml
    /// </summary>
    public partial class SelectCountry : UserControl
    {
        /// <summary>
        /// Configuration key whose value DoLocalization reads to choose the UI culture.
        /// </summary>
        public static String COMMON_REGIONAL_SETTINGS_UI_LANGUAGE = "COMMON/REGIONAL_SETTINGS/UI_LANGUAGE";
        private SystemTestSuite _suite = SystemTestSuite.undefined;
        /// <summary>
        /// Filled by ListCountry from the datacenter file; its keys are listed in the full section
        /// of the combo box and looked up when the selection changes.
        /// </summary>
        private Dictionary<String, CountryDatacenterInfo> _countryDatacenterInfoList = new Dictionary<string, CountryDatacenterInfo>();

        public SelectCountry(SystemTestSuite suite = SystemTestSuite.undefined)
        {
            // Runs before InitializeComponent, so the thread's UI culture is already set when the
            // XAML content is created.
            DoLocalization();
            InitializeComponent();

            ListCountry();
            SelectUserCountry();

            // Attached only after the initial selection, so that programmatic choice does not run
            // OnCountrySelection; SelectUserCountry sets the label itself. With an empty list the
            // handler is never attached.
            if(_countryDatacenterInfoList.Count > 0)
                _comboboxCountryList.SelectionChanged += OnCountrySelection;

            _suite = suite;

            // Attached after SelectUserCountry, so disabling the button there does not move focus,
            // while later disabling, including the one just below, sends focus to the combo box.
            _startTestBtn.IsEnabledChanged += StartTestBtn_IsVisibleChanged;

            if (_comboboxCountryList.SelectedValue == null)
            {
                _startTestBtn.IsEnabled = false;
                _startTestBtn.Opacity = 0.25;
            }
            else
            {
                // ContextIdle defers the focus call until the dispatcher has finished
                // higher-priority work such as layout.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                                            new System.Action(delegate
                                            {
                                                _startTestBtn.Focus();
                                            }
                                        ));
            }
        }

        private void DoLocalization()
        {
            string language = Kobra.GetKobraConfigPropertyValue(COMMON_REGIONAL_SETTINGS_UI_LANGUAGE);
            // Compared case-insensitively, so a configured "ZH-CN" still selects zh-CN; any other
            // value leaves the current UI culture unchanged.
            if (language.ToLower() == "zh-cn")
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
            }
            else if (language.ToLower() == "ja-jp")
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja-JP");
            }
        }

        private void StartTestBtn_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to disabled matters: focus returns to the combo box so a valid country
            // can be picked, again deferred to ContextIdle.
            if ((bool)e.NewValue == false)
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, 
                    new System.Action(delegate
                    {
                        _comboboxCountryList.Focus();
                    }
                ));
            }
        }

        /// <summary>
        /// Build Combobox List from availableDatacenters
        /// </summary>
        private void ListCountry()
        {
            _comboboxCountryList.Items.Clear();
            String eikonPath = SystemTestProxy.Instance.EikonDMInfo.ExePath;
            RSTTestEngine.ReadCountryDataCenterFile(eikonPath, ref _countryDatacenterInfoList);
            // If the file yields no entries, the combo box is left empty and no separator is
            // added.
            if (_countryDatacenterInfoList.Count == 0)
            {
                return;
            }

            // Resulting order is the main entries sorted, a disabled separator, then every key
            // sorted, so a main country appears in both sections. For example, main {France,
            // Brazil} and keys {Chile, Brazil, France} give Brazil, France, separator, Brazil,
            // Chile, France.
            this.AddG20CountryToCombobox();
            this.AddSeparatorToCombobox();
            this.AddAllCountryToCombobox();
        }

        private void AddG20CountryToCombobox()
        {
            ArrayList allMainCountryList = new ArrayList();
            foreach (CountryDatacenterInfo value in _countryDatacenterInfoList.Values)
            {
                if (value.isMain)
                {
                    allMainCountryList.Add(value.country);
                }
                
            }
            //Order Country List by Alphabetical Order
            allMainCountryList.Sort();
            foreach (string countryName in allMainCountryList)
            {
                _comboboxCountryList.Items.Add(countryName);
            }
        }

        private void AddAllCountryToCombobox()
        {
            ArrayList allCountryList = new ArrayList();
            allCountryList.AddRange (_countryDatacenterInfoList.Keys);
            //Order Country List by Alphabetical Order
            allCountryList.Sort();
            foreach (string countryName in allCountryList)
            {
                _comboboxCountryList.Items.Add(countryName);
            }
        }

        private void AddSeparatorToCombobox()
        {
            SolidColorBrush solidColorBrush = new SolidColorBrush();
            solidColorBrush.Color = Colors.Black;
            Rectangle rectangle = new Rectangle();
            rectangle.Height = 2;
            // Takes the combo box's set Width so the line spans the drop-down.
            rectangle.Width = _comboboxCountryList.Width;
            rectangle.Stretch = Stretch.Fill;
            rectangle.Fill = solidColorBrush;
            ComboBoxItem cmbItem = new ComboBoxItem();
            cmbItem.Content = rectangle;
            // Disabled so the separator cannot be chosen from the list.
            cmbItem.IsEnabled = false;

            _comboboxCountryList.Items.Add(cmbItem);
        }

        private void SelectUserCountry()
        {
            int nation = 0;
            // The current user's Nation value is parsed as a geo ID and compared with each entry's
            // geoid; the first match is selected and its datacenter shown.
            if (int.TryParse(RegistryKeyUtils.GetRegistryValue(RegistryHive.CurrentUser, "Control Panel\\\\International\\\\Geo\\\\", "Nation", RegistryView.Default), out nation))
            {
                foreach (CountryDatacenterInfo countryDatacenterInfo in _countryDatacenterInfoList.Values)
                {
                    if (countryDatacenterInfo.geoid == nation)
                    {
                        _comboboxCountryList.SelectedValue = countryDatacenterInfo.country;
                        
                        _lblUpdateSite.Content=countryDatacenterInfo.displayedDatacenter;

                        break;
                    }
                }
                // Empty Text means no entry matched, so a placeholder is inserted at the top and
                // selected, shifting every real item down by one, and the start button stays
                // disabled until a real country is picked.
                if (_comboboxCountryList.Text == "")
                {
                    _comboboxCountryList.Items.Insert(0, "Select your country");
                    _comboboxCountryList.SelectedIndex = 0;
                    _startTestBtn.IsEnabled = false;
                    _startTestBtn.Opacity = 0.25;
                }
            }
        }

        private void btnStartTest_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) checkbox state counts as unchecked.
            SystemTestProxy.Instance.IsAdvisorEnabled = AdvisorToolCheckbox.IsChecked ?? false;
            // The datacenter is taken from the label text, not the dictionary, so it is whatever
            // the last selection or SelectUserCountry put there.
            SystemTestProxy.Instance.DataCenter = (string)_lblUpdateSite.Content;

            SystemTestProxy.Instance.ShowTestView(_suite);
        }

        #region Count Country
        /// <summary>
        /// Selection Changed
        /// Set the update site in label bottom right
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnCountrySelection(object sender, SelectionChangedEventArgs e)
        {
            // Each added item is cast to string; only names found in the dictionary update the
            // label.
            foreach (string value in e.AddedItems)
            {
                if (_countryDatacenterInfoList.ContainsKey(value))
                {
                    _lblUpdateSite.Content = _countryDatacenterInfoList[value].displayedDatacenter;
                }
            }

            // Any selection first enables the button; the placeholder check below then undoes
            // that.
            if (!_startTestBtn.IsEnabled)
            {
                _startTestBtn.IsEnabled = true;
                _startTestBtn.Opacity = 1;
            }

            // Choosing the placeholder disables the button again and clears the label so no
            // earlier datacenter stays shown; the disabling also fires
            // StartTestBtn_IsVisibleChanged.
            if (e.AddedItems[0].ToString() == "Select your country")
            {
                _startTestBtn.IsEnabled = false;
                _startTestBtn.Opacity = 0.25;
                _lblUpdateSite.Content = "";
            }

            // Focus moves to the start button after each selection so it can be pressed straight
            // away.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, 
                new System.Action(delegate
                {
                    _startTestBtn.Focus();
                }
            ));

        }

        #endregion Count Country

        /// <summary>
        /// Opens the navigated hyperlink.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnNavigate(object sender, RequestNavigateEventArgs e)
        {
            string url = e.Uri.AbsoluteUri;
            HyperlinkUtils.OpenUrl(url);
            // Marking the event handled stops it from routing further once the link has been
            // opened.
            e.Handled = true;
        }

        private void OnClickFullTestDesc(object sender, MouseButtonEventArgs e)
        {
            // Starts a separate browser process with a fixed description page; the returned
            // process is not kept.
            Process.Start("IExplore.exe", 
                "http://customers.vendor.example/rph/instl/sliver.aspx?topic=SystemTestAbout");
        }

        private void OnClickPrivacyStatement(object sender, MouseButtonEventArgs e)
        {
            // Same approach for the fixed privacy statement page.
            Process.Start("IExplore.exe",
                "http://www.vendor.example/products_services/financial/privacy_statement");
        }
    }
}
