/*
 * Tracks which key shapes are selected and maps each LED key preset to the shapes it covers. Add
 * and Remove keep the selected list free of duplicates and raise OnSelectionChanged only on a real
 * change, unless skipevents is set. CreateKeyPresets_SelectionInfoList builds the preset map from
 * the host's manager and the keyboard panel's key items, and must run before the preset lookups,
 * which read only that map. GetKeyPresetNames_fromSelectedKeyItemList then reports which presets
 * the current selection fully covers.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System;
using System.Linq;
using Ixtelin.ChromaCoreManager.Common;
using AdvancedChromaConfigurator.DevicePanels;

namespace AdvancedChromaConfigurator
{
    public class RzSelectionManager
    {

        #region Globals
        protected IRzWindowHost _RzWindowHost;
        /// <summary>
        /// Preset id to the shapes whose LED matrix entry belongs to that preset; refilled by
        /// CreateKeyPresets_SelectionInfoList.
        /// </summary>
        private Dictionary<string, List<RzShape>> _keyPresets_SelectionInfoMap = new Dictionary<string, List<RzShape>>();
        private List<RzShape> _SelectedKeyItems = new List<RzShape>();
        private List<RzKeyInfo> _SelectedKeyInfoItems = new List<RzKeyInfo>();                
        #endregion

        #region Properties
        public IRzWindowHost RzWindowHost {
            get {
                return _RzWindowHost;
            }
            set {
                this._RzWindowHost = value;
            }
        }
        public Dictionary<string, List<RzShape>> KeyPresets_SelectionInfoMap {
            get {
                return this._keyPresets_SelectionInfoMap;
            }
        }
        public List<RzShape> SelectedKeyItems {
            get {
                return this._SelectedKeyItems;
            }            
        }

        public List<RzKeyInfo> SelectedKeyInfoItems {
            get {
                return this._SelectedKeyInfoItems;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Adding a shape already in the list does nothing and raises no event; skipevents
        /// suppresses the event, which TriggerSelectionChanged can raise later on its own.
        /// </summary>
        public void AddSelectedKeyItem(RzShape keyItem, bool skipevents) {            
            if(!this._SelectedKeyItems.Contains(keyItem)) {
                this._SelectedKeyItems.Add(keyItem);
                if(skipevents || this.OnSelectionChanged == null)
                    return;
                this.OnSelectionChanged(this, new EventArgs());
            }            
        }

        public void RemoveSelectedKeyItem(RzShape keyItem, bool skipevents) {            
            if(this._SelectedKeyItems.Contains(keyItem)) {
                this._SelectedKeyItems.Remove(keyItem);
                if(skipevents || this.OnSelectionChanged == null)
                    return;
                this.OnSelectionChanged(this, new EventArgs());
            }            
        }
        
        public void TriggerSelectionChanged() {
            if(this.OnSelectionChanged == null)
                return;
            this.OnSelectionChanged(this, new EventArgs());
        }
        #endregion


        #region Events
        public event EventHandler OnSelectionChanged;
        #endregion

        #region Create/Get Per Key Preset Functions
        /// <summary>
        /// Returns false when the host lists no presets or any step throws; the map is cleared
        /// first, so after a failure it holds only the presets built before the exception.
        /// </summary>
        public bool CreateKeyPresets_SelectionInfoList() {
            bool flag = true;
            try {
                _keyPresets_SelectionInfoMap.Clear();
                RzShape keyitem = null;
                List<RzShape> keyitems;
                foreach(KeyValuePair<string, List<KeyboardDefines.LEDMATRIX>> ledKeyPresets in _RzWindowHost.TheManager.LedKeyPresetsMap){
                    List<RzShape> infolist = new List<RzShape>();
                    infolist.Clear();
                    
                    // The ALL preset is stored with an empty shape list rather than every key.
                    if(ledKeyPresets.Key == XMLDefines.XMLV_ALL) {
                        _keyPresets_SelectionInfoMap.Add(ledKeyPresets.Key, infolist);
                        continue;
                    }

                    keyitems = RzKeyboardPanel.AllKeyItems;

                    var lst = ledKeyPresets.Value.ToList();
                    foreach (KeyboardDefines.LEDMATRIX key in lst)
                    {
                        foreach (var ki in keyitems)
                        {
                            // A Tag that is not an RzKeyInfo gives null here, and the next line
                            // then throws, which the catch turns into a false result.
                            var keyinfoinuse = ki.Tag as RzKeyInfo;
                            if (keyinfoinuse.LedMatrix.Equals(key))
                            {
                                keyitem = ki;
                                infolist.Add(ki);
                            }
                        }
                        // Only the last shape matched for this LED key is removed from keyitems
                        // before the next key is searched.
                        if (keyitem != null)
                        {
                            keyitems.Remove(keyitem);
                            keyitem = null;
                        }
                    }
                    _keyPresets_SelectionInfoMap.Add(ledKeyPresets.Key, infolist);
                }
                if(_keyPresets_SelectionInfoMap.Count == 0)
                    flag = false;
            }
            catch(Exception) {
                flag = false;
                Console.WriteLine("CreateKeyPresets_SelectionInfoList(): Error");                
            }
            return flag;
        }
        
        /// <summary>
        /// Returns a new list copied from the map, so callers can change it without touching the
        /// map; an unknown presetID throws KeyNotFoundException.
        /// </summary>
        public List<RzShape> GetKeyPresets_SelectionInfoList(string presetID) {
            return _keyPresets_SelectionInfoMap[presetID].ToList();
        }
        #endregion

        #region Get Selected Per Key Preset 
        public List<string> GetKeyPresetNames_fromSelectedKeyItemList()
        {
            List<string> presetNames = new List<string>();
            // Selecting as many shapes as the panel has counts as selecting everything, and only
            // the ALL name is returned.
            if (RzKeyboardPanel.AllKeyItems.Count.Equals(this._SelectedKeyItems.Count))
            {
                presetNames.Add(XMLDefines.XMLV_ALL);
                return presetNames;
            }

            List<RzShape> keyItems = new List<RzShape>();            
            foreach (var keyPreset in _keyPresets_SelectionInfoMap)
            {
                if (keyPreset.Key.Equals(XMLDefines.XMLV_ALL))
                    continue;

                // This clears only the previous iteration's copy; the map's own list is untouched
                // because the next line fetches a fresh copy.
                keyItems.Clear();
                keyItems = GetKeyPresets_SelectionInfoList(keyPreset.Key);

                int count = 0;
                foreach(var shapeInfo in this._SelectedKeyItems) {                    
                    var existingShapeInfo = keyItems.Find((RzShape s) => { return s.Equals(shapeInfo); });
                    if (existingShapeInfo != null) {
                        count = count + 1;
                    }
                }
                // A preset qualifies when all of its shapes are selected: preset {A, B} with
                // selection {A, B, C} gives count 2, equal to keyItems.Count 2, so it is listed,
                // while selection {A, C} gives 1 and it is not. A preset with no shapes always
                // matches, since 0 equals 0.
                if (keyItems.Count == count)
                {
                    presetNames.Add(keyPreset.Key);
                }
            }
            return presetNames;
        }
        #endregion

    }
}
