/*
 * Code-behind for the log view that keeps the newest status message scrolled into sight.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Prism.Events;
using Ixtelin.GameScannerCommon;

namespace GameManagerTestAppCore.Views
{
    /// <summary>
    /// Interaction logic for LoggerControl.xaml
    /// </summary>
    public partial class LoggerControl : UserControl
    {
        public LoggerControl()
        {
            InitializeComponent();
            ((INotifyCollectionChanged)StatusMessageListBox.Items).CollectionChanged += StatusMessagesOnCollectionChanged;
        }

        /// <summary>
        /// Runs on every change to the list's items, so each added message is scrolled to.
        /// </summary>
        private void StatusMessagesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Guard for an empty list, such as after clearing, where Items[Count-1] would be
            // Items[-1].
            if (StatusMessageListBox.Items.Count > 0)
            {
                StatusMessageListBox.ScrollIntoView(StatusMessageListBox.Items[StatusMessageListBox.Items.Count-1]);
            }
        }
    }
}
