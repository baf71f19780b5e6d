/*
 * Builds per-device click heatmaps on a 1920x1080 grid from mouse button events, then saves each
 * device's grid as a binary file. StartMapCollection resets the state and enables counting.
 * OnRzMouseEvent reads the current cursor position, scales it relative to the active screen, and
 * increments a cell in the grid for the reporting device. StopMapCollection writes one file per
 * device and clears the names and screen for the next session. setFileName must be called before
 * stopping, because the file name is part of each output path.
 */
namespace PririDex
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.IO;
	using System.Xml.Serialization;

	using Ixtelin.DataTracking.RigWrapper;
	using Ixtelin.DataTracking.Common;
	using Ixtelin.DataTracking.Common.Utils;
	using Ixtelin.DataTracking.DeviceEvents;
	using Ixtelin.DataTracking.Logs;

	public class HeatMapManager
	{
		private string _gameName;
		private string _fileName;
		private string _sPath;
		private int[,] _heatPoints; //contain x and y axis filled in the pixel point of mouse update.
		private bool startCollect;

		private MapDataHeatmap _Data = new MapDataHeatmap();
		private List<heatmapStruct> _heatmapList;

		public Screen _ActiveScreen;


		[DllImport("user32.dll")]
		public static extern bool GetCursorPos(out POINT lpPoint);

		public struct POINT
		{
			public int X;
			public int Y;

			/// <summary>
			/// Lets GetCursorPosition return the native struct directly as a System.Drawing.Point.
			/// </summary>
			public static implicit operator Point(POINT point)
			{
				return new Point(point.X, point.Y);
			}
		}
		public HeatMapManager(string path)
		{
			_heatPoints = new int[LimitDefinitions.MAPPIXELWIDTH, LimitDefinitions.MAPPIXELHEIGHT];
			_sPath = path;

			//for multi device collection
			_heatmapList = new List<heatmapStruct>();
			_ActiveScreen = null;
		}
		public void setGameName(string gameName)
		{
			_gameName = gameName;
		}
		public void setFileName(string fileName)
		{
			_fileName = fileName;
		}
		public void StartMapCollection()
		{
			Array.Clear(_heatPoints, 0, _heatPoints.Length);
			_heatmapList.Clear();
			startCollect = true;
		}
		public void OnRzMouseEvent(RzMouseButton button, RzMouseButtonState state, string DeviceName, string Edition)
		{
			// The position comes from the OS cursor when the event is handled, not from the event
			// itself.
			Point point = HeatMapManager.GetCursorPosition();
			Point originalPoint = point;
			bool toggleScreenIndex = false;

			if (!startCollect)
			{
				return;
			}

			// The screen is picked from the first event of a session and stays fixed until
			// StopMapCollection or a click lands outside it.
			if (_ActiveScreen == null)
			{
				_ActiveScreen = Screen.FromPoint(point);
				ZallaRio.WriteLine("Width: " + _ActiveScreen.Bounds.Width);
				ZallaRio.WriteLine("Height: " + _ActiveScreen.Bounds.Height);
			}

			if ((button == RzMouseButton.Right || button == RzMouseButton.Left) && state == RzMouseButtonState.Pressed)
			{
				//calibrate the actual point to the screen origin
				point.X = point.X - this._ActiveScreen.Bounds.Left; //in case multi screen is on left handside of origin
				point.Y = point.Y - this._ActiveScreen.Bounds.Top;  //in case multi screen is on top of origin

				//determine the mapping of mouse location in screen pixel
				double screenPercent_X = (double)point.X / (double)_ActiveScreen.Bounds.Width;
				double screenPercent_Y = (double)point.Y / (double)_ActiveScreen.Bounds.Height;

				//apply mapping to heatmap data structure
				int index_X = (int)Math.Ceiling(1920 * screenPercent_X);
				int index_Y = (int)Math.Ceiling(1080 * screenPercent_Y);

				//corner case 
				if (index_X > 1919)
				{
					index_X = 1919;
				    toggleScreenIndex = true;
                }
				else if (index_X < 0)
				{
					index_X = 0;
				    toggleScreenIndex = true;
                }

				if (index_Y > 1079)
				{
					index_Y = 1079;
				    toggleScreenIndex = true;
                }
				else if (index_Y < 0)
				{
					index_Y = 0;
				    toggleScreenIndex = true;
                }

				// A clamped index means the cursor was outside the active screen. The click is
				// still counted at the edge cell, and later clicks use the screen that now holds
				// the cursor.
				if (toggleScreenIndex)
				{
					_ActiveScreen = Screen.FromPoint(originalPoint);
				}
				bool isExist = false;
				// Devices are matched by name with a linear search. A device's first click creates
				// its entry.
				foreach (heatmapStruct hs in _heatmapList)
				{
					if (hs.deviceName.Equals(DeviceName))
					{
						hs.heatmap[index_X, index_Y]++;
						isExist = true;
						break;
					}
				}

				if (!isExist)
				{
					heatmapStruct NewHs = new heatmapStruct(DeviceName, Edition);
					NewHs.heatmap[index_X, index_Y]++;
					_heatmapList.Add(NewHs);
				}
			}
		}

		/// <summary>
		/// This function is to finalize the game state,
		/// should be done either with user clicking Stop Data Tracking or game exits
		/// </summary>
		public List<String> StopMapCollection()
		{
			// The returned paths follow the order of _heatmapList, which is the order of each
			// device's first click.
			startCollect = false;
			List<String> returnPath = new List<String>();

			foreach (heatmapStruct hs in _heatmapList)
			{
				returnPath.Add(writeBinFile(hs));

			}

			_gameName = null;
			_fileName = null;
			_ActiveScreen = null;

			return returnPath;
		}
		private String writeBinFile(heatmapStruct h)
		{
			string path;
			string shortpath = "";
			try
			{
				Directory.CreateDirectory(_sPath);

				// The file goes to root/device/edition/0/fileName.dat. Only the folder part
				// relative to the root is returned.
				path = Path.Combine(_sPath, h.deviceName, h.Edition, "0");
				Directory.CreateDirectory(path);
				path = Path.Combine(path, _fileName + ".dat");


				shortpath = Path.Combine(h.deviceName, h.Edition, "0");

				if (File.Exists(path))
				{
					File.Delete(path);
				}

				System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
				FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
				bf.Serialize(fs, h.heatmap);
				ZallaRio.WriteLine("Heatmap: " + path);
				fs.Close();
			}
			catch (Exception e)
			{
				ZallaRio.WriteLine(e.Message);
				ZallaRio.WriteLine(e.StackTrace);
            }
            return shortpath;
		}
		public static Point GetCursorPosition()
		{
			POINT p;
			// The BOOL result of GetCursorPos is not checked.
			GetCursorPos(out p);

			return p;
		}
	}
}
