/*
 * Declares a contract for pending work that callers can ask to stop.
 */
namespace Ixtelin.Sharing.UI
{
    public interface ICancellableTask
    {
        void Cancel();
    }
}
