using System;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace GameManagerTestAppCore.ViewModels
{
    /// <summary>Setup for the Yes/No dialog for EGID check for utilizing the Entry Guid, if it exists.</summary>
    public class CheckEgidConfirmationDialogViewModel : BindableBase, IDialogAware
    {
        public CheckEgidConfirmationDialogViewModel()
        {
            YesCommand = new DelegateCommand(OnYes);
            NoCommand = new DelegateCommand(OnNo);
        }
        /// <summary>Event indicating close dialog.</summary>
        public event Action<IDialogResult>? RequestClose;

        /// <summary>Confirmation message.</summary>
        public string Message
        {
            // Fixed text, because dialog parameters are never read and callers cannot change it.
            get { return "Would you like to check the EGID if it already contains this game, " +
                         "and use the Entry GUID if available?"; }
        }

        /// <summary>Indicates no, don't check the EGID.</summary>
        public DelegateCommand NoCommand { get; set; }

        /// <summary>Title of the dialog window.</summary>
        public string Title { get { return "Check EGID for Entry GUID"; } }

        /// <summary>Indicates yes, check the EGID for already an Entry GUID.</summary>
        public DelegateCommand YesCommand { get; set; }

        /// <summary>
        /// Always true, so the dialog can also close through the window frame rather than only
        /// through Yes or No.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed()
        {

        }

        public void OnDialogOpened(IDialogParameters parameters)
        {

        }

        private void OnNo()
        {
            // Raising RequestClose is what closes the dialog. The button result is the only thing
            // returned, with no parameters.
            RequestClose?.Invoke(new DialogResult(ButtonResult.No));
        }

        private void OnYes()
        {
            RequestClose?.Invoke(new DialogResult(ButtonResult.Yes));
        }
    }
}
