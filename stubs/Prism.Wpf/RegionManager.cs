// Stand-in for Prism's WPF region manager (Prism.Wpf is not served by the registry): a region is a
// ContentControl named with the attached RegionName, and shows the view registered for that name.
namespace Prism.Regions
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using global::Unity;
    using Prism.Unity;

    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        private static readonly Dictionary<string, ContentControl> Hosts = new Dictionary<string, ContentControl>();
        private static readonly Dictionary<string, Type> ViewTypes = new Dictionary<string, Type>();

        public static string GetRegionName(DependencyObject element) => (string)element.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject element, string value) => element.SetValue(RegionNameProperty, value);

        /// <summary>
        /// Fills the region at once if its control is already named, else when it is.
        /// </summary>
        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            ViewTypes[regionName] = viewType;
            Fill(regionName);
            return this;
        }

        private static void Fill(string regionName)
        {
            if (Hosts.TryGetValue(regionName, out var host) && ViewTypes.TryGetValue(regionName, out var viewType))
            {
                host.Content = PrismApplication.UnityContainer.Resolve(viewType);
            }
        }

        private static void OnRegionNameChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            Hosts[(string)e.NewValue] = (ContentControl)element;
            Fill((string)e.NewValue);
        }
    }
}
