using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.IO;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Utils;
using Ixtelin.DataTracking.Logs;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Media.Effects;
using System.Threading.Tasks;
using System.Threading;

namespace ZenmeMex
{
	// Use JIVE data to update Quick and Dirty UI with info
	public abstract class RzMapGeneratorBase<MapType> where MapType : MapData
	{
		/// <summary>
		/// Base for generators: a background task fills in the output file, Progress and HasData,
		/// and progress updates are applied on the UI dispatcher.
		/// </summary>
		protected GameDbItem _GameDbItem;
		public GameDbItem GameDbItem
		{
			get { return _GameDbItem; }
			set { _GameDbItem = value; }
		}

		protected bool _IgnoreGameDb = false;
		public bool IgnoreGameDb
		{
			get { return _IgnoreGameDb; }
			set { _IgnoreGameDb = value; }
		}

		protected MapType _Map = null;
		public MapType Map
		{
			get { return _Map; }
			set { _Map = value; }
		}

		protected Task _ActiveTask;
		protected CancellationToken _CancelToken;
		protected CancellationTokenSource _CancelTokenSource;
		protected bool _IsAllGames = false;
		protected bool _HasData = false;
		public bool HasData { get { return _HasData; } }
		protected DateTime _LastGenerated = DateTime.MinValue;

		private bool _IsActive = false;
		/// <summary>
		/// The lock is static, so it is shared by every generator of the same map type; it guards
		/// writes only, and the getter reads without it.
		/// </summary>
		private static object IsActiveLock = new object();
		public bool IsActive
		{
			get { return _IsActive; }
			set
			{
				lock(IsActiveLock) { _IsActive = value; }
			}
		}

		protected string _OutputPath = "";
		public string OutputPath
		{ get { return _OutputPath; } }

		protected string _OutputHoverPath = "";
		public string OutputHoverPath
		{ get { return _OutputHoverPath; } }

		/// <summary>
		/// -1 means never started (the factory tests &lt; 0); 100 means finished, cancelled, failed
		/// or with nothing to do.
		/// </summary>
		protected double _Progress = -1;
		public double Progress
		{ get { return _Progress; } }

		public bool IsAllGames
		{ get { return _IsAllGames; } }

		/// <summary>
		/// The cache file's write time is set to the data timestamp, so a mismatch means the data
		/// changed. A missing file reads as 1601-01-01, so a missing cache counts as dirty.
		/// </summary>
		public bool IsMapDirty()
		{
			if(_Map != null)
			{
				try
				{
					DateTime source = File.GetLastWriteTime(_Map.DataFilePath);
					DateTime dest = File.GetLastWriteTime(_Map.CachePath);
					return source != dest;
				}
				catch(Exception)
				{
					ZallaRio.WriteLine("IsMapDirty failed");
				}
			}

			return false;
		}

		public virtual void Cancel()
		{
			// Only a task in the Running state is cancelled; a queued one is not. The token is
			// checked only after drawing, before the file is saved.
			if(_ActiveTask != null && _ActiveTask.Status == TaskStatus.Running && _CancelTokenSource != null)
				_CancelTokenSource.Cancel();
		}

		protected void WaitForGameDbItemToComplete()
		{
			// take longer to wait for game db to finish if we can
			// we don't want it waiting forever because there could be scenarios where
			// it won't complete
			if(this.GameDbItem != null && !IgnoreGameDb)
			{
				// Polls every 100 ms for at most 10 s (100 passes); setting timeout to 100000 ends
				// the loop early. IsCompleted is read on the UI thread.
				int timeout = 0;
				while(timeout < 10000)
				{
					Thread.Sleep(100);
					App.Current.Dispatcher.Invoke(() =>
					{
						if(GameDbItem.IsCompleted)
							timeout = 100000;
					});
					timeout += 100;
				}
			}
		}

		/// <summary>
		/// Sleeps 1 s when progress has reached lowerlimit and less than 2 s have passed. With
		/// lowerlimit 50, a call at 55% after 0.8 s sleeps.
		/// </summary>
		protected static void CastSlowTimeSpell(int progress, int lowerlimit, DateTime starttime)
		{
			if(progress >= lowerlimit)
			{
				/* if a process is running too fast then it's because it's cached. But the progress bar seems nicer if there's 
				 * an illusion of work being done even if it's not. Therefore slow passes that took too little time. 
				*/
				if((DateTime.UtcNow - starttime).TotalSeconds < 2)
				{
					Thread.Sleep(1000);
				}
			}
		}
	}

