/*
 * The main shell window; its constructor gets the region manager from the container and ties each
 * named region of the window to the section view shown in it.
 */
using Prism.Regions;
using System.Windows;

namespace GameManagerTestAppCore.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow(IRegionManager regionManager)
        {
            InitializeComponent();

            RegisterRegions(regionManager);
        }

        /// <summary>
        /// Nine region-to-view pairs are set up; Prism resolves each view type through the
        /// container and adds it to its region, so no view is constructed here directly.
        /// </summary>
        private void RegisterRegions(IRegionManager regionManager)
        {
            // Register all regions with views here
            regionManager.RegisterViewWithRegion(RegionNames.GmsControlsRegion, typeof(GmsControls));
            regionManager.RegisterViewWithRegion(RegionNames.MglRegion, typeof(MasterGameListSection));
            regionManager.RegisterViewWithRegion(RegionNames.LglRegion, typeof(LocalGameListSection));
            regionManager.RegisterViewWithRegion(RegionNames.UglRegion, typeof(UserGameListSection));
            regionManager.RegisterViewWithRegion(RegionNames.RglRegion, typeof(RunningGameListSection));
            regionManager.RegisterViewWithRegion(RegionNames.GslRegion, typeof(GameSettingsListSection));
            regionManager.RegisterViewWithRegion(RegionNames.UwpRegion, typeof(UwpSection));
            regionManager.RegisterViewWithRegion(RegionNames.LogRegion, typeof(LoggerControl));
            regionManager.RegisterViewWithRegion(RegionNames.EgidRegion, typeof(EgidMglUpdateSection));
        }
    }
}
