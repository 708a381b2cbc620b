using System.Windows;

namespace GameManagerTestAppCore.ViewModels
{
    /// <summary>
    /// A Freezable placed in resources inherits the DataContext, so elements outside the visual
    /// tree can bind through Data.
    /// </summary>
    public class BindingProxy : Freezable
    {
        #region Overrides of Freezable
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        #endregion //Overrides of Freezable

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Data.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

    }
}
