// Stand-in for Prism's DelegateCommand (Prism.Core is not served by the registry).
namespace Prism.Commands
{
    using System;
    using System.Linq.Expressions;

    /// <summary>
    /// A command without a parameter that runs a delegate.
    /// </summary>
    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Func<bool> canExecuteMethod;
        private readonly Action executeMethod;

        public DelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        /// <summary>
        /// Re-checks CanExecute whenever the property in the expression changes.
        /// </summary>
        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            this.ObservesPropertyChain(propertyExpression);
            return this;
        }

        protected override bool CanExecute(object parameter) => this.canExecuteMethod();

        protected override void Execute(object parameter) => this.executeMethod();
    }

    /// <summary>
    /// A command that runs a delegate with a parameter of type <typeparamref name="T"/>.
    /// </summary>
    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Func<T, bool> canExecuteMethod;
        private readonly Action<T> executeMethod;

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        /// <summary>
        /// Re-checks CanExecute whenever the property in the expression changes.
        /// </summary>
        public DelegateCommand<T> ObservesProperty<TProperty>(Expression<Func<TProperty>> propertyExpression)
        {
            this.ObservesPropertyChain(propertyExpression);
            return this;
        }

        protected override bool CanExecute(object parameter) => this.canExecuteMethod((T)parameter);

        protected override void Execute(object parameter) => this.executeMethod((T)parameter);
    }
}
