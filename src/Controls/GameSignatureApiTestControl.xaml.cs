/*
 * Code-behind for a test panel whose button handlers each gather one input from the user and pass
 * it to that button's own Command. Every handler marks the event handled, checks that the sender
 * is a Button, shows a file picker, folder picker or small input window, and on confirmation
 * stores the value as the button's CommandParameter and executes the command only if CanExecute
 * accepts it. Handlers that act on a game read the GameSignature from the button's Tag and pass it
 * with the input as a Tuple; the others pass the input alone. The only shared state is a lookup
 * table, built once, that RemoveSpecialCharacters uses to make the save dialog's default file
 * name.
 */
using GameManagerTestAppCore.ViewModels;
using Microsoft.Win32;
using Ixtelin.GameScannerCommon;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GameManagerTestAppCore.Controls
{
    /// <summary>
    /// Interaction logic for GameSignatureApiTestControl.xaml
    /// </summary>
    public partial class GameSignatureApiTestControl : UserControl
    {
        /// <summary>
        /// Null until the first RemoveSpecialCharacters call fills it; then one flag per char
        /// value, true where the character is invalid in a path or file name, reused for the life
        /// of the control.
        /// </summary>
        private bool[] invalidCharacterLookUpTable = null;

        public GameSignatureApiTestControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lets the user pick an .exe file and passes its path, a bare string, to the command;
        /// cancelling or an empty file name leaves the command unrun.
        /// </summary>
        private void GetDefaultColorFromExeButtonClick(object sender, MouseButtonEventArgs e)
        {
            var button = sender as Button;
            // Handled is set before the sender check, so the event is consumed even when the
            // sender is not a Button.
            e.Handled = true;

            if (button != null)
            {
                var openFileDialog = new OpenFileDialog()
                {
                    Filter = "Executable |*.exe"
                };

                var result = openFileDialog.ShowDialog();
                // ShowDialog returns a nullable bool, and only a value of true means the user
                // confirmed a file.
                if (result.HasValue && result.Value && !String.IsNullOrEmpty(openFileDialog.FileName))
                {
                    var exePath = openFileDialog.FileName;
                    // The same value goes to CommandParameter, CanExecute and Execute, so the
                    // button's parameter always matches the last request it ran or refused.
                    button.CommandParameter = exePath;
                    if (button.Command.CanExecute(exePath))
                    {
                        button.Command.Execute(exePath);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as the .exe handler, but the picker offers .ico, .jpg, .jpeg and .png files.
        /// </summary>
        private void GetDefaultColorFromImagePathButtonClick(object sender, MouseButtonEventArgs e)
        {
            var button = sender as Button;
            e.Handled = true;

            if (button != null)
            {
                var openFileDialog = new OpenFileDialog()
                {
                    Filter = "Icons |*.ico;*.jpg;*.jpeg;*.png;"
                };

                var result = openFileDialog.ShowDialog();
                if (result.HasValue && result.Value && !String.IsNullOrEmpty(openFileDialog.FileName))
                {
                    var imagePath = openFileDialog.FileName;
                    button.CommandParameter = imagePath;
                    if (button.Command.CanExecute(imagePath))
                    {
                        button.Command.Execute(imagePath);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow again, limited to .url files; the path of the chosen file, not its contents,
        /// is what reaches the command.
        /// </summary>
        private void GetDefaultColorFromUrlButtonClick(object sender, MouseButtonEventArgs e)
        {
            var button = sender as Button;
            e.Handled = true;

            if (button != null)
            {
                var openFileDialog = new OpenFileDialog()
                {
                    Filter = "URL |*.url"
                };

                var result = openFileDialog.ShowDialog();
                if (result.HasValue && result.Value && !String.IsNullOrEmpty(openFileDialog.FileName))
                {
                    var urlPath = openFileDialog.FileName;
                    button.CommandParameter = urlPath;
                    if (button.Command.CanExecute(urlPath))
                    {
                        button.Command.Execute(urlPath);
                    }
                }
            }
        }

        /// <summary>
        /// Asks for a value through a SettingsInputWindow backed by an integer view model, and
        /// passes the view model's Data to the command only when the window closes with true.
        /// </summary>
        private void GetRecentPlayedGamesButtonClick(object sender, MouseButtonEventArgs e)
        {
            var button = sender as Button;
            e.Handled = true;

            if (button != null)
            {
                var viewModel = new InputViewModelInt();
                var settingsInputWindow = new SettingsInputWindow(viewModel);
                var result = settingsInputWindow.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    button.CommandParameter = viewModel.Data;
                    if (button.Command.CanExecute(viewModel.Data))
                    {
                        button.Command.Execute(viewModel.Data);
                    }
                }
            }
        }

        /// <summary>
        /// Copies each character of str that is not flagged in the lookup table into a buffer as
        /// long as the input and returns the first n kept characters. On Windows "Doom: Eternal?"
        /// becomes "Doom Eternal", since ':' and '?' are invalid file name characters; an empty
        /// input gives an empty string.
        /// </summary>
        private String RemoveSpecialCharacters(String str)
        {
            if (invalidCharacterLookUpTable == null)
            {
                var invalidPathChars = Path.GetInvalidPathChars();
                var invalidFileNameChars = Path.GetInvalidFileNameChars();

                // char.MaxValue + 1 entries cover every char value, so indexing by any character
                // stays in range.
                invalidCharacterLookUpTable = new bool[char.MaxValue + 1];
                foreach (var ch in invalidPathChars)
                {
                    invalidCharacterLookUpTable[ch] = true;
                }
                foreach (var ch in invalidFileNameChars)
                {
                    invalidCharacterLookUpTable[ch] = true;
                }
            }
            // The input length is the most characters that can survive; n counts those kept and is
            // the next free slot.
            var array = new char[str.Length];
            int n = 0;
            foreach (var ch in str)
            {
                if (!invalidCharacterLookUpTable[ch])
                {
                    array[n] = ch;
                    n++;
                }
            }
            return new String(array, 0, n);
        }

        /// <summary>
        /// Offers a save location for the GameSignature in the button's Tag, suggesting its display
        /// name plus EntryGUID with invalid characters removed, and passes the signature with the
        /// chosen path as a Tuple.
        /// </summary>
        private void SaveGameSignatureButtonClick(object sender, MouseButtonEventArgs e)
        {
            var button = sender as Button;
            e.Handled = true;

            if (button != null)
            {
                var gameSignature = button.Tag as GameSignature;
                if (gameSignature != null)
                {
                    var saveFileDialog = new SaveFileDialog()
                    {
                        Filter = "Xml Files | *.xml",
                        DefaultExt = "xml",
                        FileName = RemoveSpecialCharacters(gameSignature.DisplayName + " " + gameSignature.EntryGUID)
                    };

                    // Unlike the open-file handlers, the chosen file name is not checked for
                    // emptiness before use.
                    var result = saveFileDialog.ShowDialog();
                    if (result.HasValue && result.Value)
                    {
                        var dashboardFile = saveFileDialog.FileName;
                        var parameters = new Tuple<GameSignature, String>(gameSignature, dashboardFile);
                        button.CommandParameter = parameters;
                        if (button.Command.CanExecute(parameters))
                        {
                            button.Command.Execute(parameters);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects a text value through ColorInputWindow with a string view model and pairs it
        /// with the Tag's GameSignature; the window's OK sets the dialog result to true.
        /// </summary>
        private void SetGameColorButtonClick(object sender, MouseButtonEventArgs e)
        {
            var button = sender as Button;
            e.Handled = true;

            if (button != null)
            {
                var gameSignature = button.Tag as GameSignature;
                if (gameSignature != null)
                {
                    var viewModel = new InputViewModelString();
                    var colorInputWindow = new ColorInputWindow(viewModel);
                    var result = colorInputWindow.ShowDialog();
                    if (result.HasValue && result.Value)
                    {
                        var parameters = new Tuple<GameSignature, String>(gameSignature, viewModel.Data);
                        button.CommandParameter = parameters;
                        if (button.Command.CanExecute(parameters))
                        {
                            button.Command.Execute(parameters);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pairing as the color handler, but the text is entered through SettingsInputWindow.
        /// </summary>
        private void SetUserLaunchParametersButtonClick(object sender, MouseButtonEventArgs e)
        {
            var button = sender as Button;
            e.Handled = true;

            if (button != null)
            {
                var gameSignature = button.Tag as GameSignature;
                if (gameSignature != null)
                {
                    var viewModel = new InputViewModelString();
                    var settingsInputWindow = new SettingsInputWindow(viewModel);
                    var result = settingsInputWindow.ShowDialog();
                    if (result.HasValue && result.Value)
                    {
                        var parameters = new Tuple<GameSignature, String>(gameSignature, viewModel.Data);
                        button.CommandParameter = parameters;
                        if (button.Command.CanExecute(parameters))
                        {
                            button.Command.Execute(parameters);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the Windows Forms folder picker, whose result is a DialogResult compared with OK
        /// rather than a nullable bool; the selected folder path is paired with the signature.
        /// </summary>
        private void SetWorkingDirectoryButtonClick(object sender, MouseButtonEventArgs e)
        {
            var button = sender as Button;
            e.Handled = true;

            if (button != null)
            {
                var gameSignature = button.Tag as GameSignature;
                if (gameSignature != null)
                {
                    var openFolderDialog = new System.Windows.Forms.FolderBrowserDialog();
                    var result = openFolderDialog.ShowDialog();
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        var workingDirectory = openFolderDialog.SelectedPath;
                        var parameters = new Tuple<GameSignature, String>(gameSignature, workingDirectory);
                        button.CommandParameter = parameters;
                        if (button.Command.CanExecute(parameters))
                        {
                            button.Command.Execute(parameters);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pairs the Tag's GameSignature with a picked .ico, .jpg, .jpeg or .png path, rejecting an
        /// empty file name as the other open-file handlers do.
        /// </summary>
        private void UpdateDisplayIconButtonClick(object sender, MouseButtonEventArgs e)
        {
            var button = sender as Button;
            e.Handled = true;

            if (button != null)
            {
                var gameSignature = button.Tag as GameSignature;
                if (gameSignature != null)
                {
                    var openFileDialog = new OpenFileDialog()
                    {
                        Filter = "Icons |*.ico;*.jpg;*.jpeg;*.png;"
                    };

                    var result = openFileDialog.ShowDialog();
                    if (result.HasValue && result.Value && !String.IsNullOrEmpty(openFileDialog.FileName))
                    {
                        var imagePath = openFileDialog.FileName;
                        var parameters = new Tuple<GameSignature, String>(gameSignature, imagePath);
                        button.CommandParameter = parameters;
                        if (button.Command.CanExecute(parameters))
                        {
                            button.Command.Execute(parameters);
                        }
                    }
                }
            }
        }
    }
}
