/*
 * Tests the game settings section against a ProgramHarness: data is seeded through the shared
 * client, then the section's get and clear commands run synchronously through ICommand.Execute.
 * Results are read from GameSettings, SelectedSetting and the harness's Messages, covering sorting
 * by display name, the reported clear result and a failing get clearing the selection.
 */
namespace GameManagerTestAppCore.Tests
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using GameManagerTestAppCore.ViewModels;
    using Ixtelin.GameScannerCommon;
    using Xunit;

    /// <summary>
    /// The game settings section: get and clear the user's settings list.
    /// </summary>
    public class GameSettingsListSectionTests
    {
        [Fact]
        public async Task GetListsTheSettingsSortedAndClearReportsTheServiceCode()
        {
            using var program = new ProgramHarness();
            var section = new GameSettingsListSectionViewModel(program.SharedResources, program.EventAggregator);
            var client = await program.SharedResources.GetGameManagerClientAsync("Custom", "Alice");
            var zeta = new GameSignature { EntryGUID = Guid.NewGuid(), DisplayName = "Zeta" };
            var alpha = new GameSignature { EntryGUID = Guid.NewGuid(), DisplayName = "Alpha" };
            // Zeta is seeded with a color and Alpha with an alias, giving two settings entries;
            // seeding Zeta first shows the list is sorted by display name, not by insertion order.
            await client.SetGameColorAsync(new GameInfo(zeta), "#112233");
            await client.SetAliasAsync(new GameInfo(alpha), "First");

            ((ICommand)section.CommandGetGameSettings).Execute(null);

            Assert.Equal(new[] { "Alpha", "Zeta" }, section.GameSettings.Select(s => s.INFO_DisplayName));
            Assert.Same(section.GameSettings[0], section.SelectedSetting);
            Assert.Equal("#112233", section.GameSettings[1].ATT_GameColor);
            // Messages holds the section's whole report in order: the call, the entry count and
            // the user id the client was made for.
            Assert.Equal(new[] { "Calling GetGameSettings", "Number of games in LGL: 2", "UserId: Alice" }, program.Messages);

            ((ICommand)section.CommandClearGameSettings).Execute(null);
            ((ICommand)section.CommandGetGameSettings).Execute(null);

            Assert.Contains("ClearGameSettings returned: E_SUCCESS", program.Messages);
            // Messages from the first get are still present, so only the latest count line shows
            // that the clear emptied the list.
            Assert.Equal("Number of games in LGL: 0", program.Messages.Last(m => m.StartsWith("Number")));
            Assert.Null(section.SelectedSetting);
        }

        [Fact]
        public async Task AGetThatThrowsIsReportedAndClearsTheSelection()
        {
            using var program = new ProgramHarness();
            var section = new GameSettingsListSectionViewModel(program.SharedResources, program.EventAggregator);
            var client = await program.SharedResources.GetGameManagerClientAsync("Custom", "Alice");
            await client.SetAliasAsync(new GameInfo(new GameSignature { EntryGUID = Guid.NewGuid(), DisplayName = "Alpha" }), "First");
            ((ICommand)section.CommandGetGameSettings).Execute(null);
            Assert.NotNull(section.SelectedSetting);

            // A disconnected client makes the next get throw, which the section is expected to
            // report as a message rather than rethrow.
            await client.DisconnectFromServiceAsync();
            ((ICommand)section.CommandGetGameSettings).Execute(null);

            Assert.StartsWith("Calling GetGameSettings threw an exception: ", program.Messages.Last());
            Assert.Null(section.SelectedSetting);
        }
    }
}
