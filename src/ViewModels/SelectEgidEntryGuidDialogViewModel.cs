/*
 * Dialog that lets the user pick one GameSignature from a list passed in when it opens, starting
 * at the entry whose EntryGUID matches the game it was opened for. OK closes with that entry's
 * EntryGUID under the key "guid"; Cancel closes with no parameters.
 */
using System.Collections.Generic;
using System.Linq;
using Ixtelin.GameScannerCommon;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace GameManagerTestAppCore.ViewModels
{
    public class SelectEgidEntryGuidDialogViewModel : BindableBase, IDialogAware
    {
        private List<GameSignature> availableGameInfos;
        private GameSignature gameSignature;
        private GameSignature selectedGameInfo;

        public SelectEgidEntryGuidDialogViewModel()
        {
            // OK needs a chosen entry, since it returns that entry's EntryGUID.
            OkCommand = new DelegateCommand(OnOk, () => SelectedGameInfo != null).ObservesProperty(() => SelectedGameInfo);
            CancelCommand = new DelegateCommand(OnCancel);
        }

        /// <summary>
        /// Raised to close the dialog with a result; nothing happens if no one has subscribed.
        /// </summary>
        public event System.Action<IDialogResult> RequestClose;

        public List<GameSignature> AvailableGameInfos
        {
            get => availableGameInfos;
            set => SetProperty(ref availableGameInfos, value);
        }

        public DelegateCommand CancelCommand { get; private set; }

        public GameSignature GameSignature
        {
            get => gameSignature;
            set => SetProperty(ref gameSignature, value);
        }

        public DelegateCommand OkCommand { get; private set; }

        public GameSignature SelectedGameInfo
        {
            get => selectedGameInfo;
            set => SetProperty(ref selectedGameInfo, value);
        }

        public string Title => "Select a Game from the EGID";

        /// <summary>
        /// Closing is never blocked, whatever the selection.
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
            // Expects the parameters "gameSignature" and "entries" from the caller.
            GameSignature = parameters.GetValue<GameSignature>("gameSignature");
            AvailableGameInfos = parameters.GetValue<List<GameSignature>>("entries");
            // Prefers the entry with the same EntryGUID as the current game; without a match it
            // takes the first entry, and an empty list leaves nothing selected, which keeps OK
            // disabled.
            SelectedGameInfo = AvailableGameInfos.FirstOrDefault(g => g.EntryGUID == GameSignature.EntryGUID) ?? AvailableGameInfos.FirstOrDefault();
        }

        private void OnCancel()
        {
            RequestClose?.Invoke(new DialogResult(ButtonResult.Cancel));
        }

        private void OnOk()
        {
            var parameters = new DialogParameters();
            // The caller receives only the GUID, not the chosen signature.
            parameters.Add("guid", SelectedGameInfo.EntryGUID);

            RequestClose?.Invoke(new DialogResult(ButtonResult.OK, parameters));
        }
    }
}
