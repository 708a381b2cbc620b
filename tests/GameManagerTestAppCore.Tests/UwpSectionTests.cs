/*
 * Tests the UWP section view model against the program harness. Two apps are serialized into the
 * harness folder, and the get command loads them. The add command then puts the selected app into
 * the user game list, which is read back through a client.
 */
namespace GameManagerTestAppCore.Tests
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System.Xml.Serialization;
    using GameManagerTestAppCore.ViewModels;
    using Ixtelin.GameScannerCommon;
    using Xunit;

    /// <summary>
    /// The UWP section: list the installed apps and add one to the user game list.
    /// </summary>
    public class UwpSectionTests
    {
        [Fact]
        public async Task GetListsTheAppsSortedAndAddPutsOneInTheUserGameList()
        {
            using var program = new ProgramHarness();
            // The harness builds its default service on this folder, and the using block closes
            // the file before the command runs.
            using (var file = File.Create(Path.Combine(program.Folder, "UwpApps.xml")))
            {
                var apps = new List<UwpAppInfo> { new UwpAppInfo { DisplayName = "Zeta App" }, new UwpAppInfo { DisplayName = "Alpha App" } };
                new XmlSerializer(typeof(List<UwpAppInfo>)).Serialize(file, apps);
            }

            var section = new UwpSectionViewModel(program.SharedResources, program.EventAggregator);
            // The client is taken before the commands run so its user game list can be checked
            // afterwards.
            var client = await program.SharedResources.GetGameManagerClientAsync("Custom", "Alice");

            ((ICommand)section.CommandGetUwpApps).Execute(null);

            // Alpha was written second but comes first, so this order shows the apps are sorted by
            // display name.
            Assert.Equal(new[] { "Alpha App", "Zeta App" }, section.UwpApps.Select(a => a.DisplayName));
            Assert.Same(section.UwpApps[0], section.SelectedUwpApp);
            // The count is checked as the second collected status message.
            Assert.Equal("Number of UWP Apps: 2", program.Messages[1]);

            Assert.False(((ICommand)section.CommandAddUwpApp).CanExecute(null));
            ((ICommand)section.CommandAddUwpApp).Execute(section.SelectedUwpApp);

            Assert.Equal("AddUwpApp returned: E_SUCCESS", program.Messages.Last());
            // Only the added app appears in the list read back.
            Assert.Equal(new[] { "Alpha App" }, (await client.GetUserGameListAsync()).Select(g => g.DisplayName));
        }
    }
}
