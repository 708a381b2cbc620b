// Stand-in for Prism's container abstractions (Prism.Core is not served by the registry). The
// Prism.Wpf stand-in implements them on the Unity container.
namespace Prism.Ioc
{
    /// <summary>
    /// Resolves registered and concrete types.
    /// </summary>
    public interface IContainerProvider
    {
        T Resolve<T>();
    }

    /// <summary>
    /// What the application registers at start.
    /// </summary>
    public interface IContainerRegistry
    {
        /// <summary>
        /// Registers a dialog view and its view model under the name the dialog service shows.
        /// </summary>
        IContainerRegistry RegisterDialog<TView, TViewModel>(string name);

        IContainerRegistry RegisterInstance<TInterface>(TInterface instance);

        IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
    }
}
