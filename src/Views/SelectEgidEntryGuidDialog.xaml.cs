/*
 * Code-behind for the dialog's user control; the constructor only loads the XAML-defined layout
 * and adds no logic.
 */
using System.Windows.Controls;

namespace GameManagerTestAppCore.Views
{
    /// <summary>Interaction logic for SelectEgidEntryGuidDialog.xaml</summary>
    public partial class SelectEgidEntryGuidDialog : UserControl
    {
        public SelectEgidEntryGuidDialog()
        {
            InitializeComponent();
        }
    }
}