	public class RzHeatmapGenerator : RzMapGeneratorBase<MapDataHeatmap>
	{
		/// <summary>
		/// Points are scaled into (MapWidth - diameter) x (MapHeight - diameter), that is 760 x
		/// 440, so a dot drawn from its scaled corner stays inside the map.
		/// </summary>
		public static int MapWidth = 800;
		public static int MapHeight = 480;

		// on the ui side, the beginning of the heat dot bitmap lines up with the point coords of the mouse
		// vs in the community side, the center of the heat dot bitmap picks up where the mouse exactly is
		// this gives the radius and the diameter of the dot to allow centering
		// NOTE - if this value is more than the HeatPositionOffset, some of the 
		// circle will get cut off. We don't want that, need to enlarge map data size in the future
		private static int _HeatRadius = 20;
		/// <summary>
		/// Diameter is 40 px for a radius of 20.
		/// </summary>
		private static int _HeatDiameter = _HeatRadius * 2;

		// orient the position of the heatpoint coords correctly onto the bitmap array
		// should be equal to heatradius to make sure the heat bitmap overlaps normally
		// bitmap is 20 pixels in radius so shifting it on the corners by 20 px down
		// will cause it to be contained entirely in the rendered bitmap
		private static int _HeatPositionOffset = 30;

		public bool IsOtherDevices = false;

		/// <summary>
		/// A null bitmap or blank path is skipped silently, and errors are logged, not thrown, so
		/// callers cannot tell whether the file was written. A MinValue timestamp leaves the write
		/// time as the current time.
		/// </summary>
		private static void SaveMapBitmapToFile(BitmapSource map, string filepath, DateTime timestamp)
		{
			if(map == null)
				return;
			if(string.IsNullOrWhiteSpace(filepath))
				return;

			try
			{
				System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(filepath));
				PngBitmapEncoder outputpng = new PngBitmapEncoder();
				outputpng.Frames.Add(BitmapFrame.Create(map));
				using(var fs = File.Create(filepath))
				{
					outputpng.Save(fs);
				}

				// makes it easier to identify which cache file was made with what data
				if(timestamp != DateTime.MinValue)
					File.SetLastWriteTime(filepath, timestamp);
			}
			catch(Exception ex)
			{
				ZallaRio.WriteLine("FAILED: SaveMapBitmapToFile failed: " + ex.Message);
			}
		}

		// heatpoints list is used so that the points only have to be computed once
		private RenderTargetBitmap GenerateMapImage(int startprogress, DateTime starttime, List<HeatPoint> heatpoints, int hottest)
		{
			// At 96 DPI one unit is one pixel; the map starts opaque white and each dot darkens
			// it.
			RenderTargetBitmap intensitymap = new RenderTargetBitmap(MapWidth, MapHeight, 96, 96, PixelFormats.Pbgra32);
			double pointcount = heatpoints.Count;
			ClearIntensityMap(intensitymap);

			// percent
			int progress = 0;
			double currentpoint = 0;
			RadialGradientBrush gradientbrush = new RadialGradientBrush();
			foreach (HeatPoint point in heatpoints)
			{
				// after compute, the Intensity will be set
				HeatPoint.ComputeIntensity(point, hottest);

				DrawingVisual dv = new DrawingVisual();
				using (DrawingContext ctx = dv.RenderOpen())
				{
					gradientbrush.GradientStops.Clear();
					// Alpha runs from the point's Intensity at the center down to 1 at the edge,
					// and the dot is centered on the point.
					gradientbrush.GradientStops.Add(new GradientStop(Color.FromArgb(point.Intensity, 0, 0, 0), 0d));
					gradientbrush.GradientStops.Add(new GradientStop(Color.FromArgb(1, 0, 0, 0), 1d));
					ctx.DrawRectangle(gradientbrush, null,
						new Rect(point.X - _HeatRadius, point.Y - _HeatRadius, _HeatDiameter, _HeatDiameter));
				}

				intensitymap.Render(dv);
				currentpoint++;
				// Progress fills the range left after startprogress and is reported 5 behind, on
				// multiples of 5. With start 0 and 20 of 200 points drawn, progress is 10 and 5 is
				// reported.
				progress = (int)((currentpoint / pointcount) * (100 - startprogress));
				if(progress > 5 && progress % 5 == 0)
				{
					// A MinValue starttime turns off the slowdown.
					if(starttime > DateTime.MinValue)
						CastSlowTimeSpell(progress - 5, 50, starttime);
					TriggerOnProgress(startprogress + progress - 5);
				}
			}

			gradientbrush = null;
			return intensitymap;
		}

