using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;


namespace GameManagerTestAppCore.ViewModels
{
    /// <summary>Dialog view model for entering the EGID login credentials.</summary>
    public class EgidLoginDialogViewModel : BindableBase, IDialogAware
    {
        string login;

        /// <summary>The PasswordBox.</summary>
        PasswordBox passwordBox;

        public EgidLoginDialogViewModel()
        {
            OkCommand = new DelegateCommand(OnOk);
            CancelCommand = new DelegateCommand(OnCancel);
            // oldLogin is static, so each new dialog opens with the login from the previous one in
            // this process.
            login = oldLogin;
        }

        /// <summary>Event to request closing this dialog.</summary>
        public event Action<IDialogResult>? RequestClose;

        /// <summary>Cancel button command.</summary>
        public DelegateCommand CancelCommand { get; private set; }

        /// <summary>Login ID for EGID remote client connection.</summary>
        public string Login
        {
            get { return login; }
            set { SetProperty(ref login, value); }
        }

        /// <summary>OK button command.</summary>
        public DelegateCommand OkCommand { get; private set; }

        /// <summary>The old password.</summary>
        public string OldPassword { get { return oldPassword; } }

        /// <summary>The password of the EGID login credentials.</summary>
        public PasswordBox PasswordBox
        {
            get { return passwordBox; }
            set { SetProperty(ref passwordBox, value); }
        }

        /// <summary>The title of the dialog.</summary>
        public string Title { get { return "Enter EGID Login Credentials"; } }

        /// <summary>Whether or not to close this dialog.</summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        /// <summary>On dialog closing.</summary>
        public void OnDialogClosed()
        {
            // Stored in static fields so that the next instance starts with these values. The
            // password is null when no PasswordBox was assigned.
            oldLogin = Login;
            oldPassword = passwordBox?.Password;
        }

        /// <summary>On dialog opening.</summary>
        public void OnDialogOpened(IDialogParameters parameters)
        {

        }

        /// <summary>Event handler for the enter-key pressed.</summary>
        public void OnEnterKeyUp()
        {
            // Enter submits only when both a login and a password are present. PasswordBox is
            // dereferenced here, so it must be assigned before Enter is handled.
            if (!string.IsNullOrEmpty(Login) && PasswordBox.SecurePassword.Length > 0)
            {
                OnOk();
            }
        }

        /// <summary>Event handler for the cancel button.</summary>
        private void OnCancel()
        {
            RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel));
        }

        /// <summary>Event handler for the ok button.</summary>
        private void OnOk()
        {
            // The keys "login" and "password" must match the names the dialog caller reads.
            DialogParameters loginParameters = new DialogParameters();
            loginParameters.Add("login", Login);
            // Passes the PasswordBox control itself, not its text, so the receiver reads the
            // password from the control.
            loginParameters.Add("password", PasswordBox);
            RequestClose?.Invoke(new DialogResult(ButtonResult.OK, loginParameters));
        }

        /// <summary>Old login string.</summary>
        private static string oldLogin = string.Empty;

        /// <summary>Old password string.</summary>
        private static string oldPassword = string.Empty;
    }
}
