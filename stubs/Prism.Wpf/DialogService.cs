// Stand-in for Prism's WPF dialog service (Prism.Wpf is not served by the registry): shows a
// registered dialog view in a modal window.
namespace Prism.Services.Dialogs
{
    using System;
    using System.Windows;
    using global::Unity;

    public class DialogService : IDialogService
    {
        private readonly IUnityContainer container;

        public DialogService(IUnityContainer container)
        {
            this.container = container;
        }

        /// <summary>
        /// Hosts the named view in a modal window titled by its view model, closes it when the
        /// view model asks, and calls back with the result before returning.
        /// </summary>
        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            var view = (FrameworkElement)this.container.Resolve<object>(name);
            if (view.DataContext is not IDialogAware viewModel)
            {
                viewModel = this.container.Resolve<IDialogAware>(name);
                view.DataContext = viewModel;
            }

            var window = new Window
            {
                Content = view,
                Title = viewModel.Title,
                Owner = Application.Current.MainWindow,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            IDialogResult result = null;
            Action<IDialogResult> requestClose = r =>
            {
                result = r;
                window.Close();
            };
            viewModel.RequestClose += requestClose;
            window.Closing += (sender, e) => e.Cancel = !viewModel.CanCloseDialog();
            window.Closed += (sender, e) =>
            {
                viewModel.RequestClose -= requestClose;
                viewModel.OnDialogClosed();
            };

            viewModel.OnDialogOpened(parameters);
            window.ShowDialog();
            callback(result ?? new DialogResult(ButtonResult.None));
        }
    }
}
