/*
 * Code-behind for the game settings list section; it only loads its XAML and has no logic of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GameManagerTestAppCore.Views
{
    /// <summary>
    /// Interaction logic for GameSettingsListSection.xaml
    /// </summary>
    public partial class GameSettingsListSection : UserControl
    {
        public GameSettingsListSection()
        {
            InitializeComponent();
        }
    }
}
