/*
 * Backs the contact and subscription view. Init reads the registration state on a background task
 * and fills the bindable text properties, then clears IsLoading, which the constructor sets so the
 * view starts out loading. With a complete registration those properties hold a download link, a
 * renewal date, computer counts and an optional manage link; otherwise they hold upgrade prompts
 * and, where a stored code still yields details, a past renewal date. The support command maps a
 * string parameter to a page under FENNOLIN_URL, or to the ActivationCode or
 * ManageSubscriptionsLink that Init stored, and opens it in the browser. The help command closes
 * open help-manual windows and starts the .chm file beside the executable.
 */
using Autofac;
using Prism.Commands;
using Prism.Mvvm;
using Services;
using Services.Definitions;
using System;
using System.Windows.Input;
using FennoLin.Interfaces;
using FennoLin.Interfaces.ViewModels;
using FennoLin.Utils;
using ServiceLocator = CommonServiceLocator.ServiceLocator;

namespace FennoLin.ViewModels
{
    internal class ContactViewModel : BindableBase, IContactViewModel
    {
        /// <summary>
        /// Base address that the page suffixes in the support command and the download link in Init
        /// are appended to; the trailing slash lets each suffix be concatenated directly.
        /// </summary>
        private string FENNOLIN_URL = "https://fennolin.com/";
        public ContactViewModel()
        {
            subscriptionUtils = new SubscriptionUtils();
            // Starts true so the view shows its loading state until the background work in Init
            // sets it to false at the end.
            this.IsLoading = true;
        }
        
        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set { SetProperty(ref _isLoading, value); }
        }

        private bool _isActivated;
        public bool IsActivated
        {
            get { return _isActivated; }
            set { SetProperty(ref _isActivated, value); }
        }

        private string _activationCodeLabel;
        public string ActivationCodeLabel
        {
            get { return _activationCodeLabel; }
            set { SetProperty(ref _activationCodeLabel, value); }
        }

        private string _activationCode;
        public string ActivationCode
        {
            get { return _activationCode; }
            set { SetProperty(ref _activationCode, value); }
        }

        private string _expirationDate;
        public string ExpirationDate
        {
            get { return _expirationDate; }
            set { SetProperty(ref _expirationDate, value); }
        }

        private string _registeredSubscriptions;
        public string RegisteredSubscriptions
        {
            get { return _registeredSubscriptions; }
            set { SetProperty(ref _registeredSubscriptions, value); }
        }

        private string _manageSubscriptionsLink;
        public string ManageSubscriptionsLink
        {
            get { return _manageSubscriptionsLink; }
            set { SetProperty(ref _manageSubscriptionsLink, value); }
        }

        private bool _hasExpiredSubscription;
        public bool HasExpiredSubscription
        {
            get { return _hasExpiredSubscription; }
            set { SetProperty(ref _hasExpiredSubscription, value); }
        }

        private bool _showManageSubscriptions;
        public bool ShowManageSubscriptions
        {
            get { return _showManageSubscriptions; }
            set { SetProperty(ref _showManageSubscriptions, value); }
        }

        /// <summary>
        /// Created in the constructor and used by Init for the registration status, the activation
        /// code, the days left and the subscription details.
        /// </summary>
        private SubscriptionUtils subscriptionUtils;

        public void Init()
        {
            // Runs on a thread-pool task, so Init returns before any property is filled, and every
            // property change below is raised from that task.
            System.Threading.Tasks.Task.Run(() =>
            {
                // Only COMPLETE counts as activated; every other response type takes the upgrade
                // branch.
                this.IsActivated = subscriptionUtils.getRegistrationStatus() == RegistrationResponseTypes.COMPLETE;
                if (IsActivated)
                {
                    var activationCode = subscriptionUtils.getActivationCode();
                    // The link is the base address, then "dl?", then the raw code as the query, so
                    // code X gives base + "dl?X"; the 'activation' case of the support command
                    // opens this same string.
                    ActivationCode = FENNOLIN_URL + "dl?" + activationCode;
                    // The date is counted forward from today: a days-left value of 30 shows today
                    // plus 30 days, formatted as full month name, two-digit day and four-digit
                    // year.
                    ExpirationDate = string.Format("Your subscription renewal date is {0}", DateTime.Now.AddDays(subscriptionUtils.GetSerialExpirationDaysLeftOffiline()).ToString("MMMM dd, yyyy"));
                    var subscriptionDetails = subscriptionUtils.getSubscriptionInformationDetails(activationCode);
                    // The suffix is added only for counts above one, so 2 gives "computers" while
                    // 1 and 0 both give "computer".
                    var computerNumberSuffix = (subscriptionDetails.Computers > 1) ? "s" : "";
                    var computerNumberSuffix2 = (subscriptionDetails.Computers_Total > 1) ? "s" : "";
                    RegisteredSubscriptions = string.Format("Your subscription is registered on {0} computer{1}", subscriptionDetails.Computers, computerNumberSuffix);
                    ActivationCodeLabel = string.Format("Your FennoLin Pro download link for up to {0} computer{1}", subscriptionDetails.Computers_Total, computerNumberSuffix2);
                    ManageSubscriptionsLink = subscriptionDetails.Link;
                    // The manage button is shown only when the details returned a non-empty link.
                    ShowManageSubscriptions = !string.IsNullOrEmpty(ManageSubscriptionsLink);
                }
                else
                {
                    // In the not-activated state the 'activation' command case switches to the
                    // update tab instead of opening ActivationCode.
                    ActivationCodeLabel = "Get Your FennoLin Pro Upgrade Code";
                    ActivationCode = "Upgrade Now";
                    var activationCode = subscriptionUtils.getActivationCode();
                    // A stored code without a completed registration is shown as a lapsed
                    // subscription only when the lookup returns details; an empty code or null
                    // details leaves HasExpiredSubscription false and ExpirationDate unset.
                    if (!string.IsNullOrEmpty(activationCode))
                    {
                        var subscriptionDetails = subscriptionUtils.getSubscriptionInformationDetails(activationCode);
                        if (subscriptionDetails != null)
                        {
                            HasExpiredSubscription = true;
                            // Here the date comes from the details' Expiration_Time rather than
                            // from a days-left count.
                            ExpirationDate = string.Format("Your subscription renewal date is {0}", subscriptionDetails.Expiration_Time.ToString("MMMM dd, yyyy"));
                        }
                    }
                }

                // This line is reached only when the lookups above don't throw; an exception ends
                // the task with IsLoading still true.
                this.IsLoading = false;

            });


        }