		/// <summary>
		/// Fills heatpoints with points merged by scaled coordinates and returns the largest merged
		/// count, or 0 for a map with no points. The count read after each merge is already the
		/// running total.
		/// </summary>
		private static int GetHottestPoint(MapDataHeatmap map, List<HeatPoint> heatpoints)
		{
			int hottest = 0;
			HeatPoint hp;
			foreach (MapHeatPoint p in map.HeatPoints)
			{
				hp = MergeToHeatpointList(GeneratePercentHeatPoint(p), heatpoints);

				// as we compute the highest value as we go along, we could still need a hp count after
				// so that the hottest value can still be scaled accordingly
				if (hp.HeatCount > hottest)
					hottest = hp.HeatCount;
			}
			return hottest;
		}

		/// <summary>
		/// Returns at once; the work runs on a pool thread. With no Map, no task starts and
		/// Progress is unchanged.
		/// </summary>
		public void Generate()
		{
			_HasData = false;
			if (_Map == null)
			{
				return;
			}

			// the map filename doesn't change but the time stamp of the map does
			// we take that timestamp to check if the heatmap does need a rebuild
			// just because Global Jive versions don't have UIDs
			_OutputPath = _Map.CachePath;

			// Start generation
			// can't use Task.Wait or Task.Result here as they'd freeze the UI
			_CancelTokenSource = new CancellationTokenSource();
			_CancelToken = _CancelTokenSource.Token;
			_ActiveTask = Task.Factory.StartNew(() =>
			{
				GenerateMap(_Map, _CancelToken);
			}, _CancelToken);
		}

		public void GenerateAllGames(List<MapDataHeatmap> maps, string cachepath)
		{
			_HasData = false;
			_IsAllGames = true;
			_OutputPath = cachepath;

			// Unlike the two methods below, an empty list leaves Progress unchanged instead of
			// setting it to 100.
			if (maps == null || maps.Count == 0)
			{
				return;
			}

			_Progress = 0;

			_CancelTokenSource = new CancellationTokenSource();
			_CancelToken = _CancelTokenSource.Token;
			_ActiveTask = Task.Factory.StartNew(() =>
			{
				GenerateAllGamesMap(maps, cachepath, _CancelToken);
			}, _CancelToken);
		}

		public void GenerateOtherDevices(List<MapDataHeatmap> alldevicemaps, List<MapDataHeatmap> razerdevicemaps, string cachepath)
		{
			_HasData = false;
			_IsAllGames = true;
			_OutputPath = cachepath;

			if(alldevicemaps == null || alldevicemaps.Count == 0)
			{
				_Progress = 100;
				return;
			}

			_Progress = 0;

			_CancelTokenSource = new CancellationTokenSource();
			_CancelToken = _CancelTokenSource.Token;
			_ActiveTask = Task.Factory.StartNew(() =>
			{
				GenerateOtherDeviceMap(alldevicemaps, razerdevicemaps, cachepath, _CancelToken);
			}, _CancelToken);
		}

		// compares heat points across multiple devices and only generates the results of devices that doesn't equal
		public void GenerateAllDevices(List<MapDataHeatmap> perdevicemaps, string cachepath)
		{
			_HasData = false;
			_IsAllGames = true;
			_OutputPath = cachepath;

			if (perdevicemaps == null || perdevicemaps.Count == 0)
			{
				_Progress = 100;
				return;
			}

			_Progress = 0;

			_CancelTokenSource = new CancellationTokenSource();
			_CancelToken = _CancelTokenSource.Token;
			_ActiveTask = Task.Factory.StartNew(() =>
			{
				GenerateAllDevicesMap(perdevicemaps, cachepath, _CancelToken);
			}, _CancelToken);
		}

