// Stand-in for Prism's interaction requests and region lifetime (Prism is not served): the members the
// view models call.
using System;

namespace Prism.Interactivity.InteractionRequest
{
    public interface INotification
    {
        string Title { get; set; }
        object Content { get; set; }
    }

    public class Notification : INotification
    {
        public string Title { get; set; }
        public object Content { get; set; }
    }

    public interface IInteractionRequestAware
    {
        INotification Notification { get; set; }
        Action FinishInteraction { get; set; }
    }

    public class InteractionRequestedEventArgs : EventArgs
    {
        public InteractionRequestedEventArgs(INotification context)
        {
            Context = context;
        }

        public INotification Context { get; }
    }

    public class InteractionRequest<T> where T : INotification
    {
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        /// <summary>
        /// Raise here passes no callback. Prism's event arguments also carry a callback, which it
        /// invokes when the interaction ends.
        /// </summary>
        public void Raise(T context)
        {
            Raised?.Invoke(this, new InteractionRequestedEventArgs(context));
        }
    }
}

namespace Prism.Regions
{
    public interface IRegionMemberLifetime
    {
        bool KeepAlive { get; }
    }
}
