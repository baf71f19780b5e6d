using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Ixtelin.ChromaCoreManager.Common;
using Ixtelin.DataTracking.Logs;

namespace Ixtelin.ChromaCoreManager.Layers
{
    /// <summary>
    /// Layer Files are exported by Ixtelin Synapse (AbyssEngine)
    /// 
    /// Each layer file contains mapping infomation of the keys for a specific effect.
    /// A layer contains the key mapping of which keys to light , effect properties, to which the effect will use.
    /// </summary>
    public abstract class RzLayerFile
    {
        /// <summary>
        /// Shared by every layer file. When this is null or empty, SaveAllKeysAsUngrouped writes
        /// nothing.
        /// </summary>
        public static List<RzKeyInfo> AllKeysReferenceList = null;      // list of all keys on the keyboard to build a reference list
        /// <summary>
        /// Shared by every layer file and assigned by RzChromaCoreManager.Initialize. Each key is a
        /// position as read from a layer file, and its value is the position that key is moved to
        /// by LoadKeys. When this is null or empty, no key is moved.
        /// </summary>
        public static Dictionary<KeyboardDefines.LEDMATRIX, KeyboardDefines.LEDMATRIX> LedMatrixOverridesMap = null;        // Key overrides are used to have overlapping region does not overlap in the data

        protected RzLayerTypes _LayerType;
        protected List<LayerKeyItem> _AllKeys = new List<LayerKeyItem>();

        protected abstract void OnLoad( XElement mainelement );
        protected abstract void OnSave( XElement mainelement );
        public abstract RzLayerEffectProperties GetGroup(RzLayerEffectProperties source);
        public abstract RzLayerEffectProperties GetGroup(RzKeyInfo keyinfo);
        public abstract void DisassociateGroups();
        public abstract void OrganizeGroupings();
        public abstract RzLayerFile Clone();

        public string Version { get; set; }
        public string Effect { get; set; }
        public bool IsEnabled { get; set; }
        public string Uuid { get; set; }
        public string FilePath { get; set; }        // file path to read file future reference to write to file.
        public bool IsDirty { get; set; }           // if dirty edited by fix, else edited by user
        public int Index { get; set; }              // which "layer" index is this in

        /// <summary>
        /// Only the first layer element in the document is read. A document without one leaves this
        /// instance unchanged. Keys are loaded before OnLoad, so subclasses already see the
        /// filtered and remapped _AllKeys.
        /// </summary>
        public void Load(XDocument document)
        {
            IEnumerable<XElement> elementTreeE = document.Descendants(XMLDefines.XMLE_RGBLAYER);
            if (elementTreeE != null && elementTreeE.Count() > 0)
            {
                XElement mainelement = elementTreeE.First();

                XAttribute attrib;
                attrib = mainelement.Attribute(XMLDefines.XMLA_ENABLED);
                // A missing enabled attribute keeps the current IsEnabled value.
                if (attrib != null)
                {
                    this.IsEnabled = RzConverter.ToBool(attrib.Value);
                }

                LoadKeys(mainelement);

                OnLoad(mainelement);
            }
        }

        public void Save()
        {
            SaveAs(this.FilePath);
        }

        /// <summary>
        /// The effect attribute comes from _LayerType, not from the Effect property. The version
        /// element always holds XMLV_CURRENTDATAVERSION, not the Version property. Any existing
        /// file at the path is overwritten.
        /// </summary>
        public void SaveAs(string filepath)
        {
            XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));
            XElement element = new XElement(XMLDefines.XMLE_RGBLAYER);

            XElement subelement;

            XAttribute attrib = new XAttribute(XMLDefines.XMLA_EFFECT, RzConverter.ToString(this._LayerType)); element.Add(attrib);
            attrib = new XAttribute(XMLDefines.XMLA_ENABLED, RzConverter.ToString(this.IsEnabled)); element.Add(attrib);

            // Version / Data Format for file writing. Attribute Version="#" 
            subelement = new XElement(XMLDefines.XMLE_VERSION, XMLDefines.XMLV_CURRENTDATAVERSION);
            element.Add(subelement);

