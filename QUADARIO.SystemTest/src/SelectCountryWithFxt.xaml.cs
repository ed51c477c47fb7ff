/*
 * Backs a control where the user picks a country, sees its data center and picks test options
 * before starting a system test. Construction sets the UI culture, fills the country list from a
 * data file, preselects the country from the Windows geographic setting, and only then hooks
 * selection changes. The start button stays disabled and dimmed while no real country is chosen,
 * and focus moves between it and the list through deferred dispatcher calls. Starting writes the
 * mode, suite, options and data center to the shared proxy and asks it to show the test view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;
using QUADARIO.SystemTest.Utils;
using System.Windows.Shapes;
using System.Management;
using Microsoft.Win32;
using QUADARIO.SystemTest.Core.Utils;

namespace QUADARIO.SystemTest
{    
    /// <summary>
    /// Interaction logic for SelectCountryWithFxt.xaml
    /// </summary>
    public partial class SelectCountryWithFxt : System.Windows.Controls.UserControl
    {        
        public static string COMMON_REGIONAL_SETTINGS_UI_LANGUAGE = "COMMON/REGIONAL_SETTINGS/UI_LANGUAGE";
        static System.Text.RegularExpressions.Regex ipAddressTypoRegex = new Regex(@"^([0-9]{1,3}?)(\.[0-9]{0,3}?){0,4}$");
        static System.Text.RegularExpressions.Regex portTypoRegex = new Regex(@"^[0-9]{1,5}$");

        private SystemTestSuite _suite;
        /// <summary>
        /// Maps a country name to its data center record; ListCountry fills it, and its keys are
        /// the strings put in the combo box and looked up again on selection.
        /// </summary>
        Dictionary<String, CountryDatacenterInfo> _countryDatacenterInfoList = new Dictionary<string, CountryDatacenterInfo>();

        public SelectCountryWithFxt(SystemTestSuite suite = SystemTestSuite.Default)
        {
            // Runs before InitializeComponent so the UI culture is already set when the XAML and
            // its resources load.
            DoLocalization();

            InitializeComponent();

            ListCountry();
            SelectUserCountry();
            // Selection is hooked only after SelectUserCountry has made its own choice, so that
            // choice does not run the handler, and only when countries were read.
            if (_countryDatacenterInfoList.Count > 0)
            {
                _comboboxCountryList.SelectionChanged += new SelectionChangedEventHandler(OnCountrySelection);
            }

            _suite = suite;

            // Hooked before the check below, so disabling the button there also moves focus to the
            // country list.
            _startTestBtn.IsEnabledChanged += new DependencyPropertyChangedEventHandler(StartTestBtn_IsVisibleChanged);
            if (_comboboxCountryList.SelectedValue == null)
            {
                _startTestBtn.IsEnabled = false;
                _startTestBtn.Opacity = 0.25;
            }
            else
            {
                // ContextIdle defers the focus call until higher-priority loading and layout work
                // has run, when the button can take focus.
                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, (System.Action)(() =>
                {
                    _startTestBtn.Focus();
                }));
            }

            InitializeCheckBoxOption();
        }

        private void InitializeCheckBoxOption()
        {
            // Prerequisite is set before the other two are cleared, so if an unchecked handler
            // runs during these changes the at-least-one guard already finds a box checked.
            AdvisorToolCheckbox.IsChecked = false;
            
            //Default Fxt prerequisite is checked
            FxtPrerequisiteCheckbox.IsChecked = true;
            FxtNetworkCheckbox.IsChecked = false;
            FxtBandwidthCheckbox.IsChecked = false;
        }

        private void DoLocalization()
        {
            var uiLanguage = Kobra.GetKobraConfigPropertyValue(COMMON_REGIONAL_SETTINGS_UI_LANGUAGE);
            // Only zh-cn and ja-jp, compared ignoring case, change the thread's UI culture; any
            // other value keeps the current one.
            if (uiLanguage.ToLower() == "zh-cn")
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CN");
            }
            else if (uiLanguage.ToLower() == "ja-jp")
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja-JP");
            }
        }

        private void StartTestBtn_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on every change of the start button's enabled state; when it becomes disabled,
            // focus goes to the country list so the user can pick again.
            if ((bool)e.NewValue == false)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, (System.Action)(() =>
                {
                    _comboboxCountryList.Focus();
                }));
            }
        }

        private void ListCountry()
        {
            _comboboxCountryList.Items.Clear();

            string exePath = SystemTestProxy.Instance.EikonDMInfo.ExePath;
            // Records are read from a file found through the executable path and written into the
            // dictionary by reference; if it stays empty the list is left blank.
            RSTTestEngine.ReadCountryDataCenterFile(exePath, ref _countryDatacenterInfoList);

            if (_countryDatacenterInfoList.Count == 0)
            {
                return;
            }

            // Items come as main countries, a separator, then every country, each group sorted, so
            // main countries appear twice: with records A (main) and B the items are A, separator,
            // A, B.
            AddG20CountryToCombobox();
            AddSeparatorToCombobox();
            AddAllCountryToCombobox();                       
        }

        private void AddG20CountryToCombobox()
        {
            ArrayList countryG20Collection = new ArrayList();
            foreach (CountryDatacenterInfo countryDatacenterInfo in _countryDatacenterInfoList.Values)
            {
                if (countryDatacenterInfo.isMain)
                {
                    countryG20Collection.Add(countryDatacenterInfo.country);
                }
            }

            countryG20Collection.Sort();
            foreach (string country in countryG20Collection)
            {
                _comboboxCountryList.Items.Add(country);
            }
        }

        private void AddAllCountryToCombobox()
        {
            ArrayList countryCollection = new ArrayList();
            countryCollection.AddRange(_countryDatacenterInfoList.Keys);
            countryCollection.Sort();
            foreach (string country in countryCollection)
            {
                _comboboxCountryList.Items.Add(country);
            }
        }

        private void AddSeparatorToCombobox()
        {
            SolidColorBrush fillColor = new SolidColorBrush();
            fillColor.Color = Colors.Black;
            Rectangle rect = new Rectangle();
            rect.Height = 2;
            rect.Width = _comboboxCountryList.Width;
            rect.Stretch = Stretch.Fill;
            rect.Fill = fillColor;

            ComboBoxItem separator = new ComboBoxItem();
            separator.Content = rect;
            separator.IsEnabled = false;
            _comboboxCountryList.Items.Add(separator);
        }

        private void SelectUserCountry()
        {                                     
            Int32 geoidFromRegistry = 0;
            // The Nation value under the user's geographic settings holds a GEOID number; if it
            // does not parse as a number, nothing is selected and no placeholder is added.
            if (Int32.TryParse(RegistryKeyUtils.GetRegistryValue(RegistryHive.CurrentUser, @"Control Panel\\International\\Geo\\", @"Nation", RegistryView.Default), out geoidFromRegistry))
            {
                foreach(CountryDatacenterInfo country in _countryDatacenterInfoList.Values)
                {
                    if (country.geoid == geoidFromRegistry)
                    {
                        _comboboxCountryList.SelectedValue = country.country;
                        _lblUpdateSite.Content = country.displayedDatacenter;
                        break;
                    }
                }

                // Empty Text means no record matched the GEOID, so a placeholder entry is put
                // first and selected, and starting stays disabled.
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
            // Mode follows the Fxt toggle; the suite becomes FxtPre only in Fxt mode during the
            // standalone country-selection run, and otherwise keeps the suite given to the
            // constructor.
            SystemTestProxy.Instance.SystemTestRunningMode = FxtButton.IsChecked == true ? SystemTestMode.SystemTestForFXT : SystemTestMode.SystemTest;
            _suite = (SystemTestProxy.Instance.SystemTestRunningMode == SystemTestMode.SystemTestForFXT
                      && SystemTestProxy.Instance.RunningMode == SystemTestMode.StandaloneSelectCountry)
                         ? SystemTestSuite.FxtPre : _suite;

            // Each option is on only if its box is both checked and enabled; an indeterminate box,
            // whose IsChecked is null, counts as off.
            SystemTestProxy.Instance.IsAdvisorEnabled = (AdvisorToolCheckbox.IsChecked ?? false) && AdvisorToolCheckbox.IsEnabled;
            SystemTestProxy.Instance.IsFxtPrerequisiteTestEnabled = (FxtPrerequisiteCheckbox.IsChecked ?? false) && FxtPrerequisiteCheckbox.IsEnabled;
            SystemTestProxy.Instance.IsFxtNetworkEnabled = (FxtNetworkCheckbox.IsChecked ?? false) && FxtNetworkCheckbox.IsEnabled;
            SystemTestProxy.Instance.IsFxtBandwidthEnabled = (FxtBandwidthCheckbox.IsChecked ?? false) && FxtBandwidthCheckbox.IsEnabled;
            
            // The label holds the data center text set on selection, or an empty string after the
            // placeholder was chosen.
            SystemTestProxy.Instance.DataCenter = (string)_lblUpdateSite.Content;
            SystemTestProxy.Instance.ShowTestView(_suite);
        }

        private void OnCountrySelection(object sender, SelectionChangedEventArgs e)
        {
            // Each added string that has a record updates the shown data center; items without a
            // record leave it as it was.
            foreach (String country in e.AddedItems)
            {
                if (_countryDatacenterInfoList.ContainsKey(country))
                {
                    _lblUpdateSite.Content = _countryDatacenterInfoList[country].displayedDatacenter;
                }
            }
            
            // Any selection first enables the button, and the placeholder check below disables it
            // again.
            if (!_startTestBtn.IsEnabled)
            {
                _startTestBtn.IsEnabled = true;
                _startTestBtn.Opacity = 1;
            }

            if (e.AddedItems[0].ToString() == "Select your country")
            {
                _startTestBtn.IsEnabled = false;
                _startTestBtn.Opacity = 0.25;
                _lblUpdateSite.Content = "";
            }
            
            this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, (System.Action)(() =>
            {
                _startTestBtn.Focus();
            }));
        }

        private void OnNavigate(object sender, RequestNavigateEventArgs e)
        {
            String targetUri = e.Uri.AbsoluteUri;
            HyperlinkUtils.OpenUrl(targetUri);
            // Marking the event handled keeps the hyperlink from also doing its own navigation.
            e.Handled = true;
        }
        private void OnClickFullTestDesc(object sender, MouseButtonEventArgs e)
        {
            Process.Start("IExplore.exe", LinksConfig.SystemTestAbout);
        }

        private void OnClickPrivacyStatement(object sender, MouseButtonEventArgs e)
        {
            Process.Start("IExplore.exe", LinksConfig.Privacy);
        }

        private void FxtButton_OnChecked(object sender, RoutedEventArgs e)
        {
            EnsureAtLeastOneIsCheck();
        }

        private void FxtNetworkCheckbox_OnUnchecked(object sender, RoutedEventArgs e)
        {
            EnsureAtLeastOneIsCheck();
            // Handled stops the Unchecked event from bubbling further up the element tree.
            e.Handled = true;
        }

        private void FxtPrerequisiteCheckbox_OnUnchecked(object sender, RoutedEventArgs e)
        {
            EnsureAtLeastOneIsCheck();
            e.Handled = true;
        }

        private void FxtBandWidthCheckbox_OnUnchecked(object sender, RoutedEventArgs e)
        {
            EnsureAtLeastOneIsCheck();
            e.Handled = true;
        }

        private void EnsureAtLeastOneIsCheck()
        {
            // If the last checked Fxt box was just cleared, the prerequisite box is checked again,
            // so after any of these handlers at least one of the three is on.
            if (
                (FxtPrerequisiteCheckbox.IsChecked != true)
                && (FxtNetworkCheckbox.IsChecked != true)
                && (FxtBandwidthCheckbox.IsChecked != true)
               )
            {
                FxtPrerequisiteCheckbox.IsChecked = true;
            }
        }
    }
}
