/*
 * Code-behind for the master game list section. Each button handler shows a Windows file or folder
 * dialog and stops if the user backs out. Otherwise it writes the chosen path into the button's
 * CommandParameter and runs the button's bound command with it, so the view model does the loading
 * or saving. Open and folder dialogs come from Windows Forms and report a DialogResult, while save
 * dialogs come from Microsoft.Win32 and report a nullable bool. Saving one game signature also
 * proposes a file name built from the signature and cleaned by RemoveSpecialCharacters.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Ixtelin.GameScannerCommon;
using DialogResult = System.Windows.Forms.DialogResult;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace GameManagerTestAppCore.Views
{
    /// <summary>
    /// Interaction logic for MasterGameListSection.xaml
    /// </summary>
    public partial class MasterGameListSection : UserControl
    {
        /// <summary>
        /// Lazily built table with one entry per possible char value, true where the char is not
        /// allowed in a path or file name; null until the first RemoveSpecialCharacters call.
        /// </summary>
        private bool[] invalidCharacterLookUpTable;

        public MasterGameListSection()
        {
            InitializeComponent();
        }

        private void GenerateMglFromRepoButtonClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            // Marking the event handled keeps the routed event from bubbling to parent elements.
            e.Handled = true;
            if (button != null)
            {
                var openFileDialog = new FolderBrowserDialog();
                var openFileResult = openFileDialog.ShowDialog();
                // Anything but OK, such as Cancel, leaves the command untouched.
                if (openFileResult != DialogResult.OK)
                {
                    return;
                }

                var folderName = openFileDialog.SelectedPath;
                button.CommandParameter = folderName;
                // CanExecute gates Execute so a disabled command is not run.
                if (button.Command.CanExecute(folderName))
                {
                    button.Command.Execute(folderName);
                }
            }
        }

        private void LoadGameSignatureButtonClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            e.Handled = true;
            if (button != null)
            {
                var openFileDialog = new OpenFileDialog();
                openFileDialog.DefaultExt = ".xml";
                openFileDialog.Filter = "Xml Files | *.xml";
                // Besides a non-OK result, an empty file name also ends the handler.
                if (openFileDialog.ShowDialog() != DialogResult.OK || string.IsNullOrEmpty(openFileDialog.FileName))
                {
                    return;
                }

                var fileName = openFileDialog.FileName;
                button.CommandParameter = fileName;
                if (button.Command.CanExecute(fileName))
                {
                    button.Command.Execute(fileName);
                }
            }
        }

        /// <summary>
        /// Returns str with every char the table marks invalid dropped and the rest kept in order.
        /// For example, "Half/Life 2" becomes "HalfLife 2" because '/' is an invalid file name
        /// char; spaces survive.
        /// </summary>
        private string RemoveSpecialCharacters(string str)
        {
            if (invalidCharacterLookUpTable == null)
            {
                var invalidPathChars = Path.GetInvalidPathChars();
                var invalidFileNameChars = Path.GetInvalidFileNameChars();

                // char.MaxValue + 1 gives 65536 entries, so any char value can index the table
                // directly without going out of range.
                invalidCharacterLookUpTable = new bool[char.MaxValue + 1];

                foreach (var pathChar in invalidPathChars)
                {
                    invalidCharacterLookUpTable[pathChar] = true;
                }

                // The two sets overlap, and setting a flag twice is harmless.
                foreach (var fileNameChar in invalidFileNameChars)
                {
                    invalidCharacterLookUpTable[fileNameChar] = true;
                }
            }


            // Output can only shrink, so a buffer of the input length always fits, and index
            // counts the chars kept.
            var buffer = new char[str.Length];
            var index = 0;
            foreach (var ch in str)
            {
                if (invalidCharacterLookUpTable[ch] == false)
                {
                    buffer[index] = ch;
                    index++;
                }
            }

            // Only the first index chars are used, so unused tail slots are dropped.
            return new string(buffer, 0, index);
        }

        private void SaveGameSignatureButtonClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            e.Handled = true;
            if (button != null)
            {
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog()
                {
                    Filter = "Xml Files | *.xml",
                    DefaultExt = "xml",
                };
                // Tag carries the signature being saved; if it is not a GameSignature, the dialog
                // opens with no proposed name.
                var gameSignature = button.Tag as GameSignature;
                if (gameSignature != null)
                {
                    // The display name and EntryGUID are joined by a space, then stripped of
                    // invalid chars so the proposed name is a usable file name; for example, a
                    // colon in the display name is removed.
                    saveFileDialog.FileName = RemoveSpecialCharacters(gameSignature.DisplayName + " " + gameSignature.EntryGUID.ToString());
                }
                var saveFileXmlResult = saveFileDialog.ShowDialog();
                // ShowDialog returns bool?, and only true, the user's confirmation, goes on; false
                // or null stops.
                if (saveFileXmlResult == true)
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

        private void LoadMglFromGzFileButtonClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            e.Handled = true;
            if (button != null)
            {
                var openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "gz Files | *.gz";
                openFileDialog.DefaultExt = ".gz";
                var openFileResult = openFileDialog.ShowDialog();
                // Only Cancel returns early; any other result continues with the chosen file name.
                if (openFileResult == DialogResult.Cancel)
                {
                    return;
                }

                var fileName = openFileDialog.FileName;
                button.CommandParameter = fileName;
                if (button.Command.CanExecute(fileName))
                {
                    button.Command.Execute(fileName);
                }
            }
        }

        private void LoadMglFromXmlFileButtonClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            e.Handled = true;
            if (button != null)
            {
                var openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "xml Files | *.xml";
                openFileDialog.DefaultExt = ".xml";
                var openFileResult = openFileDialog.ShowDialog();
                // As with the .gz loader, only a Cancel result stops here.
                if (openFileResult == DialogResult.Cancel)
                {
                    return;
                }

                var fileName = openFileDialog.FileName;
                button.CommandParameter = fileName;
                if (button.Command.CanExecute(fileName))
                {
                    button.Command.Execute(fileName);
                }
            }
        }

        private void SaveMglToTxtButtonClick(object sender, RoutedEventArgs e)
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
                // Only a confirmed dialog hands the .txt path to the command.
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

        private void SaveMglToXmlButtonClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            e.Handled = true;
            if (button != null)
            {
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog()
                {
                    Filter = "Xml Files | *.xml",
                    DefaultExt = "xml"
                };
                var saveFileXmlResult = saveFileDialog.ShowDialog();
                // Only a confirmed dialog hands the .xml path to the command.
                if (saveFileXmlResult== true)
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
