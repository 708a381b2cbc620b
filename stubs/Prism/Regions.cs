// Stand-in for Prism's region manager interface (Prism.Core is not served by the registry). The
// WPF region manager itself is in the Prism.Wpf stand-in.
namespace Prism.Regions
{
    using System;

    /// <summary>
    /// Places views into named regions of the shell.
    /// </summary>
    public interface IRegionManager
    {
        /// <summary>
        /// Shows a view of the given type, resolved from the container, in the named region.
        /// </summary>
        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
    }
}
