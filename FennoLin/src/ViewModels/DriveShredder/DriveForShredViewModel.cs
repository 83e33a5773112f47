/*
 * Wraps one DriveModel for the drive shredder's list, exposing its fields read-only and adding two
 * flags that other code sets. Selecting or deselecting a drive makes the owning
 * DriveShredderViewModel re-evaluate its start command. The owner's StartShreddingCommand must
 * therefore exist before any selection changes.
 */
using System.Collections.Generic;
using System.IO;
using Prism.Mvvm;
using Services.Models;

namespace FennoLin.ViewModels.DriveShredder
{
    /// <summary>
    /// A drive in the shredder's list; selecting it updates whether shredding can start.
    /// </summary>
    public class DriveForShredViewModel : BindableBase
    {
        private readonly DriveModel _drive;
        private readonly DriveShredderViewModel _owner;
        private bool _isSelected;

        public DriveForShredViewModel(DriveModel drive, DriveShredderViewModel owner)
        {
            _drive = drive;
            _owner = owner;
        }

        public string Drive => _drive.Drive;

        public List<string> Paths => _drive.Paths;

        public DriveInfo DriveInfo => _drive.DriveInfo;

        public string DisplayName => _drive.DisplayName;

        public bool IsSSD { get; set; }

        public bool IsSystem { get; set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // SetProperty returns false when the value is unchanged, so repeated sets cause no
                // re-evaluation.
                if (SetProperty(ref _isSelected, value))
                    _owner.StartShreddingCommand.RaiseCanExecuteChanged();
            }
        }
    }
}
