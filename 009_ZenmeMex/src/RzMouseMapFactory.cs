using System.Collections.Generic;
using System;
using Ixtelin.DataTracking.FrontEnd;
using Ixtelin.DataTracking.Common;

namespace ZenmeMex
{
    /// <summary>
    /// Keeps one generator per game map plus one all-games generator per history span, and reuses
    /// them. Only the most recently requested generator is active, and only the active one has its
    /// progress forwarded through OnProgress.
    /// </summary>
    public class RzMouseMapFactory : RzMapFactoryBase
    {
        private List<RzMouseMapGenerator> _MapGenerators = new List<RzMouseMapGenerator>();
        private RzMouseMapGenerator _AllGamesGeneratorToday;
        private RzMouseMapGenerator _AllGamesGeneratorThisWeek;
        private RzMouseMapGenerator _AllGamesGeneratorLastSession;
        private RzMouseMapGenerator _AllGamesGeneratorAllTime;
        public event GenerateMouseMapProgressDelegate OnProgress;


        /// <summary>
        /// Given a map , spawn the right map generator for it using
        /// the type of map and game id
        /// </summary>
        /// <param name="map"></param>
        /// <param name="gi"></param>
        /// <returns></returns>
        public RzMouseMapGenerator GetGenerator(MapDataMouse map,GameItem gi)
        {
            RzMouseMapGenerator generator = null;
            // This runs before the null check, so GetGenerator(null) leaves no generator active.
            DeactivateAllGenerators();

            if (map == null)
            {
                return null;
            }
            foreach (RzMouseMapGenerator g in _MapGenerators)
            {
                // Maps are matched by reference, so an equal but distinct map instance gets a new
                // generator.
                if (g.Map == map)
                {
                    generator = g;
                }
            }
            if (generator == null)
            {
                generator = new RzMouseMapGenerator();
                generator.GameDbItem = _Host.GameDbFactory.GetDbItem(gi);
                generator.IgnoreGameDb = gi.IsUsingCustomBackground;
                generator.OnProgress += OnProgressHandler; // forwarding
                _MapGenerators.Add(generator);

            
                // A generator is generated only here, when it is first created. Cached generators
                // are returned as they are, and ScanForDirtyMaps regenerates them when their map
                // changes.
                generator.Map = map;
                generator.Generate();
            }
            // This is set after Generate, so any progress a new generator raises before this line
            // is dropped by OnProgressHandler.
            generator.IsActive = true;
            return generator;
        }

        public RzMouseMapGenerator GetAllGamesGenerator(HistoryTypes history)
        {
            RzMouseMapGenerator generator = null;
            // get the proper file to generate
            string path;
            switch (history)
            {
                case HistoryTypes.Today:
                    path = _TheManager.AllGamesMouseMapCachePath_Today;
                    break;
                case HistoryTypes.ThisWeek:
                    path = _TheManager.AllGamesMouseMapCachePath_ThisWeek;
                    break;
                case HistoryTypes.LastSession:
                    path = _TheManager.AllGamesMouseMapCachePath_LastSession;
                    break;
                case HistoryTypes.AllTime:
                    path = _TheManager.AllGamesMouseMapCachePath_AllTime;
                    break;
                default:
                    path = _TheManager.AllGamesMouseMapCachePath_LastSession;  // default to last session
                    break;
            }

            DeactivateAllGenerators();

            if (history == HistoryTypes.AllTime)
            {
                if (_AllGamesGeneratorAllTime == null)
                {
                    _AllGamesGeneratorAllTime = new RzMouseMapGenerator();
                    _AllGamesGeneratorAllTime.OnProgress += OnProgressHandler;  // forwarding
                    // A generator created while _TheManager is null is still cached, so later
                    // calls return it without generating.
                    if (_TheManager != null)
                    {
                        _AllGamesGeneratorAllTime.GenerateAllGames(_TheManager.GetMouseMaps(history), path);
                    }
                }
                // Later calls return the cached instance without regenerating; ReloadAllGames and
                // ScanForDirtyMaps rebuild it.
                generator = _AllGamesGeneratorAllTime;
            }
            else if (history == HistoryTypes.LastSession)
            {
                if (_AllGamesGeneratorLastSession == null)
                {
                    _AllGamesGeneratorLastSession = new RzMouseMapGenerator();
                    _AllGamesGeneratorLastSession.OnProgress += OnProgressHandler;  // forwarding
                    if (_TheManager != null)
                    {
                        _AllGamesGeneratorLastSession.GenerateAllGames(_TheManager.GetMouseMaps(history), path);
                    }
                }
                generator = _AllGamesGeneratorLastSession;
            }
            else if (history == HistoryTypes.ThisWeek)
            {
                if (_AllGamesGeneratorThisWeek == null)
                {
                    _AllGamesGeneratorThisWeek = new RzMouseMapGenerator();
                    _AllGamesGeneratorThisWeek.OnProgress += OnProgressHandler;  // forwarding
                    if (_TheManager != null)
                    {
                        _AllGamesGeneratorThisWeek.GenerateAllGames(_TheManager.GetMouseMaps(history), path);
                    }
                }
                generator = _AllGamesGeneratorThisWeek;
            }
            else
            {
                if (_AllGamesGeneratorToday == null)
                {
                    _AllGamesGeneratorToday = new RzMouseMapGenerator();
                    _AllGamesGeneratorToday.OnProgress += OnProgressHandler;  // forwarding
                    if (_TheManager != null)
                    {
                        _AllGamesGeneratorToday.GenerateAllGames(_TheManager.GetMouseMaps(history), path);
                    }
                }
                generator = _AllGamesGeneratorToday;
            }
            generator.IsActive = true;
            return generator;
        }

