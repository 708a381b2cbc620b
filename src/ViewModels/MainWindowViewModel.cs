/*
 * Holds the main window's title, which defaults to a fixed string and raises change notification
 * when set.
 */
using Prism.Mvvm;

namespace GameManagerTestAppCore.ViewModels
{
    public class MainWindowViewModel : BindableBase
    {
        private string title = "GameManagerTestAppCore";
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }
    }
}
