/*
 * Sets up the Prism application. RegisterTypes fills the Unity container with shared services and
 * three named dialogs. CreateShell then resolves MainWindow from that container, so the
 * registrations are in place before the window is built.
 */
using Prism.Ioc;
using System.ComponentModel.Design;
using System.Windows;
using GameManagerService;
using GameManagerTestAppCore.Models;
using Ixtelin.GameManagerClientLib;
using Ixtelin.GameScannerCommon.Common;
using log4net;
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
            // Resolving through the container lets it inject MainWindow's IRegionManager
            // constructor argument.
            return Container.Resolve<MainWindow>();
        }

        /// <summary>
        /// One SharedResources serves every section, on the stand-in service's client factory.
        /// </summary>
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<ISharedResources, SharedResources>();
            containerRegistry.RegisterInstance<IGameManagerClientFactory>(new GameManagerServiceStandIn());
            // One log4net logger, named after App, is handed to every consumer that asks for ILog.
            containerRegistry.RegisterInstance<ILog>(LogManager.GetLogger(typeof(App)));
            containerRegistry.RegisterSingleton<ISerializers, Serializers>();
            containerRegistry.RegisterSingleton<IGameSignatureHelper, GameSignatureHelper>();
            // The string names are the keys by which each dialog view and view model pair is
            // requested later.
            containerRegistry.RegisterDialog<EgidLoginDialog, EgidLoginDialogViewModel>("EgidLoginDialog");
            containerRegistry.RegisterDialog<CheckEgidConfirmationDialog, CheckEgidConfirmationDialogViewModel>("CheckEgidConfirmationDialog");
            containerRegistry.RegisterDialog<SelectEgidEntryGuidDialog, SelectEgidEntryGuidDialogViewModel>("SelectEgidEntryGuidDialog");
        }
    }
}
