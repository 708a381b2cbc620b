// Stand-in for Prism's Unity application (Prism.Unity is not served by the registry): builds the
// Unity container, lets the application register its types, then shows the shell.
namespace Prism.Unity
{
    using System;
    using System.Windows;
    using global::Unity;
    using Prism.Events;
    using Prism.Ioc;
    using Prism.Regions;
    using Prism.Services.Dialogs;

    /// <summary>
    /// Base of the application class.
    /// </summary>
    public abstract class PrismApplication : Application
    {
        /// <summary>
        /// The running application's container, for the attached properties that resolve views and
        /// view models.
        /// </summary>
        internal static IUnityContainer UnityContainer { get; private set; }

        protected IContainerProvider Container { get; private set; }

        protected abstract Window CreateShell();

        /// <summary>
        /// Makes the container on the UI thread, so the event aggregator posts UIThread
        /// subscribers there, then registers the program's types and shows the shell.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            UnityContainer = new UnityContainer();
            UnityContainer.RegisterInstance<IEventAggregator>(new EventAggregator());
            UnityContainer.RegisterSingleton<IRegionManager, RegionManager>();
            UnityContainer.RegisterSingleton<IDialogService, DialogService>();
            var containerExtension = new UnityContainerExtension(UnityContainer);
            this.Container = containerExtension;
            this.RegisterTypes(containerExtension);

            this.MainWindow = this.CreateShell();
            this.MainWindow.Show();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        /// <summary>
        /// The container interfaces on Unity.
        /// </summary>
        private class UnityContainerExtension : IContainerRegistry, IContainerProvider
        {
            private readonly IUnityContainer container;

            public UnityContainerExtension(IUnityContainer container)
            {
                this.container = container;
            }

            /// <summary>
            /// The dialog service resolves the view and, where the view has not wired one, the view
            /// model under the dialog's name.
            /// </summary>
            public IContainerRegistry RegisterDialog<TView, TViewModel>(string name)
            {
                this.container.RegisterType(typeof(object), typeof(TView), name);
                this.container.RegisterType(typeof(IDialogAware), typeof(TViewModel), name);
                return this;
            }

            public IContainerRegistry RegisterInstance<TInterface>(TInterface instance)
            {
                this.container.RegisterInstance(instance);
                return this;
            }

            public IContainerRegistry RegisterSingleton<TFrom, TTo>() where TTo : TFrom
            {
                this.container.RegisterSingleton<TFrom, TTo>();
                return this;
            }

            public T Resolve<T>() => this.container.Resolve<T>();
        }
    }
}
