/*
 * Code-behind for a filters control that only loads its markup through InitializeComponent and
 * adds no logic of its own.
 */
using System.Windows.Controls;

namespace GameManagerTestAppCore.Controls
{
    /// <summary>
    /// Interaction logic for GameSignatureListFiltersControl.xaml
    /// </summary>
    public partial class GameSignatureListFiltersControl : UserControl
    {
        public GameSignatureListFiltersControl()
        {
            InitializeComponent();
        }
    }
}
