using Prism.Ioc;
using System.ComponentModel.Design;
using System.Windows;
using GameManagerClient;
using GameManagerClient.ViewModels;
using GameManagerClient.ViewModels.Dialogs;
using Prism.Services.Dialogs;
using Prism.Unity;
using GameManagerTestAppCore.ViewModels;
using GameManagerTestAppCore.Views;
using Prism.Regions;

namespace GameManagerTestAppCore
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : PrismApplication
    {
        protected override Window CreateShell()
        {
            // MainWindow is resolved from the container so its IRegionManager argument is
            // injected, and it becomes the shell window.
            return Container.Resolve<MainWindow>();
        }
    }
}
