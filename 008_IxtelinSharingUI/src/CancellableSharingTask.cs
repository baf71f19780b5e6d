using System.Threading;

namespace Ixtelin.Sharing.UI
{
    /// <summary>
    /// A background post that can be cancelled through its token source.
    /// </summary>
    public class CancellableSharingTask : ICancellableTask
    {
        private CancellationTokenSource _Client = new CancellationTokenSource();

        public CancellationTokenSource Client { get { return _Client; } }

        public void Cancel()
        {
            // A cancelled source stays cancelled, so a new post needs a new task.
            _Client.Cancel();
        }
    }
}
