/*
 * Contract a host uses to drive a view: game selection, refresh, activation, sharing, cancelling
 * work, file and language changes, and demo mode.
 */
using Ixtelin.Sharing.UI;

namespace ZenmeMex.Views
{
    public interface IRzView
    {
        void OnGameSelected();
        void Refresh();
        void Clear();
        void ActivateView(bool active);
        void UpdateScreenShot();
        void Share(RzSharingTypes sharetype);
        void CancelAllProcessing();
        void UpdateGameSettings();
        void SetReferenceView(IRzViewHost host);
        void HandleFileChanges();
        void UpdateLanguage();
        void SetDemoMode(bool isdemo);
    }
}
