/*
 * Lets the user create the game manager client from an app name and user id, publishing a status
 * message before and after the request. Changes to the shared resources' current app name and user
 * id are copied back into the two bound properties. The new client reaches GameManagerClient
 * through the base class's own listener on the same shared resources.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using Ixtelin.GameScannerCommon;
using log4net;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Ixtelin.GameManagerClientLib;
using GameManagerTestAppCore.Events;
using GameManagerTestAppCore.Models;

namespace GameManagerTestAppCore.ViewModels
{
    public class GmsControlsViewModel : HubClientViewModelBase
    {
        private string appName;
        private string userId;

        public GmsControlsViewModel(ISharedResources sharedResources, IEventAggregator eventAggregator) : base(sharedResources, eventAggregator)
        {
            // Defaults shown until the shared resources report a current app name or user id.
            userId = "TestUser";
            appName = "Custom";

            SharedResources.PropertyChanged += SharedResourcesOnPropertyChanged;
            InitializeCommands();
        }

        public string AppName
        {
            get { return appName; }
            set { SetProperty(ref appName, value); }
        }

        public ICommand CommandCreateClient { get; private set; }

        public string UserId
        {
            get { return userId; }
            set { SetProperty(ref userId, value); }
        }

        /// <summary>
        /// Async void because it backs a command. The shared resources log a failed connection
        /// themselves, so the second status message is published either way.
        /// </summary>
        private async void CreateGmsClient()
        {
            StatusMessageEvent.Publish("Creating GMS Client: AppName = " + appName + ", UserId = " + userId);
            await SharedResources.GetGameManagerClientAsync(appName, userId);
            // Reads the base class's GameManagerClient, which changes only when the shared
            // resources raise a change notification for it; if it is still null the interpolation
            // prints nothing after "connected:".
            StatusMessageEvent.Publish($"Finished creating GMS Client, connected: {GameManagerClient?.IsConnected()}");
        }

        private void InitializeCommands()
        {
            // Built without a can-execute check, so the command stays enabled and can start a
            // second creation while one is still awaiting.
            CommandCreateClient = new DelegateCommand(CreateGmsClient);
        }

        private void SharedResourcesOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Assigning through the properties uses SetProperty, so bound views are notified
                // only when the copied value differs.
                case nameof(SharedResources.CurrentAppName):
                    AppName = SharedResources.CurrentAppName;
                    break;
                case nameof(SharedResources.CurrentUserId):
                    UserId = SharedResources.CurrentUserId;
                    break;
            }
        }
    }
}
