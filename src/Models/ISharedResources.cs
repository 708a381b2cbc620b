using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Ixtelin.GameManagerClientLib;
using Ixtelin.GameScannerCommon;

namespace GameManagerTestAppCore.Models
{
   /// <summary>
   /// The service connection and master game list that all sections share. Raises PropertyChanged
   /// when any of them is replaced.
   /// </summary>
   public interface ISharedResources : INotifyPropertyChanged
   {
      string CurrentAppName { get; }

      string CurrentUserId { get; }

      IGameManagerClient GameManagerClient { get; }

      ObservableCollection<GameSignature> MasterGameList { get; set; }

      HashSet<Guid> MasterGameListGuids { get; set; }

      /// <summary>
      /// Disconnects any previous client, then connects a new one for the app and user.
      /// </summary>
      Task<IGameManagerClient> GetGameManagerClientAsync(string appName, string userId);
   }
}
