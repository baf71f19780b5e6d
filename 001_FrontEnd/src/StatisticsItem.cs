/*
 * Holds one device's descriptor and its per-game statistics, with lookups by game display name and
 * checks for which kinds of data the device offers.
 */
using System.Collections.Generic;
using Ixtelin.DataTracking.Common;

namespace Ixtelin.DataTracking.FrontEnd
{
    public class StatisticsItem
    {
      /// <summary>
      /// Lists nine periods from last session to all time; the all-games variant below drops
      /// LastSession and keeps the other eight.
      /// </summary>
      static public HistoryTypes[] SUPPORTEDHISTORY = new HistoryTypes[] { HistoryTypes.LastSession, HistoryTypes.Today, HistoryTypes.Yesterday, HistoryTypes.ThisWeek, HistoryTypes.ThisMonth, HistoryTypes.Last3Months, HistoryTypes.Last6Months, HistoryTypes.ThisYear, HistoryTypes.AllTime };

      static public HistoryTypes[] SUPPORTEDHISTORY_ALLGAMES = new HistoryTypes[] { HistoryTypes.Today, HistoryTypes.Yesterday, HistoryTypes.ThisWeek, HistoryTypes.ThisMonth, HistoryTypes.Last3Months, HistoryTypes.Last6Months, HistoryTypes.ThisYear, HistoryTypes.AllTime };

        DeviceDescriptor _Descriptor;
        List<GameStats> _StatsPerGame = new List<GameStats>();

        public StatisticsItem()
        {
        }

        ~StatisticsItem()
        {
        }

        public DeviceDescriptor Descriptor
        {
            get { return _Descriptor; }
            set { _Descriptor = value; }
        }

        public List<GameStats> StatsPerGame
        {
          get { return _StatsPerGame; }
          set { _StatsPerGame = value; }
        }

        /// <summary>
        /// Game names match case-insensitively, and the first match wins, the same rule
        /// GetStatistics uses.
        /// </summary>
        public bool HasGame(string gamename)
        {
          foreach (var item in _StatsPerGame)
          {
            if (string.Compare(item.Game.DisplayName, gamename, true) == 0)
              return true;
          }
          return false;
        }

        /// <summary>
        /// Both the heat map check and the mouse map check return false for every device, whatever
        /// its type.
        /// </summary>
        public bool HasHeatMap()
        {
          return false;
        }

        public bool HasMouseMap()
        {
          return false;
        }

        public bool HasKeys()
        {
          // Descriptor must be set before this is called, because its DeviceType is read directly.
          if (RzDeviceType.Keyboard == _Descriptor.DeviceType || RzDeviceType.CustomKeyboard == _Descriptor.DeviceType) //2 is custom keyboard
            return true;
          return false;
        }

        public GameStats GetStatistics(string gamename)
        {
          foreach (var item in _StatsPerGame)
          {
            if (string.Compare(item.Game.DisplayName, gamename, true) == 0)
              return item;
          }
          return null;
        }
    
    }
}
