/*
 * Code-behind for the master game list control; it loads its markup through InitializeComponent
 * and defines no further behaviour here.
 */
using System.Windows;
using System.Windows.Controls;
using Ixtelin.GameScannerCommon;

namespace GameManagerTestAppCore.Controls
{
    /// <summary>
    /// Interaction logic for MasterGameListControl.xaml
    /// </summary>
    public partial class MasterGameListControl : UserControl
    {
        public MasterGameListControl()
        {
            InitializeComponent();
        }
    }
}
