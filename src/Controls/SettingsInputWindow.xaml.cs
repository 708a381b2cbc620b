/*
 * Modal dialog for entering one input view model's value: the model is the data context for the
 * XAML bindings, and OK or Cancel closes the window with a true or false dialog result.
 */
using GameManagerTestAppCore.ViewModels;
using System.Windows;

namespace GameManagerTestAppCore.Controls
{
    /// <summary>
    /// Interaction logic for SettingsInputWindow.xaml
    /// </summary>
    public partial class SettingsInputWindow : Window
    {
        private IInputViewModel viewModel = null;

        public SettingsInputWindow(IInputViewModel viewModel)
        {
            InitializeComponent();
            DataContext = this.viewModel = viewModel;
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult works only on a window opened with ShowDialog; otherwise WPF
            // throws InvalidOperationException here.
            DialogResult = false;
            Close();
        }

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
