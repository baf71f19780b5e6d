/*
 * Holds the process name that RzSynapseMonitor matches, ignoring case.
 */
namespace Ixtelin.Chroma.IPCManager
{
    public static class Common
    {
        public readonly static string RZSYNAPSE = "RzSynapse";
    }
}
