/*
 * Drives a dialog that sends a system report. SendReportCommand is enabled only while Name, Email
 * and Description all hold non-whitespace text; it first lets the activation helper stop an
 * unregistered send, then passes the three fields and the report path from the incoming
 * notification to the report service. Success shows a thank-you alert and closes the dialog
 * through FinishInteraction, while failure shows an error alert and leaves it open. Prism's
 * interaction framework sets Notification and FinishInteraction, and KeepAlive returning false
 * lets the region drop the view once it is deactivated.
 */
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Prism.Regions;
using Services;
using Services.Interfaces;
using System;
using System.Threading;
using System.Windows.Input;
using FennoLin.Interactions;
using FennoLin.Interfaces;

namespace FennoLin.ViewModels
{
    public class SendSystemReportViewModel : BindableBase, IInteractionRequestAware, IRegionMemberLifetime
    {
        private readonly IAdvancedSystemReportService _advancedSystemReportService;
        private readonly IInteractionService _interactionService;
        private ActivateProductViewModel _activateProductViewModel;
        
        /// <summary>
        /// The private setter raises no notification, so SendReportAsync raises PropertyChanged for
        /// IsBusy by hand each time it changes it.
        /// </summary>
        public bool IsBusy { get; private set; }
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged(() => Name);
                }
            }
        }

        private string _email;
        public string Email
        {
            get { return _email; }
            set
            {
                if (value != _email)
                {
                    _email = value;
                    OnPropertyChanged(() => Email);
                }
            }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                if (value != _description)
                {
                    _description = value;
                    OnPropertyChanged(() => Description);
                }
            }
        }

        public ICommand SendReportCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        public SendSystemReportViewModel(IAdvancedSystemReportService advancedSystemReportService, IInteractionService interactionService,
            IReminderService reminderService)
        {
            _advancedSystemReportService = advancedSystemReportService;
            _interactionService = interactionService;

            // ObservesProperty re-evaluates CanSendReport whenever any of the three fields raises
            // PropertyChanged, and each setter raises it only on an actual change.
            SendReportCommand = new DelegateCommand(SendReportAsync, CanSendReport)
                .ObservesProperty(() => Name)
                .ObservesProperty(() => Email)
                .ObservesProperty(() => Description);

            CancelCommand = new DelegateCommand(() => { FinishInteraction();});
            // Built here with the injected reminder service; its ShowActivationRequest is exposed
            // below so the view can bind to the activation prompt.
            _activateProductViewModel = new ActivateProductViewModel(reminderService);
        }

        public InteractionRequest<INotification> ShowActivationRequest
        {
            get
            {
                return _activateProductViewModel.ShowActivationRequest;
            }
        }

        public virtual bool KeepAlive
        {
            get { return false; }
        }
        public INotification Notification { get; set; }
        public Action FinishInteraction { get; set; }

        private async void SendReportAsync()
        {
            // A false result ends the send before the busy flag is raised or anything is sent.
            if (!_activateProductViewModel.AskUserToRegisterProductIfNotRegistered())
            {
                return;
            }
            IsBusy = true;
            OnPropertyChanged(() => IsBusy);

            // Notification must be a SendSystemReportNotification carrying the file to attach; any
            // other type makes this cast throw before the try block.
            var reportFilePath = ((SendSystemReportNotification)Notification).ReportFilePath;
            try
            {
                // A default CancellationToken never signals cancellation, so the send runs until
                // it completes or throws.
                await _advancedSystemReportService.SendReportAsync(Name, Email, Description, reportFilePath,
                    new CancellationToken());

                await _interactionService.ShowAlertAsync(
                    "Your report has been sent to us! We will get back to you with a solution as soon as possible. Thank you for using FennoLin!",
                    "Information");
                // The dialog closes only after the alert has been awaited; the failure path never
                // reaches this line, so the dialog stays open for another attempt.
                FinishInteraction();
            }
            catch
            {
                // Every exception from the send or the success alert ends up here as the same
                // generic error message.
                await _interactionService.ShowAlertAsync("Error sending the report", "Error");
            }
            finally
            {
                // Runs on both paths, so the busy flag is cleared after success and after failure
                // alike.
                IsBusy = false;
                OnPropertyChanged(() => IsBusy);
            }
        }

        private bool CanSendReport()
        {
            return !string.IsNullOrWhiteSpace(Name) && !string.IsNullOrWhiteSpace(Email) && !string.IsNullOrWhiteSpace(Description);
        }
    }
}
