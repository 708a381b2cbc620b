// Stand-in for Prism's dialog service types (Prism.Core is not served by the registry). The WPF
// dialog service itself is in the Prism.Wpf stand-in.
namespace Prism.Services.Dialogs
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The button a dialog was closed with.
    /// </summary>
    public enum ButtonResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No,
    }

    /// <summary>
    /// Named values passed into and out of a dialog.
    /// </summary>
    public interface IDialogParameters
    {
        void Add(string key, object value);

        T GetValue<T>(string key);
    }

    /// <summary>
    /// What a dialog returns to its caller.
    /// </summary>
    public interface IDialogResult
    {
        IDialogParameters Parameters { get; }

        ButtonResult Result { get; }
    }

    /// <summary>
    /// A view model that the dialog service can host.
    /// </summary>
    public interface IDialogAware
    {
        /// <summary>Raised by the view model to close its dialog with a result.</summary>
        event Action<IDialogResult> RequestClose;

        /// <summary>The title of the dialog window.</summary>
        string Title { get; }

        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);
    }

    /// <summary>
    /// Shows dialogs registered by name.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Shows the named dialog modally; the callback gets its result before this returns.
        /// </summary>
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public class DialogParameters : IDialogParameters
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void Add(string key, object value) => this.values.Add(key, value);

        /// <summary>
        /// The value under the key, or the type's default when there is none.
        /// </summary>
        public T GetValue<T>(string key) => this.values.TryGetValue(key, out var value) ? (T)value : default;
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult(ButtonResult result)
            : this(result, new DialogParameters())
        {
        }

        public DialogResult(ButtonResult result, IDialogParameters parameters)
        {
            this.Result = result;
            this.Parameters = parameters;
        }

        public IDialogParameters Parameters { get; }

        public ButtonResult Result { get; }
    }
}
