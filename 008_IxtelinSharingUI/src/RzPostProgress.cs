namespace Ixtelin.Sharing.UI
{
    /// <summary>
    /// Progress of a picture upload: bytes written, bytes in all, and percentage.
    /// </summary>
    public class RzPostProgress
    {
        /// <summary>
        /// Progress is a percentage from 0 to 100. The wrappers pass it already cut down to a whole
        /// number.
        /// </summary>
        public RzPostProgress(double written, double total, double progress)
        {
            Written = written;
            Total = total;
            Progress = progress;
        }

        public double Written { get; private set; }

        public double Total { get; private set; }

        public double Progress { get; private set; }
    }
}
