using System.Windows.Controls;

namespace GameManagerTestAppCore.Views
{
    /// <summary>
    /// Interaction logic for GmsControls.xaml
    /// </summary>
    public partial class GmsControls : UserControl
    {
        public GmsControls()
        {
            // Builds the XAML controls; this view has no handlers of its own.
            InitializeComponent();
        }
    }
}