        /// <summary>
        /// Called before a generator is activated, which keeps at most one generator active at a
        /// time.
        /// </summary>
        private void DeactivateAllGenerators()
        {
            if (_AllGamesGeneratorToday != null)
            {
                _AllGamesGeneratorToday.IsActive = false;
            }
            if (_AllGamesGeneratorThisWeek != null)
            {
                _AllGamesGeneratorThisWeek.IsActive = false;
            }
            if (_AllGamesGeneratorLastSession != null)
            {
                _AllGamesGeneratorLastSession.IsActive = false;
            }
            if (_AllGamesGeneratorAllTime != null)
            {
                _AllGamesGeneratorAllTime.IsActive = false;
            }
            foreach (RzMouseMapGenerator g in _MapGenerators)
            {
                g.IsActive = false;
            }
        }


        /// <summary>
        /// Wrap in this fashion to avoid delegate accumulation problem
        /// </summary>
        /// <param name="sender"></param>
        private void OnProgressHandler(RzMouseMapGenerator sender)
        {
            // Each generator subscribes to this handler once, when it is created. Listeners attach
            // to the factory's single event, and the IsActive check silences every generator
            // except the one last requested.
            if (OnProgress != null && sender.IsActive)
            {
                OnProgress(sender);
            }
        }


        /// <summary>
        /// Forces a recalculation of the image for all - games map
        /// </summary>
        /// <param name="history"></param>
        public void ReloadAllGames(HistoryTypes history)
        {
            RzMouseMapGenerator generator = GetAllGamesGenerator(history);   // this function knows what file to recreate based on the history time span
            // A reload is ignored while the previous pass is still below 100. Calling
            // GetAllGamesGenerator also makes this generator the active one and, on first use,
            // starts its initial pass.
            if (generator.Progress >= 100)
            {
                string path;
                switch (history)
                {
                    case HistoryTypes.Today:
                        path = _TheManager.AllGamesMouseMapCachePath_Today;
                        break;
                    case HistoryTypes.ThisWeek:
                        path = _TheManager.AllGamesMouseMapCachePath_ThisWeek;
                        break;
                    case HistoryTypes.LastSession:
                        path = _TheManager.AllGamesMouseMapCachePath_LastSession;
                        break;
                    case HistoryTypes.AllTime:
                        path = _TheManager.AllGamesMouseMapCachePath_AllTime;
                        break;
                    default:
                        path = _TheManager.AllGamesMouseMapCachePath_LastSession;  // default to last session
                        break;
                }

                generator.GenerateAllGames(_TheManager.GetMouseMaps(history), path);
            }
        }
        public void ScanForDirtyMaps()
        {
            bool reloadAllGames = false;
            foreach (RzMouseMapGenerator g in _MapGenerators)
            {
                if (g.IsMapDirty())
                {
                    // The running pass is cancelled before regenerating, so two passes never
                    // overlap on the same generator.
                    g.Cancel();
                    g.Generate();
                    reloadAllGames = true;
                }
            }
            // Any dirty game map triggers a rebuild of every all-games span that has already been
            // created. Spans never requested stay null.
            if (reloadAllGames)
            {
                if (_AllGamesGeneratorToday != null)
                {
                    string path;
                    _AllGamesGeneratorToday.Cancel();
                    path = _TheManager.AllGamesMouseMapCachePath_Today;
                    _AllGamesGeneratorToday.GenerateAllGames(_TheManager.GetMouseMaps(HistoryTypes.Today), path);
                }
                if (_AllGamesGeneratorThisWeek != null)
                {
                    string path;
                    _AllGamesGeneratorThisWeek.Cancel();
                    path = _TheManager.AllGamesMouseMapCachePath_ThisWeek;
                    _AllGamesGeneratorThisWeek.GenerateAllGames(_TheManager.GetMouseMaps(HistoryTypes.ThisWeek), path);
                }
                if (_AllGamesGeneratorLastSession != null)
                {
                    string path;
                    _AllGamesGeneratorLastSession.Cancel();
                    path = _TheManager.AllGamesMouseMapCachePath_LastSession;
                    _AllGamesGeneratorLastSession.GenerateAllGames(_TheManager.GetMouseMaps(HistoryTypes.LastSession), path);
                }
                if (_AllGamesGeneratorAllTime != null)
                {
                    string path;
                    _AllGamesGeneratorAllTime.Cancel();
                    path = _TheManager.AllGamesMouseMapCachePath_AllTime;
                    _AllGamesGeneratorAllTime.GenerateAllGames(_TheManager.GetMouseMaps(HistoryTypes.AllTime), path);
                }
            }
        }
        /// <summary>
        /// This only cancels work. Generators stay cached and keep their IsActive flags.
        /// </summary>
        public void CancelAllProcessing()
        {
            if (_AllGamesGeneratorToday != null)
            {
                _AllGamesGeneratorToday.Cancel();
            }
            if (_AllGamesGeneratorThisWeek != null)
            {
                _AllGamesGeneratorThisWeek.Cancel();
            }
            if (_AllGamesGeneratorLastSession != null)
            {
                _AllGamesGeneratorLastSession.Cancel();
            }
            if (_AllGamesGeneratorAllTime != null)
            {
                _AllGamesGeneratorAllTime.Cancel();
            }
            foreach (RzMouseMapGenerator g in _MapGenerators)
            {
                g.Cancel();
            }
        }
    }
}
