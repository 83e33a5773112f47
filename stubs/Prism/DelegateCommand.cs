// Stand-in for Prism's DelegateCommand and DelegateCommand<T> (Prism is not served): Execute, CanExecute,
// RaiseCanExecuteChanged and ObservesProperty.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        bool ICommand.CanExecute(object parameter) => CanExecuteCore(parameter);

        void ICommand.Execute(object parameter) => ExecuteCore(parameter);

        protected abstract bool CanExecuteCore(object parameter);

        protected abstract void ExecuteCore(object parameter);

        /// <summary>
        /// Raises CanExecuteChanged whenever the observed property of its owner changes.
        /// </summary>
        protected void Observe<T>(Expression<Func<T>> propertyExpression)
        {
            var member = (MemberExpression)propertyExpression.Body;
            var owner = (INotifyPropertyChanged)Expression.Lambda(member.Expression).Compile().DynamicInvoke();
            owner.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == member.Member.Name) RaiseCanExecuteChanged();
            };
        }
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public DelegateCommand(Action execute) : this(execute, () => true) { }

        /// <summary>
        /// Neither delegate is checked for null here, unlike Prism, which throws
        /// ArgumentNullException.
        /// </summary>
        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public void Execute() => _execute();

        public bool CanExecute() => _canExecute();

        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            Observe(propertyExpression);
            return this;
        }

        protected override bool CanExecuteCore(object parameter) => CanExecute();

        protected override void ExecuteCore(object parameter) => Execute();
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public void Execute(T parameter) => _execute(parameter);

        public bool CanExecute(T parameter) => _canExecute(parameter);

        protected override bool CanExecuteCore(object parameter) => CanExecute((T)parameter);

        protected override void ExecuteCore(object parameter) => Execute((T)parameter);
    }
}
