/*
 * Declares callback signatures for game database download completion and for progress reports from
 * the heatmap and mouse-map generators.
 */
namespace ZenmeMex
{
    public delegate void GameDbItemDownloadCompletedDelegate(string guid, string avatar, string background);

    public delegate void GenerateHeatmapProgressDelegate(RzHeatmapGenerator source);

    public delegate void GenerateMouseMapProgressDelegate(RzMouseMapGenerator source);

    public interface IGameDbMonitor
    {
        void OnItemDownloadCompleted(string guid, string avatar, string background);
    }
}
