/*
 * Keeps heatmap generators in memory for four kinds of request (one game on one device, one game
 * on all devices, one game on other devices, and all games on one device) and makes the requested
 * one the single active generator. Each Get method first deactivates every cached generator, then
 * finds or creates the requested one. It starts generation only when that generator has not
 * started yet, and then marks it active. Generators report progress through OnProgressHandler,
 * which passes it to OnProgress only for the active generator, so maps still building in the
 * background stay silent.
 */
using System;
using System.Collections.Generic;

using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.FrontEnd;

namespace ZenmeMex
{
    public class RzHeatmapFactory : RzMapFactoryBase
    {
        /// <summary>
        /// Raised with the generator that reported progress; OnProgressHandler filters it so only
        /// the currently active generator reaches subscribers.
        /// </summary>
        public event GenerateHeatmapProgressDelegate OnProgress;

        /// <summary>
        /// All-games groups keyed by device; each group hands out one generator per history type
        /// through GetGenerator.
        /// </summary>
        Dictionary<DeviceDescriptor, RzMultipleFileHeatmapGenerator> _AllGamesGenerators = new Dictionary<DeviceDescriptor, RzMultipleFileHeatmapGenerator>();
        /// <summary>
        /// All-devices groups keyed by game; entries are added on first request and kept.
        /// </summary>
        Dictionary<GameItem, RzMultipleFileHeatmapGenerator> _AllDevicesGenerators = new Dictionary<GameItem, RzMultipleFileHeatmapGenerator>();
        Dictionary<GameItem, RzMultipleFileHeatmapGenerator> _OtherDevicesGenerators = new Dictionary<GameItem, RzMultipleFileHeatmapGenerator>();
        /// <summary>
        /// Single game/device generators, found again by comparing their Map with the heatmap the
        /// manager returns; entries are only ever added here.
        /// </summary>
        List<RzHeatmapGenerator> _MapGenerators = new List<RzHeatmapGenerator>();

        /// <summary>
        /// Retrieve/generates the heatmap for specific game/device pair.
        /// Only 1 is active at any given time. Switching to a new one will hide the previous.
        /// </summary>
        public RzHeatmapGenerator GetSingleGameGenerator(GameItem gi, DeviceDescriptor dd, HistoryTypes history)
        {
            // When the manager has no heatmap for this game, device and history, the method
            // returns null before deactivating anything, so whichever map was active stays active.
            MapDataHeatmap mdh = _Host.TheManager.GetHeatmap(gi, dd, history);

            if (mdh == null)
                return null;

            RzHeatmapGenerator result = null;

            // Deactivating before the lookup means the generator returned below is the only one
            // left active.
            DeactivateAllGenerators();

            if (mdh != null)
            {
                // Compares each generator's Map with the manager's heatmap using ==; if more than
                // one matched, the last one in the list would win.
                foreach (RzHeatmapGenerator mg in _MapGenerators)
                {
                    if (mg.Map == mdh)
                        result = mg;
                }
            }


            // First request for this heatmap: the generator is configured, subscribed and stored,
            // then Map is assigned just before Generate starts.
            if (result == null)
            {
                result = new RzHeatmapGenerator();
                result.GameDbItem = _Host.GameDbFactory.GetDbItem(gi);
                // Games that use a custom background have their game database entry ignored.
                result.IgnoreGameDb = gi.IsUsingCustomBackground;
                result.OnProgress += new GenerateHeatmapProgressDelegate(OnProgressHandler);

                _MapGenerators.Add(result);
                result.Map = mdh;
                result.Generate();
            }

            // Marked active only after Generate is called; progress reported while IsActive is
            // still false is not forwarded by OnProgressHandler.
            result.IsActive = true;

            return result;
        }

        /// <summary>
        /// Returns the generator for one game's other-devices heatmap for the given history,
        /// creating the per-game group the first time that game is requested.
        /// </summary>
        public RzHeatmapGenerator GetOtherDeviceGenerator(GameItem gi, HistoryTypes history)
        {
            RzHeatmapGenerator result = null;
            RzMultipleFileHeatmapGenerator group = null;

            DeactivateAllGenerators();

            if (_OtherDevicesGenerators.ContainsKey(gi))
            {
                group = _OtherDevicesGenerators[gi];
                result = group.GetGenerator(history);
            }
            else
            {
                group = new RzMultipleFileHeatmapGenerator();
                _OtherDevicesGenerators.Add(gi, group);
                result = group.GetGenerator(history);
            }

            // A negative Progress is taken to mean generation has not started, so a generator
            // returned a second time is neither resubscribed nor restarted.
            if (result.Progress < 0)
            {
                result.OnProgress += new GenerateHeatmapProgressDelegate(OnProgressHandler);

                string fp = "";
                // The all-games item reads its cache path from the all-games location under the
                // other-devices descriptor, and a concrete game uses its own other-devices path.
                if (gi.IsAllGames)
                {
                    fp = _TheManager.GetAllGamesHeatmapCachePath(DeviceDescriptor.GetOtherDevicesDescriptor(), history);
                }
                else
                {
                    fp = _TheManager.GetOtherDevicesHeatmapCachePath(gi, history);
                }

                // Both the full device set and the Ixtelin-only set are passed to the generator.
                List<MapDataHeatmap> allDevices = _TheManager.GetHeatmapsAllDevicesOnly(gi, history);
                List<MapDataHeatmap> ixtelinDevices = _TheManager.GetHeatmapsIxtelinDevicesOnly(gi, history);

                result.GenerateOtherDevices(allDevices, ixtelinDevices, fp);
            }

            result.IsActive = true;

            return result;
        }

