/*
 * Click handlers that ask for a file path through a standard Windows open or save dialog and hand
 * it to the clicked button's bound Command. Both mark the event handled, then only on a confirmed
 * choice set the path as CommandParameter and execute the command if CanExecute accepts it.
 */
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GameManagerTestAppCore.Views
{
    /// <summary>Interaction logic for UserGameListSection.xaml</summary>
    public partial class UserGameListSection : UserControl
    {
        public UserGameListSection()
        {
            InitializeComponent();
        }

        private void AddGameButtonClick(object sender, MouseButtonEventArgs e)
        {
            Button? button = sender as Button;

            // Marking the event handled stops it routing further, even when the sender is not a
            // Button.
            e.Handled = true;

            if (button != null)
            {
                var dialog = new OpenFileDialog();
                dialog.Filter = "Executables | *.exe;*.url";

                var result = dialog.ShowDialog();
                // ShowDialog returns true only when the user confirms; false or null means the
                // dialog was cancelled, so nothing runs.
                if (result.HasValue && result.Value == true)
                {
                    string filename = dialog.FileName;
                    button.CommandParameter = filename;
                    if (button.Command.CanExecute(filename))
                    {
                        button.Command.Execute(filename);
                    }
                }
            }
        }

        private void SaveUglToTxtButtonClick(object sender, MouseButtonEventArgs e)
        {
            Button? saveFileButton = sender as Button;

            e.Handled = true;

            if (saveFileButton != null)
            {
                var dialog = new Microsoft.Win32.SaveFileDialog();
                dialog.Filter = "Text Files | *.txt";
                // Appended when the user types a name without an extension, so "list" is saved as
                // list.txt.
                dialog.DefaultExt = "txt";


                var result = dialog.ShowDialog();
                if (result.HasValue && result.Value == true)
                {
                    string filename = dialog.FileName;
                    saveFileButton.CommandParameter = filename;
                    if (saveFileButton.Command.CanExecute(filename))
                    {
                        saveFileButton.Command.Execute(filename);
                    }
                }
            }
        }
    }
}
