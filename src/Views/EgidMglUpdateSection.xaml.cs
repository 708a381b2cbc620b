/*
 * Code-behind for the EGID master game list update section: the button handler runs a file picker
 * for .gz files and passes the chosen path to the button's bound command.
 */
using System.Windows;
using System.Windows.Controls;
using DialogResult = System.Windows.Forms.DialogResult;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace GameManagerTestAppCore.Views
{
    /// <summary>
    /// Interaction logic for EgidMglUpdateSection.xaml
    /// </summary>
    public partial class EgidMglUpdateSection : UserControl
    {
        public EgidMglUpdateSection()
        {
            InitializeComponent();
        }

        private void LoadMglFromGzFileButtonClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            // Marks the routed event handled so it does not travel further up the element tree.
            e.Handled = true;
            if (button != null)
            {
                var openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "gz Files | *.gz";
                openFileDialog.DefaultExt = ".gz";
                var openFileResult = openFileDialog.ShowDialog();
                // Only Cancel stops here; any other dialog result goes on with the selected file
                // name.
                if (openFileResult == DialogResult.Cancel)
                {
                    return;
                }

                var fileName = openFileDialog.FileName;
                // The path goes to the button's command, which does the loading; CanExecute is
                // checked first.
                button.CommandParameter = fileName;
                if (button.Command.CanExecute(fileName))
                {
                    button.Command.Execute(fileName);
                }
            }
        }
    }
}