		[Browsable(true)]
		public event GenerateHeatmapProgressDelegate OnProgress;

		private void GenerateMap(MapDataHeatmap sourcemap, CancellationToken canceltoken)
		{
			// A fresh map loaded from the same file is used, so the shared Map object's points are
			// not touched.
			MapDataHeatmap hmap = new MapDataHeatmap();
			hmap.DataFilePath = sourcemap.DataFilePath;
			if (string.IsNullOrEmpty(hmap.DataFilePath))
			{
				CloseProgress();
				return;
			}

			try
			{
				// Pool threads are reused, so the lowered priority is restored in finally.
				Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
				TriggerOnProgress(0);
				DateTime starttime = DateTime.UtcNow;

				if (hmap.Load())
				{
					_LastGenerated = hmap.DataTimeStamp;

					// if no deletion then it won't be any regenerated even if data is newer/different
					if (File.Exists(hmap.CachePath))
					{
						File.Delete(hmap.CachePath);
					}

					List<HeatPoint> heatpoints = new List<HeatPoint>();
					int hottest = GetHottestPoint(hmap, heatpoints);
					// The points now live in heatpoints; clearing the map releases the duplicate
					// copy.
					hmap.HeatPoints.Clear();

					if (hottest > 0)
					{
						RenderTargetBitmap outputmap = GenerateMapImage(0, starttime, heatpoints, hottest);
						canceltoken.ThrowIfCancellationRequested();
						SaveMapBitmapToFile(outputmap.Clone(), _OutputPath, hmap.DataTimeStamp);
						outputmap = null;
					}
					_HasData = true;
				}
			}
			finally
			{
				// Runs even on cancel or exception: waits up to 10 s for the game db, then reports
				// 100%.
				WaitForGameDbItemToComplete();
				CloseProgress();
				Thread.CurrentThread.Priority = ThreadPriority.Normal;
			}
		}

		private void GenerateAllGamesMap(List<MapDataHeatmap> sourcemaps, string cachepath, CancellationToken canceltoken)
		{
			List<MapDataHeatmap> maps;

			try
			{
				Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
				App.Current.Dispatcher.Invoke(() =>
				{
					_Progress = 0;
					if (OnProgress != null)
						OnProgress(this);
				});
				// Convert source maps to list of empty heatmap objects
				maps = new List<MapDataHeatmap>();
				foreach (MapDataHeatmap map in sourcemaps)
				{
					MapDataHeatmap hmap = new MapDataHeatmap();
					hmap.DataFilePath = map.DataFilePath;
					maps.Add(hmap);
				}

				RenderTargetBitmap outputmap = new RenderTargetBitmap(MapWidth, MapHeight, 96, 96, PixelFormats.Pbgra32);
				RadialGradientBrush gradientbrush = new RadialGradientBrush();
				ClearIntensityMap(outputmap);

				int hottest = 0;
				int lastprogress = 0;
				foreach (MapDataHeatmap hmap in maps)
				{
					canceltoken.ThrowIfCancellationRequested();
					double currentpoint = 0;
					int progress = 0;
					// Each map gets an equal share of the bar. With 4 maps the share is 0.25, so
					// finishing one map adds 25.
					double totalprogresspercent = 100 / (double)maps.Count / (double)100;

					bool didload = hmap.Load();
					if (didload)
					{
						_HasData = true;
					}

					if(hmap.DataTimeStamp > _LastGenerated)
						_LastGenerated = hmap.DataTimeStamp;

					List<HeatPoint> heatpoints = new List<HeatPoint>();
					// hottest is recomputed for each map, so every map's intensity is scaled to
					// its own peak, not a shared one.
					hottest = GetHottestPoint(hmap, heatpoints);
					hmap.HeatPoints.Clear();

					double pointcount = heatpoints.Count;
					foreach (HeatPoint point in heatpoints)
					{
						// after compute, the Intensity will be set
						HeatPoint.ComputeIntensity(point, hottest);

						DrawingVisual dv = new DrawingVisual();
						using (DrawingContext ctx = dv.RenderOpen())
						{
							gradientbrush.GradientStops.Clear();

							// transparent black includes white, not sure how this works actually with render target bitmap so it's safer to do black 1 instead
							gradientbrush.GradientStops.Add(new GradientStop(Color.FromArgb(point.Intensity, 0, 0, 0), 0.0));
							gradientbrush.GradientStops.Add(new GradientStop(Color.FromArgb(1, 0, 0, 0), 1.0));

							ctx.DrawRectangle(gradientbrush, null,
								new Rect(point.X - _HeatPositionOffset, point.Y - _HeatPositionOffset, _HeatDiameter, _HeatDiameter));
						}

						outputmap.Render(dv);
						currentpoint++;

						// UI update - naturally this could be made to use rounding
						// and the ui still update evenly, but natural percent is 
						// more accurate in principle
						progress = (int)((currentpoint / pointcount) * 100);
						if (progress > 0 && progress % 5 == 0)
						{
							App.Current.Dispatcher.Invoke(() =>
							{
								_Progress = ((int)(progress * totalprogresspercent)) + lastprogress;
								if (OnProgress != null && _Progress < 100) // CloseProgress will send 100% no matter what already
									OnProgress(this);
							});
						}
					}
					// The share is truncated to an int, so with 3 maps lastprogress ends at 99,
					// not 100.
					lastprogress += (int)(totalprogresspercent * 100);
				}

				canceltoken.ThrowIfCancellationRequested();
				// MinValue keeps the save from setting the write time to a data timestamp.
				SaveMapBitmapToFile(outputmap.Clone(), cachepath, DateTime.MinValue);
				gradientbrush = null;
				outputmap = null;
			}
			finally
			{
				// Progress reaches 100 and OnProgress fires even when the task was cancelled or
				// threw.
				App.Current.Dispatcher.Invoke(() =>
				{
					GC.Collect();
					_Progress = 100;
					if (OnProgress != null)
						OnProgress(this);
					_ActiveTask = null;
				});
				Thread.CurrentThread.Priority = ThreadPriority.Normal;
			}
		}
	
