using Ixtelin.DataTracking.Common.Utils;

namespace Ixtelin.DataTracking.RigWrapper
{
	/// <summary>
	/// Clicks of one device, counted on the 1920x1080 reference grid of the heatmap
	/// </summary>
	public struct heatmapStruct
	{
		public string deviceName;
		public string Edition;
		/// <summary>
		/// Copies of this struct share one heatmap array, so counts added through any copy are seen
		/// by all.
		/// </summary>
		public uint[,] heatmap;

		public heatmapStruct(string deviceName, string edition)
		{
			this.deviceName = deviceName;
			Edition = edition;
			heatmap = new uint[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
		}
	}
}
