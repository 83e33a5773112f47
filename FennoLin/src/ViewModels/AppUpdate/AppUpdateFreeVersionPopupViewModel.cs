/*
 * Backs an update popup. The constructor creates the download command, reads the available version
 * and its date through HttpRequestUtils, and sets the source tag. The command later opens the
 * default browser on an upgrade page whose address carries that tag. The version, date, message
 * flag and title are bindable, and each raises change notifications through SetProperty.
 */
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Windows.Input;
using Services;
using Services.Utils;

namespace FennoLin.ViewModels.AppUpdate
{
    public class AppUpdateFreeVersionPopupViewModel : BindableBase
	{
		private string _availableVersion;
		private string _availableVersionDate;
        private bool _showScanAndCleanCompleteMessage;
		public ICommand DownloadLatestVersionCommand { get; private set; }
		private string title;
		public string UrlSource
		{
			get;set;
		}

		public AppUpdateFreeVersionPopupViewModel()
		{
			DownloadLatestVersionCommand = new DelegateCommand(() => ExecuteDownloadLatestVersion());

			// Set popup values
			HttpRequestUtils httpRequestUtils = new HttpRequestUtils();
			// The local ini file is loaded on this same instance before either getter is called.
			httpRequestUtils.LoadLocalIniFile();
			AvailableVersion = httpRequestUtils.getUpdatePackageRemoteVersion();
			AvailableVersionDate = httpRequestUtils.getUpdatePackageRemoteVersionDate();

			// Appended to the upgrade address as the src query value when the command runs, so a
			// caller can change it before then.
			UrlSource = "exepopup";
        }
		
		private void ExecuteDownloadLatestVersion()
        {
            try
            {
                FennoLin.Utils.ProcessUtils.StartDefaultBrowser("https://fennolin.com/upgrade?src=" + UrlSource, "Please go to https://fennolin.com/upgrade", true);
            }
            catch (Exception)
            {
            }
        }

		public string AvailableVersion
		{
			get { return _availableVersion; }
			set { SetProperty(ref _availableVersion, value); }
		}

		public string AvailableVersionDate
		{
			get { return _availableVersionDate; }
			set { SetProperty(ref _availableVersionDate, value); }
		}

        public bool ShowScanAndCleanCompleteMessage
        {
            get { return _showScanAndCleanCompleteMessage; }
            set { SetProperty(ref _showScanAndCleanCompleteMessage, value); }
        }

		public string Title
		{
			get { return title; }
			set { SetProperty(ref title, value); }
		}
	}
}
