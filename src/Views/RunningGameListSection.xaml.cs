/*
 * Code-behind for a user control whose only work is loading its XAML-defined layout in the
 * constructor.
 */
using System.Windows.Controls;

namespace GameManagerTestAppCore.Views
{
    /// <summary>
    /// Interaction logic for RunningGameListSection.xaml
    /// </summary>
    public partial class RunningGameListSection : UserControl
    {
        public RunningGameListSection()
        {
            InitializeComponent();
        }
    }
}
