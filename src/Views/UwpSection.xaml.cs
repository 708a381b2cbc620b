/*
 * Code-behind for a user control that only loads its XAML layout when constructed.
 */
using System.Windows.Controls;

namespace GameManagerTestAppCore.Views
{
    /// <summary>Interaction logic for UwpSection.xaml</summary>
    public partial class UwpSection : UserControl
    {
        public UwpSection()
        {
            InitializeComponent();
        }
    }
}
