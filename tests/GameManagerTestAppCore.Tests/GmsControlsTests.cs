/*
 * Tests the GMS controls' create-client command and how the sections follow the shared client:
 * commands become enabled after a connect, and a second create disconnects and replaces the
 * previous client, with every section pointing at the new one. Failure paths pass custom
 * IGameManagerClientFactory implementations to ProgramHarness: one throws on create, and another
 * returns a preset client, so a client whose disconnect fails can be swapped out. Errors are
 * checked as log4net events in the harness's log.
 */
namespace GameManagerTestAppCore.Tests
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Threading.Tasks;
    using GameManagerService;
    using System.Windows.Input;
    using GameManagerTestAppCore.ViewModels;
    using Ixtelin.GameManagerClientLib;
    using log4net.Core;
    using Xunit;

    /// <summary>
    /// Creating the service client from the GMS controls, and the sections that follow it.
    /// </summary>
    public class GmsControlsTests
    {
        [Fact]
        public void CreateClientConnectsAndEnablesTheSections()
        {
            using var program = new ProgramHarness();
            var controls = new GmsControlsViewModel(program.SharedResources, program.EventAggregator);
            var settings = new GameSettingsListSectionViewModel(program.SharedResources, program.EventAggregator);
            var uwp = new UwpSectionViewModel(program.SharedResources, program.EventAggregator);
            var enabledChanges = 0;
            // Counting CanExecuteChanged shows the section is told to re-check when the client
            // appears, which bound WPF buttons need in order to re-enable; before any create the
            // command is disabled.
            settings.CommandGetGameSettings.CanExecuteChanged += (s, e) => enabledChanges++;
            Assert.False(((ICommand)settings.CommandGetGameSettings).CanExecute(null));

            controls.AppName = "Racer";
            controls.UserId = "Alice";
            controls.CommandCreateClient.Execute(null);

            // The first client is kept so the second create can be checked to disconnect it.
            var first = program.SharedResources.GameManagerClient;
            Assert.True(first.IsConnected());
            Assert.Equal(("Racer", "Alice"), (program.SharedResources.CurrentAppName, program.SharedResources.CurrentUserId));
            Assert.Equal(new[] { "Creating GMS Client: AppName = Racer, UserId = Alice", "Finished creating GMS Client, connected: True" }, program.Messages);
            Assert.True(enabledChanges > 0);
            Assert.True(((ICommand)settings.CommandGetGameSettings).CanExecute(null));
            Assert.True(((ICommand)settings.CommandClearGameSettings).CanExecute(null));
            Assert.True(((ICommand)uwp.CommandGetUwpApps).CanExecute(null));

            // Changing only the user id and creating again must replace the client: the old one
            // ends disconnected and both sections see the new instance.
            controls.UserId = "Bob";
            controls.CommandCreateClient.Execute(null);

            Assert.False(first.IsConnected());
            Assert.NotSame(first, program.SharedResources.GameManagerClient);
            Assert.Same(program.SharedResources.GameManagerClient, settings.GameManagerClient);
            Assert.Same(program.SharedResources.GameManagerClient, uwp.GameManagerClient);
            Assert.Equal("Bob", program.SharedResources.CurrentUserId);
        }

        [Fact]
        public void AFactoryThatThrowsIsLoggedAndLeavesTheStateAsItWas()
        {
            using var program = new ProgramHarness(new ThrowingFactory());
            var controls = new GmsControlsViewModel(program.SharedResources, program.EventAggregator);
            var settings = new GameSettingsListSectionViewModel(program.SharedResources, program.EventAggregator);

            controls.CommandCreateClient.Execute(null);

            var error = Assert.Single(program.Log.GetEvents());
            Assert.Equal(Level.Error, error.Level);
            Assert.Equal("Error creating GMS client: service unreachable", error.RenderedMessage);
            Assert.Null(program.SharedResources.GameManagerClient);
            Assert.Null(program.SharedResources.CurrentUserId);
            // A failed create leaves the controls' default app name and user id unchanged, and the
            // second message carries an empty connected value.
            Assert.Equal(("Custom", "TestUser"), (controls.AppName, controls.UserId));
            Assert.Equal("Finished creating GMS Client, connected: ", program.Messages[1]);
            Assert.False(((ICommand)settings.CommandGetGameSettings).CanExecute(null));
        }

        [Fact]
        public async Task ADisconnectThatThrowsIsLoggedAndTheNewClientStillConnects()
        {
            var factory = new SwitchingFactory();
            using var program = new ProgramHarness(factory);
            // The client handed out for the first user fails on disconnect, so switching users
            // must log that failure and still install the new client.
            factory.Next = DispatchProxy.Create<IGameManagerClient, DisconnectFailingClient>();
            await program.SharedResources.GetGameManagerClientAsync("Custom", "Alice");
            var settings = new GameSettingsListSectionViewModel(program.SharedResources, program.EventAggregator);
            // Next is set before the second request so the factory returns this connected client,
            // which the asserts then expect the shared resources and section to use.
            factory.Next = await new GameManagerServiceStandIn(program.Folder).CreateGameManagerClientAsync("Custom", "Bob");

            var client = await program.SharedResources.GetGameManagerClientAsync("Custom", "Bob");

            Assert.Equal("Error disconnecting the previous GMS client: pipe broken", Assert.Single(program.Log.GetEvents()).RenderedMessage);
            Assert.Same(factory.Next, client);
            Assert.Same(client, settings.GameManagerClient);
            Assert.Equal("Bob", program.SharedResources.CurrentUserId);
        }

        /// <summary>
        /// A client whose disconnect fails; its other calls do nothing.
        /// </summary>
        public class DisconnectFailingClient : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                // Only DisconnectFromServiceAsync does anything: it returns a faulted task, so an
                // awaiting caller sees the IOException, while every other member returns null.
                return targetMethod.Name == nameof(IGameManagerClient.DisconnectFromServiceAsync) ? Task.FromException(new IOException("pipe broken")) : null;
            }
        }

        private class SwitchingFactory : IGameManagerClientFactory
        {
            public IGameManagerClient Next { get; set; }

            /// <summary>
            /// Ignores the app name and user id and returns whatever Next holds at the time of the
            /// call.
            /// </summary>
            public Task<IGameManagerClient> CreateGameManagerClientAsync(string appName, string userId) => Task.FromResult(this.Next);
        }

        private class ThrowingFactory : IGameManagerClientFactory
        {
            public Task<IGameManagerClient> CreateGameManagerClientAsync(string appName, string userId)
            {
                // Throws synchronously instead of returning a faulted task, so the error surfaces
                // at the call itself.
                throw new InvalidOperationException("service unreachable");
            }
        }
    }
}
