namespace Ixtelin.DataTracking.RigWrapper
{
	/// <summary>
	/// Clicks of one device, counted on the 1920x1080 reference grid of the heatmap
	/// </summary>
	public struct heatmapStruct
	{
		public string deviceName;
		public string Edition;
		public uint[,] heatmap;

		public heatmapStruct(string deviceName, string edition)
		{
			this.deviceName = deviceName;
			Edition = edition;
			heatmap = new uint[1920, 1080];
		}
	}
}
