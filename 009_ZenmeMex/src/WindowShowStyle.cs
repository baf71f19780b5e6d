namespace ZenmeMex
{
    /// <summary>
    /// Show commands of user32 ShowWindow (nCmdShow).
    /// </summary>
    public enum WindowShowStyle : int
    {
        /// <summary>
        /// SW_SHOWNORMAL: activates and shows the window at its original size and position.
        /// </summary>
        ShowNormal = 1,
    }
}
