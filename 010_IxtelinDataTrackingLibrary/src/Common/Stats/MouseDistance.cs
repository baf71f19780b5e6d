using System;

namespace Ixtelin.DataTracking.Common.Stats
{
	/// <summary>
	/// MouseDistance
	/// </summary>
	public class MouseDistance
    {
		/// <summary>
		/// Total Mouse Distance
		/// </summary>
		public Double TotalDistanceX { get { return _TotalDistanceX; } set { _TotalDistanceX = value; } }
		/// <summary>
		/// Total Mouse Distance
		/// </summary>
		public Double TotalDistanceY { get { return _TotalDistanceY; } set { _TotalDistanceY = value; } }
		/// <summary>
		/// Total Wheel Distance
		/// </summary>
		public Double WheelRotation { get { return _WheelRotation; } set { _WheelRotation = value; } }
		/// <summary>
		/// Total Mouse Distance
		/// </summary>
		private Double _TotalDistanceX;
		/// <summary>
		/// Total Mouse Distance
		/// </summary>
		private Double _TotalDistanceY;
		/// <summary>
		/// Total Wheel Distance
		/// </summary>
		private Double _WheelRotation;
    }
}
