using Ixtelin.DataTracking.Common;

namespace Ixtelin.DataTracking.FrontEnd
{
    /// <summary>
    /// Stores device statistics for a particular game
    /// </summary>
    public class GameStats
    {
        /// <summary>
        /// Both references stay null until set. No check ties the game and the stats together.
        /// </summary>
        private GameItem        _Game;
        private DeviceStats     _Stats;

        /// <summary>
        /// Constructs a GameStats object
        /// </summary>
        public GameStats()
        {
        }

        /// <summary>
        /// Destructs a GameStats object
        /// </summary>
        ~GameStats()
        {
        }

        /// <summary>
        /// Gets or sets the associated game
        /// </summary>
        public GameItem     Game
        {
            get { return _Game; }
            set { _Game = value; }
        }

        /// <summary>
        /// Gets or sets the associated device stats;
        /// </summary>
        public DeviceStats  Stats
        {
            get { return _Stats; }
            set { _Stats = value; }
        }
    }
}
