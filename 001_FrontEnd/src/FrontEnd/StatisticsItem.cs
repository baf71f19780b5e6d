using System.Collections.Generic;
using Ixtelin.DataTracking.Common;

namespace Ixtelin.DataTracking.FrontEnd
{
    public class StatisticsItem
    {
      static public HistoryTypes[] SUPPORTEDHISTORY = new HistoryTypes[] { HistoryTypes.eTrackingHistory_All, HistoryTypes.eTrackingHistory_FPS, HistoryTypes.eTrackingHistory_MOBA, HistoryTypes.eTrackingHistory_MMO, HistoryTypes.eTrackingHistory_Adventure, HistoryTypes.eTrackingHistory_Racing, HistoryTypes.eTrackingHistory_Sports, HistoryTypes.eTrackingHistory_Strategy, HistoryTypes.eTrackingHistory_Persistent };

      static public HistoryTypes[] SUPPORTEDHISTORY_ALLGAMES = new HistoryTypes[] { HistoryTypes.eTrackingHistory_FPS, HistoryTypes.eTrackingHistory_MOBA, HistoryTypes.eTrackingHistory_MMO, HistoryTypes.eTrackingHistory_Adventure, HistoryTypes.eTrackingHistory_Racing, HistoryTypes.eTrackingHistory_Sports, HistoryTypes.eTrackingHistory_Strategy, HistoryTypes.eTrackingHistory_Persistent };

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

        public bool HasGame(string gamename)
        {
          foreach (var item in _StatsPerGame)
          {
            if (string.Compare(item.Game.DisplayName, gamename, true) == 0)
              return true;
          }
          return false;
        }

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
