/*
 * Code-behind for the local game list section: a save-file picker asks for a .txt path and passes
 * it to the bound command of the button that was pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GameManagerTestAppCore.Views
{
    /// <summary>
    /// Interaction logic for LocalGameListSection.xaml
    /// </summary>
    public partial class LocalGameListSection : UserControl
    {
        public LocalGameListSection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The MouseButtonEventArgs parameter means this is wired to a mouse button event rather
        /// than to Click.
        /// </summary>
        private void SaveLglToTxtButtonClick(object sender, MouseButtonEventArgs e)
        {
            var button = sender as Button;
            e.Handled = true;
            if (button != null)
            {
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog()
                {
                    Filter = "Text Files | *.txt",
                    DefaultExt = "txt"
                };
                var saveFileResult = saveFileDialog.ShowDialog();
                // ShowDialog returns a nullable bool, and only true, meaning the user confirmed,
                // carries on.
                if (saveFileResult == true)
                {
                    var fileName = saveFileDialog.FileName;
                    button.CommandParameter = fileName;
                    if (button.Command.CanExecute(fileName))
                    {
                        button.Command.Execute(fileName);
                    }
                }
            }
        }
    }
}
