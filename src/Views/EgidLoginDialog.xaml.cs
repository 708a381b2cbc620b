/*
 * Code-behind for the EGID login dialog: it hands the PasswordBox to its view model and forwards
 * Enter presses to it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GameManagerTestAppCore.ViewModels;

namespace GameManagerTestAppCore.Views
{
    /// <summary>
    /// Interaction logic for EgidLoginDialog.xaml
    /// </summary>
    public partial class EgidLoginDialog : UserControl
    {
        public EgidLoginDialog()
        {
            InitializeComponent();
            // If DataContext is not already that view model here, the box starts empty and the
            // view model gets no control.
            var loginDialogViewModel = DataContext as EgidLoginDialogViewModel;
            if (loginDialogViewModel != null)
            {
                PasswordBox.Password = loginDialogViewModel.OldPassword;
                loginDialogViewModel.PasswordBox = PasswordBox;
            }
        }

        private void PasswordBoxOnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                var loginDialogViewModel = DataContext as EgidLoginDialogViewModel;
                loginDialogViewModel?.OnEnterKeyUp();
            }
        }
    }
}
