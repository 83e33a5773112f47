/*
 * Backs the general settings screen with three things: a pass-through auto-update flag on
 * IApplicationSettings, a save command that writes the settings without feedback, and whether the
 * save button shows.
 */
using System.Windows;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using Services.Interfaces;
using FennoLin.Interfaces.ViewModels;

namespace FennoLin.ViewModels
{
    /// <summary>
    /// Nothing is persisted until SaveCommand runs; toggling IsAutoUpdateEnabled changes only the
    /// in-memory settings object.
    /// </summary>
    public class SettingsViewModel : BindableBase, ISettingsViewModel
    {
        private readonly IApplicationSettings _settings;
        private Visibility _saveVisibilityState = Visibility.Visible;

        public SettingsViewModel(IApplicationSettings settings)
        {
            _settings = settings;
            SaveCommand = new DelegateCommand(() => _settings.Save());
        }

        /// <summary>
        /// Whether the save button shows; only the Settings tab has something to save.
        /// </summary>
        public Visibility SaveVisibilityState
        {
            get { return _saveVisibilityState; }
            set { SetProperty(ref _saveVisibilityState, value); }
        }

        public bool IsAutoUpdateEnabled
        {
            get { return _settings.IsAutoUpdateEnabled; }
            set { _settings.IsAutoUpdateEnabled = value; OnPropertyChanged(); }
        }

        public ICommand SaveCommand { get; }
    }
}
