// Stand-in for Prism's view model locator (Prism.Wpf is not served by the registry): a view
// Views.X with AutoWireViewModel gets ViewModels.XViewModel, resolved from the container, as its
// DataContext while its XAML loads.
namespace Prism.Mvvm
{
    using System.Windows;
    using global::Unity;
    using Prism.Unity;

    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty =
            DependencyProperty.RegisterAttached("AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), new PropertyMetadata(false, OnAutoWireViewModelChanged));

        public static bool GetAutoWireViewModel(DependencyObject element) => (bool)element.GetValue(AutoWireViewModelProperty);

        public static void SetAutoWireViewModel(DependencyObject element, bool value) => element.SetValue(AutoWireViewModelProperty, value);

        private static void OnAutoWireViewModelChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue && element is FrameworkElement view)
            {
                var viewType = view.GetType();
                var viewModelType = viewType.Assembly.GetType(viewType.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel", true);
                view.DataContext = PrismApplication.UnityContainer.Resolve(viewModelType);
            }
        }
    }
}