        #region Command properties
        private DelegateCommand<string> _gotoFennoLinSupportButtonClick;
        public ICommand FennoLinSupportButtonClick
        {
            get
            {
                // The command is created on the first get and cached, so every binding gets the
                // same instance.
                return _gotoFennoLinSupportButtonClick ?? (_gotoFennoLinSupportButtonClick = new DelegateCommand<string>(
                           ExecuteFennolinSupportButtonClick,
                           CanExecuteFennolinSupportButtonClick));
            }
        }
        /// <summary>
        /// Maps the command parameter to a page under FENNOLIN_URL; an unknown parameter opens the
        /// site root.
        /// </summary>
        void ExecuteFennolinSupportButtonClick(string param)
        {
            // Stays true for pages under the base address; the 'activation' and 'manage' cases
            // clear it because they open values taken from Init, and StartDefaultBrowser receives
            // it as its third argument.
            bool isNormalUrlTypeLink = true;

            var targetLinkURL = FENNOLIN_URL;
            // Matching is ordinal and case-sensitive; a null or unlisted parameter matches no case
            // and opens the base address unchanged.
            switch (param)
            {
                case "guide":
                    targetLinkURL += "help-guide";
                    break;
                case "faq":
                    targetLinkURL += "faq";
                    break;
                case "download":
                    targetLinkURL += "fennolin-pro-download";
                    break;
                case "additonal":
                    targetLinkURL += "download-fennolin-pro-to-an-additional-computer";
                    break;
                case "new":
                    targetLinkURL += "transfer-fennolin-pro-to-a-new-computer";
                    break;
                case "support":
                    targetLinkURL += "support";
                    break;
                case "activation":
                    if (!IsActivated)
                    {
                        // Resolves the shell view model from the Autofac container held by the
                        // service locator and selects its update tab; the return skips opening a
                        // browser.
                        var shellViewModel = ServiceLocator.Current.GetInstance<IContainer>().Resolve<IShellViewModel>();
                        shellViewModel.IsUpdateTabSelected = true;
                        return;
                    }
                    targetLinkURL = this.ActivationCode;
                    isNormalUrlTypeLink = false;
                    break;
                case "manage":
                    // This is the link Init stored, which is null or empty whenever
                    // ShowManageSubscriptions is false.
                    targetLinkURL = ManageSubscriptionsLink;
                    isNormalUrlTypeLink = false;
                    break;
                case "trial":
                    targetLinkURL += "free-trial.php";
                    break;
            }
            
            // The second argument is a message text built from the same target.
            ProcessUtils.StartDefaultBrowser(targetLinkURL, "Please go to " + targetLinkURL, isNormalUrlTypeLink);

        }

        bool CanExecuteFennolinSupportButtonClick(string param)
        {
            return true;
        }

        private DelegateCommand _openHelpFileButtonClick;
        public ICommand HelpFileButtonClick
        {
            get
            {
                return _openHelpFileButtonClick ?? (_openHelpFileButtonClick = new DelegateCommand(
                           ExecuteHelpFileButtonClick,
                           CanExecuteHelpFileButtonClick));
            }
        }

        private bool CanExecuteHelpFileButtonClick()
        {
            return true;
        }

        private void ExecuteHelpFileButtonClick()
        {

            if (!CanExecuteHelpFileButtonClick())
            {
                throw new InvalidOperationException();
            }

            {
                // Sends a close request to the main window of each running process whose title
                // contains the help manual's title before the file is opened again;
                // CloseMainWindow only asks the window to close and doesn't wait for it.
                System.Diagnostics.Process[] allProcesses = System.Diagnostics.Process.GetProcesses();
                foreach (System.Diagnostics.Process process in allProcesses)
                {
                    if (process.MainWindowTitle.Contains("FennoLin Help Manual"))
                    {
                        process.CloseMainWindow();
                    }
                }
            }

            // The help file path is built from the executable's startup folder, a separator and
            // the file name, and is then passed to Process.Start.
            string startupPath = System.Windows.Forms.Application.StartupPath;
            char directorySeparatorChar = System.IO.Path.DirectorySeparatorChar;
            System.Diagnostics.Process.Start(startupPath + directorySeparatorChar.ToString() + "FennoLin.chm");
        }
        #endregion
    }
}
