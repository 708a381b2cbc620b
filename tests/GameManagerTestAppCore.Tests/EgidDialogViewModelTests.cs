/*
 * Drives the two EGID dialog view models the way the dialog service does: OnDialogOpened with a
 * DialogParameters, then commands that close through RequestClose, each close caught by a
 * subscribed handler. The tests cover Yes and No each closing once, preselection by matching
 * EntryGUID with a first-entry fallback, the guid returned under "guid" on OK, Cancel, and OK
 * being enabled only with a selection.
 */
namespace GameManagerTestAppCore.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using GameManagerTestAppCore.ViewModels;
    using Ixtelin.GameScannerCommon;
    using Prism.Services.Dialogs;
    using Xunit;

    /// <summary>
    /// The EGID dialogs' view models, driven as the dialog service drives them: opened with
    /// parameters, closed through RequestClose.
    /// </summary>
    public class EgidDialogViewModelTests
    {
        [Fact]
        public void CheckEgidConfirmationAnswersYesAndNo()
        {
            var viewModel = new CheckEgidConfirmationDialogViewModel();
            var results = new List<IDialogResult>();
            // Using results.Add as the handler records every close in order, so the final assert
            // also shows that each command closed exactly once.
            viewModel.RequestClose += results.Add;
            viewModel.OnDialogOpened(new DialogParameters());

            ((ICommand)viewModel.YesCommand).Execute(null);
            ((ICommand)viewModel.NoCommand).Execute(null);

            Assert.Equal(new[] { ButtonResult.Yes, ButtonResult.No }, results.ConvertAll(r => r.Result));
        }

        [Fact]
        public void SelectEgidEntryGuidReturnsTheChosenGuidOnOk()
        {
            var signature = new GameSignature { EntryGUID = Guid.NewGuid() };
            // Only the second entry shares the signature's EntryGUID, so it is the one expected to
            // be preselected; the test then picks the first, non-matching entry.
            var entries = new List<GameSignature> { new GameSignature { EntryGUID = Guid.NewGuid() }, new GameSignature { EntryGUID = signature.EntryGUID } };
            var viewModel = Open(signature, entries);
            IDialogResult result = null;
            viewModel.RequestClose += r => result = r;

            Assert.Same(entries[1], viewModel.SelectedGameInfo);
            viewModel.SelectedGameInfo = entries[0];
            ((ICommand)viewModel.OkCommand).Execute(null);

            Assert.Equal(ButtonResult.OK, result.Result);
            // OK returns the current selection rather than the original match: the guid read back
            // is entries[0]'s, chosen after opening.
            Assert.Equal(entries[0].EntryGUID, result.Parameters.GetValue<Guid>("guid"));
        }

        [Fact]
        public void SelectEgidEntryGuidPreselectsTheFirstEntryWithoutAMatchAndCancels()
        {
            var entries = new List<GameSignature> { new GameSignature { EntryGUID = Guid.NewGuid() }, new GameSignature { EntryGUID = Guid.NewGuid() } };
            var viewModel = Open(new GameSignature { EntryGUID = Guid.NewGuid() }, entries);
            IDialogResult result = null;
            viewModel.RequestClose += r => result = r;

            Assert.Same(entries[0], viewModel.SelectedGameInfo);
            ((ICommand)viewModel.CancelCommand).Execute(null);

            Assert.Equal(ButtonResult.Cancel, result.Result);
        }

        [Fact]
        public void SelectEgidEntryGuidOffersOkOnlyWithASelection()
        {
            // With no entries nothing can be preselected, so OK starts disabled until a selection
            // is set.
            var entries = new List<GameSignature>();
            var viewModel = Open(new GameSignature { EntryGUID = Guid.NewGuid() }, entries);

            Assert.False(((ICommand)viewModel.OkCommand).CanExecute(null));
            viewModel.SelectedGameInfo = new GameSignature { EntryGUID = Guid.NewGuid() };
            Assert.True(((ICommand)viewModel.OkCommand).CanExecute(null));
        }

        /// <summary>
        /// Opens the dialog as the service would, with the signature and list under the keys
        /// gameSignature and entries, before any command runs.
        /// </summary>
        private static SelectEgidEntryGuidDialogViewModel Open(GameSignature signature, List<GameSignature> entries)
        {
            var parameters = new DialogParameters();
            parameters.Add("gameSignature", signature);
            parameters.Add("entries", entries);
            var viewModel = new SelectEgidEntryGuidDialogViewModel();
            viewModel.OnDialogOpened(parameters);
            return viewModel;
        }
    }
}
