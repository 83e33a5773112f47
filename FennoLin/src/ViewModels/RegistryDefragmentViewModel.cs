/*
 * Exposes one verify command to bound views, created lazily and paired with an availability check
 * that always returns true.
 */
using System;
using System.Windows.Input;

using Prism.Commands;
using Prism.Mvvm;

using FennoLin.Interfaces.ViewModels;

namespace FennoLin.ViewModels {
    internal class RegistryDefragmentViewModel : BindableBase, IRegistryDefragmentViewModel {
        private DelegateCommand _verifyCmd;

        public RegistryDefragmentViewModel() { }

        #region Commands

        /// <summary>
        /// Built on first read and cached, so every binding gets the same command instance.
        /// </summary>
        public ICommand VerifyCmd => _verifyCmd ??
                                     (_verifyCmd = new DelegateCommand(ExecuteVerify, CanExecuteVerify));

        /// <summary>
        /// Rechecks availability and throws InvalidOperationException if it is false; otherwise
        /// returns without further effect.
        /// </summary>
        private void ExecuteVerify() {
            if (!CanExecuteVerify())
                throw new InvalidOperationException();
        }

        private bool CanExecuteVerify() {
            return true;
        }

        #endregion
    }
}