            // Subclass content is added after the effect, enabled and version entries, so it
            // follows them in the file.
            OnSave(element);

            doc.Add(element);
            doc.Save(filepath);

            ZallaRio.WriteLine("Completed saving layer file: " + _LayerType.ToString() + " : " + filepath);
        }

        /// <summary>
        /// A missing or unreadable row, column or id attribute becomes -1.
        /// </summary>
        protected virtual void LoadKeys( XElement mainelement )
        {
            /// Load all the keys, all keys are part of top. "layerkeys"
            _AllKeys = (from c in mainelement.Descendants(XMLDefines.XMLE_LAYERKEY)
                                  select new LayerKeyItem(RzConverter.SafeXmlToInt(c.Attribute(XMLDefines.XMLA_ROW), -1)
                                                        , RzConverter.SafeXmlToInt(c.Attribute(XMLDefines.XMLA_COLUMN), -1)
                                                        , RzConverter.SafeXmlToInt(c.Attribute(XMLDefines.XMLA_ID), -1)
                                  )).ToList();

            // This also drops keys that have no id attribute, such as those written by
            // SaveAllKeysAsUngrouped.
            _AllKeys = _AllKeys.Where((LayerKeyItem key) => key.GroupId >= 0).ToList();   // remove all the keys that have not been pair to a group

            // Overriding keymapping
            // For keys that are were incorrectly placed and are populated in the xml at the incorrect location; we need to remove the keys because the app will assume that is the correct key mapping
            // we need to move the incorrect key groups to the correct position so that the device updates the correct keys with the proper properties
            List<LayerKeyItem> ovvKeyItems = new List<LayerKeyItem>();
            // Moved keys are collected apart and appended only after the loop. Otherwise a later
            // override whose source equals a moved key's new position would move that key a second
            // time.
            if (LedMatrixOverridesMap != null && LedMatrixOverridesMap.Count()>0)
            {
                foreach (KeyboardDefines.LEDMATRIX ledkey in LedMatrixOverridesMap.Keys)
                {
                    KeyboardDefines.LEDMATRIX ledoverride = LedMatrixOverridesMap[ledkey];
                    // Find returns only the first key at this position, so a second key at the
                    // same position is left where it is.
                    LayerKeyItem key = this._AllKeys.Find((LayerKeyItem item) => item.Matrix.X == ledkey.X && item.Matrix.Y == ledkey.Y);
                    {
                        if (key != null)
                        {
                            // The row comes from Y and the column from X, the same order as above.
                            // The group id is kept.
                            LayerKeyItem ovvkey = new LayerKeyItem(ledoverride.Y, ledoverride.X, key.GroupId);
                            ovvKeyItems.Add(ovvkey);
                            this._AllKeys.Remove(key);
                        }
                    }
                }
            }
            // Moved keys end up after all unmoved keys in _AllKeys.
            if (ovvKeyItems.Count > 0)
            {
                this._AllKeys.AddRange(ovvKeyItems);
            }
        }

        public List<LayerKeyItem> AllKeys
        {
            get { return _AllKeys; }
            set { _AllKeys = value; }
        }

        public RzLayerTypes LayerType
        {
            get { return _LayerType; }
            set { _LayerType = value; }
        }

        /// <summary>
        /// Each key moves into the first group with an equal GroupId and is taken out of the keys
        /// list. Keys with no matching group stay in keys. The caller's list is changed.
        /// </summary>
        protected static void MatchAllKeysToGroup<EffectPropertiesType>(List<EffectPropertiesType> groups, List<LayerKeyItem> keys)
            where EffectPropertiesType : RzLayerEffectProperties
        {
            if (keys == null || groups == null) return;

            // Move the key information into the proper groups
            // Keys are all blase; but the groups will have keyinfo
            List<LayerKeyItem> removal = new List<LayerKeyItem>();
            RzLayerEffectProperties group;
            foreach (EffectPropertiesType group_e in groups)
            {
                group = group_e;

                // keys are moved into the group that matches their group id
                removal.Clear();
                foreach (LayerKeyItem key in keys)
                {
                    if (key.GroupId == group.GroupId)
                    {
                        group.Keys.Add(key);
                        removal.Add(key);
                    }
                }

                // Removal waits until the scan of keys is done, because removing from a List while
                // a foreach runs over it throws.
                foreach (LayerKeyItem key in removal)
                {
                    keys.Remove(key);
                }
            }
        }

        /// <summary>
        /// Returns the first group whose KeyInfoItems contain keyinfo. Returns null when nothing
        /// matches or either argument is null.
        /// </summary>
        protected static RzLayerEffectProperties GetGroup<EffectPropertiesType>(List<EffectPropertiesType> groups, RzKeyInfo keyinfo) where EffectPropertiesType : RzLayerEffectProperties
        {
            if (keyinfo == null || groups == null) return null;

            RzLayerEffectProperties layergroup;
            foreach (EffectPropertiesType layergroup_e in groups)
            {
                layergroup = layergroup_e;
                if (layergroup.KeyInfoItems.Contains(keyinfo))
                {
                    return layergroup;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first group in groups that Equals source. If none matches, source itself is
        /// appended to groups and the file is marked dirty. Returns null when source or groups is
        /// null.
        /// </summary>
        protected static RzLayerEffectProperties GetGroup<EffectPropertiesType>(RzLayerFile layerfile, List<EffectPropertiesType> groups, RzLayerEffectProperties source) where EffectPropertiesType : RzLayerEffectProperties
        {
            EffectPropertiesType sourcegroup = source as EffectPropertiesType;
            if (source != null && groups != null)
            {
                // try and match up with an existing list of layers, to chain together so there's a 1:1 relationship. 
                // Some xml have duplicates, consolidate that by chaining to the first instance.
                EffectPropertiesType matchgroup = default(EffectPropertiesType);
                foreach (EffectPropertiesType layergroup in groups)
                {
                    if (sourcegroup.Equals(layergroup))
                    {
                        matchgroup = layergroup;
                        break;
                    }
                }

                // no equal layers. Need to add this one and chain to layer
                if (matchgroup == null)
                {
                    matchgroup = sourcegroup;
                    groups.Add(matchgroup);

                    layerfile.IsDirty = true;       // we found a chained group; so that needs to be fixed.
                }

                return matchgroup;
            }

            return null;
        }

        /// <summary>
        /// Drops groups with no KeyInfoItems and renumbers the rest 0..n-1 in list order. Example:
        /// ids 0, 2, 5 where group 2 is empty become 0, 1. Any drop or renumbering marks the file
        /// dirty. An empty list is left as is.
        /// </summary>
        protected static void ReorderGroups<EffectPropertiesType>(RzLayerFile layerfile, List<EffectPropertiesType> groups) where EffectPropertiesType : RzLayerEffectProperties
        {
            if (groups.Count > 0)
            {
                List<EffectPropertiesType> newgrouplist = new List<EffectPropertiesType>();
                foreach (EffectPropertiesType c in groups)  // make a list of valid groups with keys associated to it
                {
                    if (c._KeyInfoItems.Count > 0) { newgrouplist.Add(c); continue; }    // a Group with no keys should not be written out.

                    if (layerfile.IsDirty == false) { layerfile.IsDirty = true; }   // we found a 0 key group; dirty it
                }

                // reset the group ids so there's no gaps
                for (int i = 0; i < newgrouplist.Count; i++)
                {
                    if (newgrouplist[i].GroupId != i)
                    {
                        if (layerfile.IsDirty == false) layerfile.IsDirty = true;   // found an out of place group; repair and dirty the file
                    }
                    // SaveLayerProperties writes each key's id from its group's GroupId, so this
                    // renumbering carries into the saved keys.
                    newgrouplist[i].GroupId = i;
                }

                // The list is refilled in place, so every holder of this list sees the new
                // contents.
                groups.Clear();
                groups.AddRange(newgrouplist);
            }
        }

        /// <summary>
        /// Writes every reference key without an id attribute. On reload, LoadKeys reads the
        /// missing id as -1 and drops all of these keys.
        /// </summary>
        protected static void SaveAllKeysAsUngrouped(XElement mainelement)
        {
            if (AllKeysReferenceList == null || AllKeysReferenceList.Count == 0) return;

            XElement keyelement = new XElement(XMLDefines.XMLE_LAYERKEYS);
            foreach (RzKeyInfo keyinfo in AllKeysReferenceList)
            {
                XElement rowelement = new XElement(XMLDefines.XMLE_LAYERKEY);
                // Row is Y and column is X. The override position is used when the key is
                // overridden.
                XAttribute attrib = new XAttribute(XMLDefines.XMLA_ROW, keyinfo.IsOverriden ? keyinfo.OverrideLedMatrix.Y : keyinfo.LedMatrix.Y);
                rowelement.Add(attrib);
                attrib = new XAttribute(XMLDefines.XMLA_COLUMN, keyinfo.IsOverriden ? keyinfo.OverrideLedMatrix.X : keyinfo.LedMatrix.X);
                rowelement.Add(attrib);
                // note we do not pair to a particular group here
                keyelement.Add(rowelement);
            }
            mainelement.Add(keyelement);
        }

        /// <summary>
        /// With no groups, every reference key is written ungrouped instead of the group data.
        /// </summary>
        protected static void SaveLayerProperties<EffectPropertiesType>(XElement mainelement, string effectname, List<EffectPropertiesType> groups)
            where EffectPropertiesType : RzLayerEffectProperties
        {
            /// There are not ley groups; that means the file had no effects associated to the keys
            /// export all the keys as ungrouped. 
            /// note: the layer won't have any effect since there are no groups for the layer to lookup.
            if (groups.Count == 0)
            {
                SaveAllKeysAsUngrouped(mainelement);
                return;
            }

            XElement keyelement = new XElement(XMLDefines.XMLE_LAYERKEYS);
            XElement groupelement = new XElement(XMLDefines.XMLE_GROUPS);

            // write out effect parameters in groups
            foreach (EffectPropertiesType group in groups)
            {
                XElement groupsubelement = new XElement(XMLDefines.XMLE_GROUP);

                // The group's properties go into an element named effectname, nested inside the
                // group element.
                XElement effectelement = new XElement(effectname);
                XAttribute attrib = new XAttribute(XMLDefines.XMLA_ID, group.GroupId); groupsubelement.Add(attrib);

                group.SaveGroupProperties(effectelement);

                // iterate the keys belonging to this group
                foreach (RzKeyInfo key in group.KeyInfoItems)
                {
                    XElement subelement = new XElement(XMLDefines.XMLE_LAYERKEY);
                    XAttribute attrib_key = new XAttribute(XMLDefines.XMLA_ROW, key.IsOverriden ? key.OverrideLedMatrix.Y : key.LedMatrix.Y); subelement.Add(attrib_key);
                    attrib_key = new XAttribute(XMLDefines.XMLA_COLUMN, key.IsOverriden ? key.OverrideLedMatrix.X : key.LedMatrix.X); subelement.Add(attrib_key);
                    attrib_key = new XAttribute(XMLDefines.XMLA_ID, group.GroupId); subelement.Add(attrib_key);
                    // note we pair to a particular group here
                    keyelement.Add(subelement);
                }

                groupsubelement.Add(effectelement);
                groupelement.Add(groupsubelement);
            }

            // All keys share one layerkeys element, which is placed before the groups element.
            mainelement.Add(keyelement);
            mainelement.Add(groupelement);
        }

        /// <summary>
        /// Removes each group from the AssociatedGroups of its own keys. The groups' KeyInfoItems
        /// are left unchanged.
        /// </summary>
        protected static void DisassociateGroupsFromKeys<layergrouptype>(List<layergrouptype> groups) where layergrouptype : RzLayerEffectProperties
        {
            foreach (layergrouptype group in groups)
            {
                foreach (RzKeyInfo keyinfo in group.KeyInfoItems)
                {
                    keyinfo.AssociatedGroups.Remove(group);
                }
            }
        }
    }
}
