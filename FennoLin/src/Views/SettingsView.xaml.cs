/*
 * Code-behind for the settings view with two jobs. On tab changes it sets the settings view
 * model's SaveVisibilityState: Visible on the Settings tab, Collapsed on About, Help, Update,
 * Statistics, RegistryBackup, Scheduler and IgnoredKeys. Tabs with any other name leave the value
 * unchanged. It also filters typed text in text boxes down to digits, dots and minus signs.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autofac;
using CommonServiceLocator;
using FennoLin.Controls;
using FennoLin.ViewModels;
using FennoLin.Interfaces.ViewModels;

namespace FennoLin.Views {
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView {
        /// <summary>
        /// Matches any run of characters other than digits, '.' and '-'; a single match anywhere
        /// rejects the input.
        /// </summary>
        private static readonly Regex _regex = new Regex("[^0-9.-]+"); //regex that matches disallowed text

        private void SettingsTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (!(e.Source is TabControl))
                return;
            // Reads the control's SelectedValue instead of the event's added items; a null or
            // non-TabItem selection ends the handler.
            TabItem tabItem = (sender as TabControl).SelectedValue as TabItem;
            if (tabItem == null)
                return;
            // The view model is resolved through the service locator's container on each match
            // instead of taken from DataContext.
            if (tabItem.Name == "About" || tabItem.Name == "Help"|| tabItem.Name == "Update")
                ServiceLocator.Current.GetInstance<IContainer>().Resolve<ISettingsViewModel>().SaveVisibilityState = Visibility.Collapsed;
            if (tabItem.Name == "Statistics" )
                ServiceLocator.Current.GetInstance<IContainer>().Resolve<ISettingsViewModel>().SaveVisibilityState = Visibility.Collapsed;
            if (tabItem.Name == "RegistryBackup" )
                ServiceLocator.Current.GetInstance<IContainer>().Resolve<ISettingsViewModel>().SaveVisibilityState = Visibility.Collapsed;
            if (tabItem.Name == "Scheduler")
                ServiceLocator.Current.GetInstance<IContainer>().Resolve<ISettingsViewModel>().SaveVisibilityState = Visibility.Collapsed;
            if (tabItem.Name == "IgnoredKeys")
                ServiceLocator.Current.GetInstance<IContainer>().Resolve<ISettingsViewModel>().SaveVisibilityState = Visibility.Collapsed;
            if (tabItem.Name == "Settings")
                ServiceLocator.Current.GetInstance<IContainer>().Resolve<ISettingsViewModel>().SaveVisibilityState = Visibility.Visible;
        }
   
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e) {
            // Filters each typed chunk, not the whole text: '5', '.' or '-' pass, while 'a' or ','
            // match the regex and are swallowed.
            e.Handled = !IsTextAllowed(e.Text);
        }
        private static bool IsTextAllowed(string text) {
            return !_regex.IsMatch(text);
        }

        
        public SettingsView() {
            InitializeComponent();
        }
    }
}
