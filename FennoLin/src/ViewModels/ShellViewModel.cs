/*
 * Root view model of the main window. Its constructor receives every screen's view model, builds
 * the two fixed home navigation entries and initialises the contact screen, so the contact view
 * model is initialised once, when the shell is built. The update-tab flag is a plain bindable
 * property the window can set and read.
 */
using System.Collections.Generic;
using Prism.Mvvm;
using FennoLin.Interfaces.ViewModels;
using FennoLin.ViewModels.AppUpdate;

namespace FennoLin.ViewModels
{
    /// <summary>
    /// The main window: one tab per screen.
    /// </summary>
    public class ShellViewModel : BindableBase, IShellViewModel
    {
        private bool _isUpdateTabSelected;

        public ShellViewModel(IContactViewModel contact, IScanRepairViewModel scanRepair, AdvancedToolsViewModel advancedTools,
            ISettingsViewModel settings, AppUpdateMainViewModel appUpdate)
        {
            Contact = contact;
            ScanRepair = scanRepair;
            AdvancedTools = advancedTools;
            Settings = settings;
            AppUpdate = appUpdate;
            // A fixed list built once; each entry carries a header and three feature lines for the
            // home screen.
            HomeItems = new List<HomeNavigationItemViewModel>
            {
                new HomeNavigationItemViewModel { HeaderText = "Scan & Repair", TextLineOne = "Junk files", TextLineTwo = "Browser traces", TextLineThree = "Application junk" },
                new HomeNavigationItemViewModel { HeaderText = "Advanced Tools", TextLineOne = "Drive shredder", TextLineTwo = "Startup optimizer", TextLineThree = "System report" }
            };
            contact.Init();
        }

        public List<HomeNavigationItemViewModel> HomeItems { get; }

        public IContactViewModel Contact { get; }

        public IScanRepairViewModel ScanRepair { get; }

        public AdvancedToolsViewModel AdvancedTools { get; }

        public ISettingsViewModel Settings { get; }

        public AppUpdateMainViewModel AppUpdate { get; }

        public bool IsUpdateTabSelected
        {
            get { return _isUpdateTabSelected; }
            set { SetProperty(ref _isUpdateTabSelected, value); }
        }
    }
}
