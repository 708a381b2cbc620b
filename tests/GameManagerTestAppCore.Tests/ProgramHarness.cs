namespace GameManagerTestAppCore.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using GameManagerService;
    using GameManagerTestAppCore.Events;
    using GameManagerTestAppCore.Models;
    using Ixtelin.GameManagerClientLib;
    using log4net;
    using log4net.Appender;
    using log4net.Config;
    using Prism.Events;

    /// <summary>
    /// The program's shared parts joined as App joins them: SharedResources on a client factory
    /// (by default the stand-in service on a folder of the test's own), an event aggregator, and a
    /// log4net logger. Collects the status messages and log events.
    /// </summary>
    internal sealed class ProgramHarness : IDisposable
    {
        public ProgramHarness(IGameManagerClientFactory factory = null)
        {
            this.Folder = Path.Combine(Path.GetTempPath(), "gms-tests-" + Guid.NewGuid());
            Directory.CreateDirectory(this.Folder);

            var repository = LogManager.CreateRepository(Guid.NewGuid().ToString());
            BasicConfigurator.Configure(repository, this.Log);

            this.SharedResources = new SharedResources(factory ?? new GameManagerServiceStandIn(this.Folder), LogManager.GetLogger(repository.Name, "GameManagerTestAppCore"));
            this.EventAggregator.GetEvent<StatusMessageEvent>().Subscribe(this.Messages.Add);
        }

        public IEventAggregator EventAggregator { get; } = new EventAggregator();

        public string Folder { get; }

        public MemoryAppender Log { get; } = new MemoryAppender();

        public List<string> Messages { get; } = new List<string>();

        public SharedResources SharedResources { get; }

        public void Dispose()
        {
            Directory.Delete(this.Folder, true);
        }
    }
}
