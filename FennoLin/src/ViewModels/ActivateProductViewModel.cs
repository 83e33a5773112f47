using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Services;
using Services.Definitions;
using Services.Interfaces;

namespace FennoLin.ViewModels
{
    /// <summary>
    /// Asks the user to activate the product before a feature of the paid version is used.
    /// </summary>
    public class ActivateProductViewModel : BindableBase
    {
        public ActivateProductViewModel(IReminderService reminderService)
        {
            ShowActivationRequest = new InteractionRequest<INotification>();
        }

        public InteractionRequest<INotification> ShowActivationRequest { get; }

        /// <summary>
        /// True when the product is activated; otherwise raises ShowActivationRequest and returns
        /// false.
        /// </summary>
        public bool AskUserToRegisterProductIfNotRegistered()
        {
            if (new SubscriptionUtils().getRegistrationStatus() == RegistrationResponseTypes.COMPLETE)
                return true;
            ShowActivationRequest.Raise(new Notification { Title = "Activate FennoLin Pro", Content = "This feature needs an activated subscription." });
            return false;
        }
    }
}
