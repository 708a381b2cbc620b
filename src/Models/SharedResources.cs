using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Ixtelin.GameManagerClientLib;
using Ixtelin.GameScannerCommon;
using log4net;
using Prism.Mvvm;

namespace GameManagerTestAppCore.Models
{
   /// <summary>
   /// Holds the single service connection and the app and user it belongs to, shared by all
   /// sections.
   /// </summary>
   public class SharedResources : BindableBase, ISharedResources
   {
      private readonly IGameManagerClientFactory gameManagerClientFactory;
      private readonly ILog logger;

      private string currentAppName;

      private string currentUserId;

      private IGameManagerClient gameManagerClient;

      private ObservableCollection<GameSignature> masterGameList;

      private HashSet<Guid> masterGameListGuids;

      public SharedResources(IGameManagerClientFactory gameManagerClientFactory, ILog logger)
      {
         this.gameManagerClientFactory = gameManagerClientFactory;
         this.logger = logger;
      }

      public string CurrentAppName
      {
         get => currentAppName;
         set => this.SetProperty(ref currentAppName, value);
      }

      public string CurrentUserId
      {
         get => currentUserId;
         set => this.SetProperty(ref currentUserId, value);
      }

      public IGameManagerClient GameManagerClient
      {
         get => gameManagerClient;
         set => this.SetProperty(ref gameManagerClient, value);
      }

      public ObservableCollection<GameSignature> MasterGameList
      {
         get => masterGameList;
         set => this.SetProperty(ref masterGameList, value);
      }

      public HashSet<Guid> MasterGameListGuids
      {
         get => masterGameListGuids;
         set => this.SetProperty(ref masterGameListGuids, value);
      }

      public async Task<IGameManagerClient> GetGameManagerClientAsync(string appName, string userId)
      {
         // Disconnect from any previous game manager service instance
         if (gameManagerClient != null)
         {
            try
            {
               await GameManagerClient.DisconnectFromServiceAsync();
               // Cleared only if disconnecting succeeded. If it threw, the old client stays set
               // until the assignment below, or until creating the new one fails.
               GameManagerClient = null;
            }
            catch (Exception e)
            {
               logger?.Error($"Error disconnecting the previous GMS client: {e.Message}", e);
            }
         }

         // Connect to the new instance and return the client
         try
         {
            // Assigned through the property, so commands observing GameManagerClient re-check. If
            // creation throws, the property is cleared, so no earlier client is handed back.
            GameManagerClient = await gameManagerClientFactory.CreateGameManagerClientAsync(appName, userId);

            if (gameManagerClient != null)
            {
               // Updated only when a client was created. Otherwise they still name the previous
               // connection.
               CurrentAppName = appName;
               CurrentUserId = userId;
            }
         }
         catch (Exception e)
         {
            logger?.Error($"Error creating GMS client: {e.Message}", e);
            GameManagerClient = null;
         }

         return gameManagerClient;
      }
   }
}
