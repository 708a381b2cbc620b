/*
 * Holds one integer input with a display label for binding; SetProperty raises PropertyChanged
 * only when a setter receives a different value.
 */
using Prism.Mvvm;

namespace GameManagerTestAppCore.ViewModels
{
    public class InputViewModelInt : BindableBase, IInputViewModel
    {
        private int data;
        private string displayName;

        public int Data
        {
            get { return data; }
            set => SetProperty(ref data, value);
        }

        public string DisplayName
        {
            get { return displayName; }
            set => SetProperty(ref displayName, value);
        }
    }
}