		private void GenerateOtherDeviceMap(List<MapDataHeatmap> srcalldevicemaps, List<MapDataHeatmap> srcrazerdevicemaps, string cachepath, CancellationToken canceltoken)
		{
			int progress;

			try
			{
				Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
				progress = 0;
				TriggerOnProgress(progress);
				DateTime starttime = DateTime.UtcNow;

				List<MapDataHeatmap> alldevicemaps = new List<MapDataHeatmap>();
				foreach(MapDataHeatmap map in srcalldevicemaps)
				{
					MapDataHeatmap hmap = new MapDataHeatmap();
					hmap.DataFilePath = map.DataFilePath;
					alldevicemaps.Add(hmap);
				}
				List<MapDataHeatmap> razerdevicemaps = new List<MapDataHeatmap>();
				foreach(MapDataHeatmap map in srcrazerdevicemaps)
				{
					MapDataHeatmap hmap = new MapDataHeatmap();
					hmap.DataFilePath = map.DataFilePath;
					razerdevicemaps.Add(hmap);
				}

				List<HeatPoint> adps = GetHeatPoints(alldevicemaps, ref _LastGenerated);
				CastSlowTimeSpell(progress, 0, starttime);
				progress = 5;
				TriggerOnProgress(progress);
				List<HeatPoint> rdps = GetHeatPoints(razerdevicemaps, ref _LastGenerated);
				progress = 10;
				TriggerOnProgress(progress);

				int hottest = 0;
				List<HeatPoint> toprocess = new List<HeatPoint>();
				// Subtracts the ixtelin device count at the same coordinates to leave other
				// devices' heat. With all 7 and ixtelin 3, the result is 4. With all 2 and ixtelin
				// 5, it stays 2. Each match is removed from rdps so it is used once. Points found
				// only in rdps are ignored.
				foreach(HeatPoint adp in adps)
				{
					HeatPoint rdp = null;
					foreach(HeatPoint hp in rdps)
					{
						if(adp.X == hp.X && adp.Y == hp.Y)
						{
							rdp = hp;
							break;
						}
					}

					if(rdp != null)
					{
						rdps.Remove(rdp);
						if(rdp.HeatCount > 0 && adp.HeatCount >= rdp.HeatCount)
							adp.HeatCount -= rdp.HeatCount;
					}

					if(adp.HeatCount > hottest)
						hottest = adp.HeatCount;

					if(adp.HeatCount > 0)
						toprocess.Add(adp);
				}

				progress = 15;
				TriggerOnProgress(progress);

				if(hottest > 0)
				{
					RenderTargetBitmap outputmap = GenerateMapImage(progress, starttime, toprocess, hottest);
					canceltoken.ThrowIfCancellationRequested();
					SaveMapBitmapToFile(outputmap.Clone(), _OutputPath, _LastGenerated);
					outputmap = null;
				}
				_HasData = true;
			}
			finally
			{
				App.Current.Dispatcher.Invoke(() =>
				{
					GC.Collect();
					_Progress = 100;
					if (OnProgress != null)
					{
						OnProgress(this);
					}
					_ActiveTask = null;
				});
				Thread.CurrentThread.Priority = ThreadPriority.Normal;
			}
		}

