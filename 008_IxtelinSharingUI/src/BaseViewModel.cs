namespace Ixtelin.Sharing.UI
{
    /// <summary>
    /// local web browser.
    /// </summary>
    public interface IRzShareBrowser
    {
        /// <summary>
        /// Starts loading the given address in the local browser.
        /// </summary>
        void Navigate(string url);

        /// <summary>
        /// Gets the WebBrowser document.
        /// </summary>
        /// <value>The document.</value>
        object GetDocument();

        void CloseBrowser();
    }
}
