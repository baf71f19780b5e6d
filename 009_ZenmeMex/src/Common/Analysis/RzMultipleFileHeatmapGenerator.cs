/*
 * Keeps one RzHeatmapGenerator per HistoryTypes value, each created the first time GetGenerator
 * asks for it. Deactivate and Cancel act on every generator created so far, so callers can stop
 * all history types at once.
 */
using System.Collections.Generic;
using Ixtelin.DataTracking.Common;

namespace ZenmeMex
{
    public class RzMultipleFileHeatmapGenerator
    {
        /// <summary>
        /// A list of individual heatmaps, 1 for each history type.
        /// </summary>
        private Dictionary<HistoryTypes, RzHeatmapGenerator> _Generators = new Dictionary<HistoryTypes, RzHeatmapGenerator>();
        public Dictionary<HistoryTypes, RzHeatmapGenerator> Generators
        {
            get { return _Generators; }
        }

        /// <summary>
        /// Returns the stored generator for this history type, or creates, stores and returns a new
        /// one, so repeated calls with the same key share one instance.
        /// </summary>
        public RzHeatmapGenerator GetGenerator(HistoryTypes history)
        {
            RzHeatmapGenerator heatmap = null;

            if (_Generators.ContainsKey(history))
            {
                heatmap = _Generators[history];
            }

            if (heatmap == null)
            {
                heatmap = new RzHeatmapGenerator();
                _Generators.Add(history, heatmap);
            }

            return heatmap;
        }

        public void Deactivate()
        {
            foreach (RzHeatmapGenerator gen in _Generators.Values)
            {
                gen.IsActive = false;
            }
        }
        public void Cancel()
        {
            foreach (RzHeatmapGenerator gen in _Generators.Values)
            {
                gen.Cancel();
            }
        }
    }
}
