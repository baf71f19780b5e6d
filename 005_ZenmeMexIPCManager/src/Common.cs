namespace Ixtelin.Stats.IPCManager
{
    /// <summary> 
    /// Holds common members
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Compared case-insensitively against Process.ProcessName, which carries no .exe
        /// extension.
        /// </summary>
        public static readonly string RZSYNAPSE = "RzSynapse";
    }
}
