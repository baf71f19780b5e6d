/*
 * Contract for a showable settings panel tied to a view and host.
 */
namespace ZenmeMex.Views
{
    internal interface IRzSettings
    {
        void Show();
        void Hide();
        void SetReferenceView(IRzView view, IRzViewHost host);
        void UpdateLanguage();
    }
}
