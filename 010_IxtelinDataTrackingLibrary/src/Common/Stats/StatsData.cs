/*
 * Holds one set of input statistics: scalar totals, per-button, per-key and DKM lists, a
 * MouseDistance, and scroll-wheel and key-distance data read from a device properties file.
 * Setting DeviceName or PID calls LoadPropertiesXML, which reads that file through PropParser once
 * DeviceName is non-empty and PID is nonzero. AddStats folds another instance into this one,
 * summing most totals and merging list entries by Id or Keystring. Entries taken from the other
 * instance are wrapped in newly constructed objects, so its own list objects are never inserted
 * into these lists.
 */
using System;
using System.Collections.Generic;

using Ixtelin.DataTracking.Common.Stats;
using Ixtelin.DataTracking.Common.Utils;
using Ixtelin.DataTracking.Logs;


namespace Ixtelin.DataTracking.Common.Stats
{
    /// <summary>
    /// This is a data object class that refactors API Stats and StatList out of PMD.
    /// </summary>
    public class StatsData
    {
        /// <summary>
        /// Layout, edition and PID start at 0. A PID of 0 counts as unset, so LoadPropertiesXML
        /// does nothing until PID gets a nonzero value.
        /// </summary>
        private int _keyboardLayout = 0;
        private int _EditionID = 0;
        private int _PID = 0;

        /// <summary>
        /// AppName and GUID start as null, unlike DeviceName, which starts as an empty string, so
        /// callers that concatenate or compare them must allow for null.
        /// </summary>
        private string _Appname;
        private string _GUID;
        private double _KeysDistance;
        private int _Profiles;
        private int _Macros;
        private int _Keymaps;
        private MouseDistance _mouseDistance;
        private double _MouseDistanceValue;
        private int _Clicks;
        private int _Keystrokes;
        private double _WheelRotation;
        private double _TotalHours;
        private int _TotalGames;
        private List<Button> _ButtonList;
        private List<Key> _KeyList;
        private List<DKM> _DKMList;
        private ScrollWheelItem _scrollWheelData;
        private KeyDistanceItem _keyDistanceData;

        /// <summary>
        /// Lazily creates an empty ScrollWheelItem on first read, so this getter never returns
        /// null; a null assigned through the setter is replaced on the next read.
        /// </summary>
        public ScrollWheelItem ScrollWheelData
        {
            get
            {
                if (_scrollWheelData == null)
                {
                    _scrollWheelData = new ScrollWheelItem();
                }
                return _scrollWheelData;
            }
            set
            {
                _scrollWheelData = value;
            }
        }

        /// <summary>
        /// Uses the same lazy creation as ScrollWheelData. LoadPropertiesXML describes how an early
        /// read of these getters affects loading.
        /// </summary>
        public KeyDistanceItem KeyDistanceData
        {
            get
            {
                if (_keyDistanceData == null)
                {
                    _keyDistanceData = new KeyDistanceItem();
                }
                return _keyDistanceData;
            }
            set
            {
                _keyDistanceData = value;
            }
        }

        private string _DeviceName = ""; // eg. "BlackWidowTE2012" #grab from xml properties file

        /// <summary>
        /// The lists and MouseDistance are created here so that AddStats can use them without null
        /// checks. The scroll-wheel and key-distance fields stay null until they are loaded or
        /// first read.
        /// </summary>
        public StatsData()
        {
            _ButtonList = new List<Button>();
            _KeyList = new List<Key>();
            _DKMList = new List<DKM>();

            _mouseDistance = new MouseDistance();
        }

        public int KeyboardLayout
        {
            get { return _keyboardLayout; }
            set { _keyboardLayout = value; }
        }

        public int EditionID
        {
            get { return _EditionID; }
            set { _EditionID = value; }
        }

        public int PID
        {
            get { return _PID; }
            set 
            {
                // Every assignment tries a load, so whichever of PID and DeviceName is set second
                // triggers the file read. For example, setting DeviceName first does nothing while
                // PID is still 0, and then setting PID loads.
                _PID = value;

                LoadPropertiesXML();
            }
        }

        public List<DKM> DKMList
        {
            get { return _DKMList; }
            set { _DKMList = value; }
        }

        public List<Key> KeyList
        {
            get { return _KeyList; }
            set { _KeyList = value; }
        }

        public List<Button> ButtonList
        {
            get { return _ButtonList; }
            set { _ButtonList = value; }
        }

        public MouseDistance MouseDistance
        {
            get { return _mouseDistance; }
            set { _mouseDistance = value; }
        }

        /// <summary>
        /// 'Gaming' time measured in hours
        /// </summary>
        public double TotalHours
        {
            get { return _TotalHours; }
            set { _TotalHours = value; }
        }

        public int TotalGames
        {
            get { return _TotalGames; }
            set { _TotalGames = value; }
        }

        public double MouseDistanceValue
        {
            get{ return _MouseDistanceValue; }
            set{ _MouseDistanceValue = value; }
        }

        public double WheelRotation
        {
            get { return _WheelRotation; }
            set { _WheelRotation = value; }
        }

        public int Clicks
        {
            get { return _Clicks; }
            set { _Clicks = value; }
        }

        public int Keystrokes
        {
            get { return _Keystrokes; }
            set { _Keystrokes = value; }
        }

        public double KeysDistance
        {
            get { return _KeysDistance; }
            set { _KeysDistance = value; }
        }

        public int Profiles
        {
            get { return _Profiles; }
            set { _Profiles = value; }
        }

        public int Macros
        {
            get { return _Macros; }
            set { _Macros = value; }
        }

        public int Keymaps
        {
            get { return _Keymaps; }
            set { _Keymaps = value; }
        }

        public string AppName
        {
            get { return _Appname; }
            set { _Appname = value; }
        }