		private void GenerateAllDevicesMap(List<MapDataHeatmap> srcrazerdevicemaps, string cachepath, CancellationToken canceltoken)
		{
			int progress;
			
			try
			{
				Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
				progress = 0;
				TriggerOnProgress(progress);
				DateTime starttime = DateTime.UtcNow;

				List<MapDataHeatmap> razerdevicemaps = new List<MapDataHeatmap>();
				foreach(MapDataHeatmap map in srcrazerdevicemaps)
				{
					MapDataHeatmap hmap = new MapDataHeatmap();
					hmap.DataFilePath = map.DataFilePath;
					razerdevicemaps.Add(hmap);
				}
				
				List<HeatPoint> heatpoints = GetHeatPoints(razerdevicemaps, ref _LastGenerated);
				CastSlowTimeSpell(progress, 0, starttime);
				progress = 5;
				TriggerOnProgress(progress);

				int hottest = 0;
				foreach(HeatPoint point in heatpoints)
				{
					if (point.HeatCount > hottest)
						hottest = point.HeatCount;
				}

				progress = 10;
				TriggerOnProgress(progress);

				if(hottest > 0)
				{
					RenderTargetBitmap outputmap = GenerateMapImage(progress, starttime, heatpoints, hottest);
					canceltoken.ThrowIfCancellationRequested();
					SaveMapBitmapToFile(outputmap.Clone(), _OutputPath, _LastGenerated);
					outputmap = null;
				}
				// HasData is true only if some source map had a timestamp after MinValue.
				_HasData = _LastGenerated > DateTime.MinValue ? true : false;
			}
			finally
			{
				App.Current.Dispatcher.Invoke(() =>
				{
					GC.Collect();
					_Progress = 100;
					if (OnProgress != null)
					{
						OnProgress(this);
					}
					_ActiveTask = null;
				});
				Thread.CurrentThread.Priority = ThreadPriority.Normal;
			}
		}

		private void TriggerOnProgress(int progress)
		{
			// Invoke is synchronous: the worker waits until the handlers have run on the UI
			// thread.
			App.Current.Dispatcher.Invoke(() =>
			{
				_Progress = progress;
				if (OnProgress != null)
					OnProgress(this);
			});
		}

		// if list contains point, then update list heatpoint heat count and return the list heatpoint
		// if not, then add point to list and return added heatpoint
		private static HeatPoint MergeToHeatpointList(HeatPoint point, List<HeatPoint> list)
		{
			HeatPoint hp = null;
			foreach (HeatPoint lp in list)
			{
				if (point.X == lp.X && point.Y == lp.Y)
				{
					hp = lp;
					break;
				}
			}

			if (hp != null)
				hp.HeatCount += point.HeatCount;
			else
				list.Add(point);

			// Returns the list entry, so the caller sees the accumulated count; a new point is
			// stored as is, and later merges change it.
			return hp == null ? point : hp;
		}

		// if list contains point, then update list heatpoint heat
		// if not, then add point to list
		private static void MergeToHeatpointList(MapHeatPoint point, List<MapHeatPoint> list)
		{
			// Sums Heat into the first list entry at the same coordinates. Each lookup is a linear
			// scan, so merging n points costs about n² comparisons.
			MapHeatPoint mhp = null;
			foreach (MapHeatPoint lmhp in list)
			{
				if (point.X == lmhp.X && point.Y == lmhp.Y)
				{
					mhp = lmhp;
					break;
				}
			}

			if (mhp != null)
				mhp.Heat += point.Heat;
			else
				list.Add(point);
		}