        /// <summary>
        /// Returns the generator for one game's heatmap across all devices for the given history,
        /// creating the per-game group on first use.
        /// </summary>
        public RzHeatmapGenerator GetAllDevicesGenerator(GameItem gi, HistoryTypes history)
        {
            RzHeatmapGenerator result = null;
            RzMultipleFileHeatmapGenerator group = null;

            DeactivateAllGenerators();

            if (_AllDevicesGenerators.ContainsKey(gi))
            {
                group = _AllDevicesGenerators[gi];
                result = group.GetGenerator(history);
            }
            else
            {
                group = new RzMultipleFileHeatmapGenerator();
                _AllDevicesGenerators.Add(gi, group);
                result = group.GetGenerator(history);
            }

            if (result.Progress < 0)
            {
                result.OnProgress += new GenerateHeatmapProgressDelegate(OnProgressHandler);

                string fp = "";
                if (gi.IsAllGames)
                {
                    // The all-games item uses the all-games cache path under the all-devices
                    // descriptor.
                    fp = _TheManager.GetAllGamesHeatmapCachePath(DeviceDescriptor.GetAllDevicesDescriptor(), history);
                }
                else
                {
                    fp = _TheManager.GetAllDevicesHeatmapCachePath(gi, history);
                }

                // Only the Ixtelin-device heatmaps are passed for the all-devices map.
                List<MapDataHeatmap> ixtelinDevices = _TheManager.GetHeatmapsIxtelinDevicesOnly(gi, history);

                result.GenerateAllDevices(ixtelinDevices, fp);
            }

            result.IsActive = true;

            return result;
        }

        /// <summary>
        /// Returns the generator for every game on one device; the cache path is computed up front
        /// from the device and history.
        /// </summary>
        public RzHeatmapGenerator GetAllGamesGenerator(DeviceDescriptor dd, HistoryTypes history)
        {
            RzHeatmapGenerator result = null;
            string fp = _TheManager.GetAllGamesHeatmapCachePath(dd, history);

            DeactivateAllGenerators();

            RzMultipleFileHeatmapGenerator group = null;
            if (_AllGamesGenerators.ContainsKey(dd))
            {
                group = _AllGamesGenerators[dd];
                result = group.GetGenerator(history);
            }
            else
            {
                group = new RzMultipleFileHeatmapGenerator();
                _AllGamesGenerators.Add(dd, group);
                result = group.GetGenerator(history);
            }

            if (result.Progress < 0)
            {
                result.OnProgress += new GenerateHeatmapProgressDelegate(OnProgressHandler);
                // The manager's heatmaps for this device and history are combined and cached at
                // fp.
                result.GenerateAllGames(_TheManager.GetHeatmaps(dd, history), fp);
            }

            result.IsActive = true;

            return result;
        }

        /// <summary>
        /// Calls Deactivate on every group in all three dictionaries and clears IsActive on every
        /// single-map generator.
        /// </summary>
        private void DeactivateAllGenerators()
        {
            foreach (RzMultipleFileHeatmapGenerator g in _AllGamesGenerators.Values)
            {
                g.Deactivate();
            }

            foreach (RzMultipleFileHeatmapGenerator g in _AllDevicesGenerators.Values)
            {
                g.Deactivate();
            }

            foreach (RzMultipleFileHeatmapGenerator g in _OtherDevicesGenerators.Values)
            {
                g.Deactivate();
            }

            foreach (RzHeatmapGenerator g in _MapGenerators)
            {
                g.IsActive = false;
            }
        }

        private void OnProgressHandler(RzHeatmapGenerator sender)
        {
            // Only forwards when someone has subscribed and the sender is active; progress from
            // every other generator is dropped.
            if (OnProgress != null)
            {
                if (sender.IsActive)
                {
                    OnProgress(sender);
                }
            }
        }

        /// <summary>
        /// Checks only single-map generators; each dirty one is cancelled and regenerated, whether
        /// it is active or not.
        /// </summary>
        public void ScanForDirtyMaps()
        {
            foreach (RzHeatmapGenerator gen in _MapGenerators)
            {
                if (gen.IsMapDirty())
                {
                    gen.Cancel();
                    gen.Generate();
                }
            }
        }

        /// <summary>
        /// Cancels every all-games group and every single-map generator.
        /// </summary>
        public void CancelAllProcessing()
        {
            foreach (RzMultipleFileHeatmapGenerator mfg in _AllGamesGenerators.Values)
            {
                mfg.Cancel();
            }

            foreach (RzHeatmapGenerator gen in _MapGenerators)
            {
                gen.Cancel();
            }
        }
    }
}