        public string GUID
        {
            get { return _GUID; }
            set { _GUID = value; }
        }
        /// <summary>
        /// In the xml properties file, this is the devicename attribute.
        /// </summary>
        public string DeviceName
        {
            get { return _DeviceName; }
            set 
            {
                _DeviceName = value;

                // Triggers a load in the same way as PID; an empty or null name blocks loading.
                LoadPropertiesXML();
            }
        }

        public string DisplayName { get; set; }


        /// <summary>
        /// This loads in the scrollwheel and keydistance data from the device properties xml file.
        /// Depends on fields 'DeviceName' and 'PID' which uses 'DeviceName_PID' to find the filepath.
        /// </summary>
        private void LoadPropertiesXML()
        {
            // Loads only while at least one of the two data objects is still null. Once both
            // getters have been read they hold empty objects, and later changes to DeviceName or
            // PID never reload.
            if (_scrollWheelData == null || _keyDistanceData == null)
            {
                if (!String.IsNullOrEmpty(DeviceName) && PID != 0)
                {
                    PropParser propParser = new PropParser();
                    // PID is passed as its decimal text. If Load reports failure, both fields keep
                    // their current values, whether null or not.
                    bool bloaded = propParser.Load(DeviceName, PID.ToString());
                    if (bloaded)
                    {
                        // Both fields are replaced together, even when only one of them was null.
                        _scrollWheelData = propParser.GetScrollWheelData();
                        _keyDistanceData = propParser.GetKeyDistanceData();
                    }
                }
            }
        }

        /// <summary>
        /// Currently this function is used when generating gaming history stats.
        /// It takes self, and adds to its own values the items from the "stats" object in params.
        /// ** DOES NOT DE-DUP **
        /// </summary>
        /// <param name="stats"></param>
        public void AddStats(StatsData stats)
        {
            // A null stats throws here, before anything has changed. Clicks, Keystrokes,
            // TotalGames, MouseDistanceValue, the top-level WheelRotation and the identifying
            // fields are neither summed nor copied.
            this.TotalHours += stats.TotalHours;

            this.MouseDistance.TotalDistanceX += stats.MouseDistance.TotalDistanceX;
            this.MouseDistance.TotalDistanceY += stats.MouseDistance.TotalDistanceY;
            this.MouseDistance.WheelRotation += stats.MouseDistance.WheelRotation;

            this.KeysDistance += stats.KeysDistance;
            this.Profiles += stats.Profiles;
            this.Macros += stats.Macros;
            this.Keymaps += stats.Keymaps;

            // When this list is empty it is replaced by a new list built from the incoming
            // entries, so a reference to the old list taken earlier no longer reflects ButtonList.
            if (this.ButtonList.Count == 0)
            {
                this.ButtonList = new List<Button>(stats.ButtonList.Count);
                stats.ButtonList.ForEach(item => this.ButtonList.Add(new Button(item)));
            }
            else
            {
                // Example: this list holds Id 1 = 5 and Id 2 = 3, and the incoming list holds Id 2
                // = 4 and Id 7 = 1. Id 2 becomes 7 and its incoming entry leaves temp, then Id 7 =
                // 1 is appended. Each existing entry takes at most the first incoming entry that
                // matches it, so duplicate Ids on either side pair off one to one. Incoming
                // duplicates left unpaired are appended as separate entries.
                List<Button> temp = new List<Button>(stats.ButtonList.Count);
                stats.ButtonList.ForEach(item => temp.Add(new Button(item)));

                foreach (Button b in this.ButtonList)
                {
                    Button b_rm = null;
                    foreach (Button btn in temp)
                    {
                        if (b.Id == btn.Id)
                        {
                            b.Value += btn.Value;
                            b_rm = btn;
                            break;
                        }
                    }
                    if (b_rm != null)
                    {
                        temp.Remove(b_rm);
                    }
                }
                // Leftovers are appended only after the loop, because adding to ButtonList while
                // enumerating it would throw.
                this.ButtonList.AddRange(temp);
            }

            // Keys merge the same way as buttons, matched on Keystring instead of Id.
            if (this.KeyList.Count == 0)
            {
                this.KeyList = new List<Key>(stats.KeyList.Count);
                stats.KeyList.ForEach(item => this.KeyList.Add(new Key(item)));
            }
            else
            {
                List<Key> temp = new List<Key>(stats.KeyList.Count);
                stats.KeyList.ForEach(item => temp.Add(new Key(item)));

                foreach (Key k in this.KeyList)
                {
                    Key k_rm = null;
                    foreach (Key K in temp)
                    {
                        if (k.Keystring == K.Keystring)
                        {
                            k.Value += K.Value;
                            k_rm = K;
                            break;
                        }
                    }
                    if (k_rm != null)
                    {
                        temp.Remove(k_rm);
                    }
                }
                this.KeyList.AddRange(temp);
            }
            // DKM entries merge the same way, also matched on Keystring.
            if (this.DKMList.Count == 0)
            {
                this.DKMList = new List<DKM>(stats.DKMList.Count);
                stats.DKMList.ForEach(item => this.DKMList.Add(new DKM(item)));
            }
            else
            {
                List<DKM> temp = new List<DKM>(stats.DKMList.Count);
                stats.DKMList.ForEach(item => temp.Add(new DKM(item)));

                foreach (DKM k in this.DKMList)
                {
                    DKM k_rm = null;
                    foreach (DKM K in temp)
                    {
                        if (k.Keystring == K.Keystring)
                        {
                            k.Value += K.Value;
                            k_rm = K;
                            break;
                        }
                    }
                    if (k_rm != null)
                    {
                        temp.Remove(k_rm);
                    }
                }
                this.DKMList.AddRange(temp);
            }
        }
    }
}
