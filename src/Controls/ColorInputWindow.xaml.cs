/*
 * Modal window that takes an IInputViewModel as its data context and closes with DialogResult true
 * on OK or false on Cancel, so callers read the view model's data only after ShowDialog returns
 * true.
 */
using GameManagerTestAppCore.ViewModels;
using System.Windows;

namespace GameManagerTestAppCore.Controls
{
    /// <summary>
    /// Interaction logic for ColorInputWindow.xaml
    /// </summary>
    public partial class ColorInputWindow : Window
    {
        private IInputViewModel viewModel = null;

        public ColorInputWindow(IInputViewModel viewModel)
        {
            InitializeComponent();
            DataContext = this.viewModel = viewModel;
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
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
