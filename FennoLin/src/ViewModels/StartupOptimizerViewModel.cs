using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Prism.Mvvm;
using FennoLin.Interfaces.ViewModels;

namespace FennoLin.ViewModels
{
    /// <summary>
    /// The startup optimizer's tabs, one per area; the current one is picked by tab header.
    /// </summary>
    public class StartupOptimizerViewModel : BindableBase, IStartupOptimizerViewModel
    {
        private StartupProgramsViewModel _currentAppStartupOptimizerViewModel;

        public List<StartupProgramsViewModel> Apps { get; } = new List<StartupProgramsViewModel>
        {
            new StartupProgramsViewModel("Startup Programs", RegistryHive.CurrentUser),
            new StartupProgramsViewModel("All Users", RegistryHive.LocalMachine)
        };

        public StartupProgramsViewModel CurrentAppStartupOptimizerViewModel
        {
            get { return _currentAppStartupOptimizerViewModel; }
            set { SetProperty(ref _currentAppStartupOptimizerViewModel, value); }
        }

        /// <summary>
        /// Makes the area with that header current; null when no area has it.
        /// </summary>
        public StartupProgramsViewModel SetCurrentAppStartupOptimizerViewModel(object header)
        {
            CurrentAppStartupOptimizerViewModel = Apps.FirstOrDefault(a => Equals(a.Header, header));
            return CurrentAppStartupOptimizerViewModel;
        }
    }

    /// <summary>
    /// The programs that the Run key of one hive starts with Windows.
    /// </summary>
    public class StartupProgramsViewModel : BindableBase
    {
        public StartupProgramsViewModel(string header, RegistryHive hive)
        {
            Header = header;
            try
            {
                using (var root = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64))
                using (var run = root.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", false))
                    Programs = run?.GetValueNames().Select(n => n + ": " + run.GetValue(n)).ToList() ?? new List<string>();
            }
            catch (Exception)
            {
                Programs = new List<string>();
            }
        }

        public string Header { get; }

        public List<string> Programs { get; }
    }
}
