/*
 * Contract a view uses to reach its host's shared managers, the active game and the owning window.
 * Through it, a view also asks the host to change busy state, game art, the game list, sharing and
 * the settings shortcut. The file also declares the callback signature for game selection.
 */
using System.Windows;
using Ixtelin.DataTracking.FrontEnd;

namespace ZenmeMex.Views
{
    public interface IRzViewHost
    {
        FrontEndManager TheManager { get; }
        RzSharingManager SharingManager { get; }
        RzGameDbFactory GameDbFactory { get; }
        RzProductImageManager ProductImageManager { get; }
        bool IsGameListExpanded { get; }
        void SetBusy(bool busy);
        Ixtelin.DataTracking.Common.GameIdentifier ActiveGameId { get; }
        void UpdateGameArt();
        void UpdateGameList();
        void AddGame(string filepath);
        void DeleteGame(Ixtelin.DataTracking.Common.GameIdentifier gi);
        void EnableSharing(bool enable);
        void EnableSettingShortcut(bool enable);
        Window GetWindow();
    }

    public delegate void OnGameSelectedDelegate(Ixtelin.DataTracking.Common.GameItem game);
}
