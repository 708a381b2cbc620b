// Stand-in for Prism's delegate commands (Prism.Core is not served by the registry): an ICommand
// that re-checks CanExecute when observed properties change.
namespace Prism.Commands
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Threading;
    using System.Windows.Input;

    /// <summary>
    /// Shared part of <see cref="DelegateCommand"/> and <see cref="DelegateCommand{T}"/>.
    /// </summary>
    public abstract class DelegateCommandBase : ICommand
    {
        /// <summary>
        /// The context the command was made on; CanExecuteChanged is raised there.
        /// </summary>
        private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;

        /// <summary>
        /// Raised when the result of CanExecute may have changed.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Tells the command's sources to call CanExecute again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            var handler = this.CanExecuteChanged;
            if (handler == null)
            {
                return;
            }

            if (this.synchronizationContext != null && this.synchronizationContext != SynchronizationContext.Current)
            {
                this.synchronizationContext.Post(_ => handler(this, EventArgs.Empty), null);
            }
            else
            {
                handler(this, EventArgs.Empty);
            }
        }

        bool ICommand.CanExecute(object parameter) => this.CanExecute(parameter);

        void ICommand.Execute(object parameter) => this.Execute(parameter);

        /// <summary>
        /// Checks whether the command can run with the given parameter.
        /// </summary>
        protected abstract bool CanExecute(object parameter);

        /// <summary>
        /// Runs the command with the given parameter.
        /// </summary>
        protected abstract void Execute(object parameter);

        /// <summary>
        /// Re-checks CanExecute whenever a property of the chain in the expression changes, such as
        /// <c>() =&gt; this.X</c> or <c>() =&gt; this.SharedResources.MasterGameList</c>.
        /// </summary>
        protected void ObservesPropertyChain(LambdaExpression propertyExpression)
        {
            var names = new List<string>();
            var expression = propertyExpression.Body;
            while (expression is MemberExpression member)
            {
                names.Insert(0, member.Member.Name);
                expression = member.Expression;
            }

            var root = new PropertyObserverNode(names, 0, this.RaiseCanExecuteChanged);
            root.SetSource((expression as ConstantExpression)?.Value as INotifyPropertyChanged);
        }

        /// <summary>
        /// Watches one property of the chain on its current owner, and hands the property's value
        /// on to the node of the next property.
        /// </summary>
        private sealed class PropertyObserverNode
        {
            private readonly PropertyObserverNode next;
            private readonly Action onChanged;
            private readonly string propertyName;
            private INotifyPropertyChanged source;

            public PropertyObserverNode(IReadOnlyList<string> names, int index, Action onChanged)
            {
                this.propertyName = names[index];
                this.onChanged = onChanged;
                this.next = index + 1 < names.Count ? new PropertyObserverNode(names, index + 1, onChanged) : null;
            }

            public void SetSource(INotifyPropertyChanged value)
            {
                if (this.source != null)
                {
                    this.source.PropertyChanged -= this.OnPropertyChanged;
                }

                this.source = value;
                if (this.source != null)
                {
                    this.source.PropertyChanged += this.OnPropertyChanged;
                }

                this.next?.SetSource(this.source?.GetType().GetProperty(this.propertyName)?.GetValue(this.source) as INotifyPropertyChanged);
            }

            private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == this.propertyName)
                {
                    this.next?.SetSource(this.source.GetType().GetProperty(this.propertyName)?.GetValue(this.source) as INotifyPropertyChanged);
                    this.onChanged();
                }
            }
        }
    }
}
