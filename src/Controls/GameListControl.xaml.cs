/*
 * Code-behind for a game list: three boolean dependency properties and a keyboard handler that
 * jumps to games by the first character of their display name. Pressing the same character again
 * while a matching game is already selected steps to the next match and wraps around, so repeated
 * presses cycle through every game starting with that character. The handler works on the items
 * actually in GamesListBox and changes only its selection and scroll position.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixtelin.GameScannerCommon;

namespace GameManagerTestAppCore.Controls
{
    /// <summary>
    /// Interaction logic for GameListControl.xaml
    /// </summary>
    public partial class GameListControl : UserControl
    {
        /// <summary>
        /// Defaults to false; none of the three registrations has a change callback, and nothing in
        /// this code-behind reads them, so any effect comes from whatever binds to them.
        /// </summary>
        public static readonly DependencyProperty HighlightMglGamesProperty =
            DependencyProperty.Register(nameof(HighlightMglGames), typeof(bool), typeof(GameListControl), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowContextMenuProperty =
            DependencyProperty.Register(nameof(ShowContextMenu), typeof(bool), typeof(GameListControl), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty ShowIconProperty =
            DependencyProperty.Register(nameof(ShowIcon), typeof(bool), typeof(GameListControl), new PropertyMetadata(false));

        public GameListControl()
        {
            InitializeComponent();
        }

        public bool HighlightMglGames
        {
            get { return (bool)GetValue(HighlightMglGamesProperty); }
            set { SetValue(HighlightMglGamesProperty, value); }
        }

        public bool ShowContextMenu
        {
            get { return (bool)GetValue(ShowContextMenuProperty); }
            set { SetValue(ShowContextMenuProperty, value); }
        }

        public bool ShowIcon
        {
            get { return (bool)GetValue(ShowIconProperty); }
            set { SetValue(ShowIconProperty, value); }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // A letter key is matched by its letter and a digit key by its digit, in either case:
            // Key.A gives "A", Key.D1 gives "1". Every other key is left to the list box's own
            // keyboard navigation.
            var key = e.Key >= Key.D0 && e.Key <= Key.D9 ? (e.Key - Key.D0).ToString() : e.Key.ToString();
            // Names such as "Space", "F1" or "NumPad1" are longer than one character and are
            // rejected here, so only plain letters and top-row digits start a search.
            if (key.Length != 1)
            {
                return;
            }

            // Set before the search, so a character with no matching game is still consumed.
            e.Handled = true;

            // Non-GameSignature items are skipped; the matches keep the list's order, which makes
            // the cycling order the display order.
            var games = GamesListBox.ItemsSource.OfType<GameSignature>();
            var filteredGames = games.Where(g => g.DisplayName.StartsWith(key, StringComparison.CurrentCultureIgnoreCase)).ToList();
            GameSignature nextGame = null;

            var selectedGame = GamesListBox.SelectedItem as GameSignature;
            // Cycling needs more than one match and a selection that already matches. With "Doom",
            // "Dune", "Halo" and Doom selected, pressing D moves from index 0 to 1 (Dune);
            // pressing again gives 2, which is not below 2, so it wraps to 0 (Doom). With Halo
            // selected, D picks the first match, Doom.
            if (filteredGames.Count() > 1 && selectedGame != null && selectedGame.DisplayName.StartsWith(key, StringComparison.CurrentCultureIgnoreCase))
            {
                //Select next game in filter
                var index = filteredGames.IndexOf(selectedGame);
                index++;
                if (index >= filteredGames.Count())
                {
                    index = 0;
                }
                nextGame = filteredGames[index];

            }
            else
            {
                // Also covers the case of a single match and of no match, where FirstOrDefault
                // gives null and the selection stays as it was.
                nextGame = filteredGames.FirstOrDefault();
            }

            if (nextGame != null)
            {
                // ScrollIntoView follows the selection so the chosen game is visible even when it
                // sits far down the list.
                GamesListBox.SelectedItem = nextGame;
                GamesListBox.ScrollIntoView(nextGame);
            }
        }
    }
}
