using System;

namespace ZenmeMex
{
	// structure that contains the absolute HeatCount (no %, not divided, not scaled) 
	// and the Intensity value to be saturated into a greyscale png to tint the heatmap
	public class HeatPoint
	{
		static readonly byte _FullIntensity = 255;

		private int _X;
		private int _Y;
		private int _HeatValue;
		private byte _Intensity;

		public HeatPoint() { }
		public HeatPoint(int x, int y, int heatcount)
		{
			SetProperties(x, y, heatcount);
		}

		public void SetProperties(int x, int y, int heatcount)
		{
			_X = x;
			_Y = y;
			_HeatValue = heatcount;
		}

		public int X
		{
			get { return _X; }
			set { _X = value; }
		}
		public int Y
		{
			get { return _Y; }
			set { _Y = value; }
		}
		public int HeatCount
		{
			get { return _HeatValue; }
			set { _HeatValue = value; }
		}
		public byte Intensity
		{
			get { return _Intensity; }
			set { _Intensity = value; }
		}

		// Intensity is the alpha value from 0-255 (rounded to nearest 10)
		// it's only meant for percentages but can be of any size as the percentage is calculated inside
		public static void ComputeIntensity(HeatPoint point, int highestvalue)
		{
			if (point == null)
				return;

			// we assume that the highest value will be the top of the scale (100%)
			double percent = ((double)point._HeatValue / (double)highestvalue) * 100;

			// now round it to nearest 10
			double modint = percent % 10;
			// Any remainder pushes the percentage up to the next multiple of 10, so 33% becomes
			// 40% and exact multiples stay unchanged.
			if (modint > 0)
			{
				percent = (10 - modint) + percent;
				// Only reached for counts above highestvalue, where 105% would otherwise round up
				// to 110%.
				if (percent > 100)
					percent = 100;
			}

			percent = percent / 100;
			// At 40% this gives 255 * 0.4 = 102; Convert.ToByte rounds any fraction to the nearest
			// whole value.
			point._Intensity = Convert.ToByte(_FullIntensity * percent);
		}
	}
}
