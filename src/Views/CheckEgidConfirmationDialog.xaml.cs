/*
 * Code-behind for the check EGID confirmation dialog view; it only loads its XAML and has no other
 * logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace GameManagerTestAppCore.Views
{
    /// <summary>
    /// Interaction logic for CheckEgidConfirmationDialog.xaml
    /// </summary>
    public partial class CheckEgidConfirmationDialog : UserControl
    {
        public CheckEgidConfirmationDialog()
        {
            InitializeComponent();
        }
    }
}
