using Prism.Mvvm;
using FennoLin.Interfaces.ViewModels;

namespace FennoLin.ViewModels
{
    public class FileShredderViewModel : BindableBase, IFileShredderViewModel
    {
        /// <summary>
        /// The view model of the shredder's current page, which the footer binds to.
        /// </summary>
        public object ActiveVM => this;
    }

    public class UninstallViewModel : BindableBase, IUninstallViewModel
    {
    }

    public class TuneupGroupViewModel : BindableBase, ITuneupGroupViewModel
    {
    }
}
