/*
 * Contracts through which the shell and other code reach each screen's view model. Most are empty
 * and only let a constructor ask for a screen by interface instead of by class.
 */
using System.Windows;

namespace FennoLin.Interfaces.ViewModels
{
    public interface IShellViewModel
    {
        bool IsUpdateTabSelected { get; set; }
    }

    public interface IContactViewModel
    {
        void Init();
    }

    public interface ISettingsViewModel
    {
        Visibility SaveVisibilityState { get; set; }
    }

    public interface IRegistryDefragmentViewModel
    {
    }

    public interface IScanRepairViewModel
    {
    }

    public interface IFileShredderViewModel
    {
    }

    public interface IUninstallViewModel
    {
    }

    public interface ITuneupGroupViewModel
    {
    }

    public interface IStartupOptimizerViewModel
    {
    }
}