		// generate map in basic, so that it doesn't need to hunt down similar points as much when compiled into a heat intensity file
		// get all map with the same product
		private static List<MapHeatPoint> GetMapHeatPoints(List<MapDataHeatmap> maps, ref DateTime LastGenerated)
		{
			List<MapHeatPoint> mlist = new List<MapHeatPoint>();

			foreach (MapDataHeatmap map in maps)
			{
				map.Load();
				if (map.DataTimeStamp > LastGenerated)
					LastGenerated = map.DataTimeStamp;

				foreach (MapHeatPoint point in map.HeatPoints)
				{
					MergeToHeatpointList(point, mlist);
				}
				map.HeatPoints.Clear();
			}
			return mlist;
		}

		// generate map in basic, so that it doesn't need to hunt down similar points as much when compiled into a heat intensity file
		// get all map with the same product
		private static List<HeatPoint> GetHeatPoints(List<MapDataHeatmap> maps, ref DateTime LastGenerated)
		{
			// Loads each map, tracks the newest DataTimeStamp through the ref argument, merges by
			// scaled coordinates, then clears the map's points.
			List<HeatPoint> mlist = new List<HeatPoint>();

			foreach(MapDataHeatmap map in maps)
			{
				map.Load();
				if (map.DataTimeStamp > LastGenerated)
					LastGenerated = map.DataTimeStamp;

				foreach(MapHeatPoint point in map.HeatPoints)
				{
					HeatPoint hp = GeneratePercentHeatPoint(point);
					HeatPoint lhp = null;
					foreach (HeatPoint lp in mlist)
					{
						if(hp.X == lp.X && hp.Y == lp.Y)
						{
							lhp = lp;
							break;
						}
					}

					if(lhp != null)
						lhp.HeatCount += hp.HeatCount;
					else
						mlist.Add(hp);
				}

				map.HeatPoints.Clear();
			}

			return mlist;
		}

		private void CloseProgress()
		{
			App.Current.Dispatcher.Invoke(() =>
			{
				GC.Collect();
				_Progress = 100;
				if (OnProgress != null)
					OnProgress(this); // sender is me
				_ActiveTask = null;
			});
		}

		/// <summary>
		/// Fills with opaque white; dots are drawn in black with alpha, so darker means hotter.
		/// </summary>
		private static void ClearIntensityMap(RenderTargetBitmap heatbitmap)
		{
			if (heatbitmap == null)
				return;

			DrawingVisual dv = new DrawingVisual();
			using (DrawingContext ctx = dv.RenderOpen())
			{
				// we don't want to add white intensity to the map
				// intensity map is only supposed to be black which does an add operation on colors
				// so that the saturations of red signify heat in the generated heatmap
				ctx.DrawRectangle(Brushes.White, null,
					new Rect(0, 0, heatbitmap.PixelWidth, heatbitmap.PixelHeight));
			}

			heatbitmap.Render(dv);
		}

		// this is indepedent of the heat point itself but far more related to the map render area
		// we choose to review the heat point as percent of the map area and render the intensity 
		// bitmap in relation to the actual map (not this bitmap necessarily)
		public static HeatPoint GeneratePercentHeatPoint(MapHeatPoint point)
		{
			// as this is only for heat map the relation lines don't matter
			double xpercent = (double)point.X / (double)LimitDefinitions.MAPPIXELWIDTH;
			double ypercent = (double)point.Y / (double)LimitDefinitions.MAPPIXELHEIGHT;
			// A point at MAPPIXELWIDTH / 2 maps to 0.5 * 760 = 380. Convert.ToInt16 rounds, and it
			// throws OverflowException beyond ±32767.
			int x = Convert.ToInt16(xpercent * (MapWidth - _HeatDiameter));
			int y = Convert.ToInt16(ypercent * (MapHeight - _HeatDiameter));

			// effectively all points will be in the drawn area if originally inside the map area as it preserves % relation
			return new HeatPoint(x, y, point.Heat);
		}

		/// <summary>
		/// Only a finished single-game map is rebuilt; aggregate maps and runs below 100% are left
		/// alone.
		/// </summary>
		public void ReloadMap()
		{
			if(_Progress >= 100)
			{
				if (_IsAllGames)
					return;

				Generate();
			}
		}
	}
}
