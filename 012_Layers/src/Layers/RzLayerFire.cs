/*
 * Holds the fire-effect groups of one layer and follows the same flow as the other layer kinds.
 * Groups are parsed from XML group elements, keys are matched to them only after the whole list is
 * built, and the list is saved under the fire element. Lookup, disassociation and reordering are
 * delegated to generic base helpers with this list. Clone copies and renumbers the groups while
 * sharing the original key objects.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;

using Ixtelin.ChromaCoreManager.Common;

namespace Ixtelin.ChromaCoreManager.Layers
{
    public class RzLayerFileFire : RzLayerFile
    {
        /// <summary>
        /// This is the single group store for the layer, and the Groups property hands out this
        /// same list.
        /// </summary>
        private List<RzLayerEffectFireProperties> _Groups = new List<RzLayerEffectFireProperties>();

        public RzLayerFileFire()
        {
            // Every instance of this class carries the Fire layer type from construction onward.
            _LayerType = RzLayerTypes.Fire;
        }

        public List<RzLayerEffectFireProperties> Groups
        {
            get { return _Groups; }
        }

        protected override void OnLoad(XElement mainelement)
        {
            foreach (XElement subelement in mainelement.Descendants(XMLDefines.XMLE_GROUP))
            {
                // The fallback of -1 means an unparsed id leads to the element being skipped; a
                // valid id such as "0" is kept as GroupId 0.
                int sid = RzConverter.SafeStringToInt( subelement.Attribute(XMLDefines.XMLA_ID).Value , -1);
                if( sid > -1 )
                {
                    RzLayerEffectFireProperties fireprops = new RzLayerEffectFireProperties();
                    fireprops.GroupId = sid;
                    fireprops.LoadGroupProperties(subelement);
                    fireprops.Host = this;
                    _Groups.Add(fireprops);
                }
            }

            // Key matching has to wait until all groups exist, which is why it sits outside the
            // loop.
            MatchAllKeysToGroup<RzLayerEffectFireProperties>(_Groups, this._AllKeys);
        }

        protected override void OnSave(XElement mainelement)
        {
            SaveLayerProperties<RzLayerEffectFireProperties>(mainelement, XMLDefines.XMLE_EFXFIRE, _Groups);
        }

        public override RzLayerEffectProperties GetGroup(RzKeyInfo keyinfo)
        {
            return GetGroup<RzLayerEffectFireProperties>(_Groups, keyinfo);
        }

        public override RzLayerEffectProperties GetGroup(RzLayerEffectProperties source)
        {
            // The base helper receives this layer and the list; whatever it returns is hosted here
            // before being handed back.
            RzLayerEffectFireProperties group = GetGroup<RzLayerEffectFireProperties>(this, _Groups, source) as RzLayerEffectFireProperties;
            group.Host = this;   // the group is default constructed via GetGroup<GroupType>(); so we need to host it
            return group;
        }

        public override void DisassociateGroups()
        {
            DisassociateGroupsFromKeys<RzLayerEffectFireProperties>(_Groups);
        }

        public override void OrganizeGroupings()
        {
            ReorderGroups<RzLayerEffectFireProperties>(this, _Groups);
        }

        public override RzLayerFile Clone()
        {
            RzLayerFileFire clone = new RzLayerFileFire();

            // Numbering comes from loop position rather than the source GroupId, so source ids 5
            // and 9 become 0 and 1 in the clone.
            int id = -1;
            foreach (RzLayerEffectFireProperties layer in this._Groups)
            {
                RzLayerEffectFireProperties cloned_layer = RzLayerEffectFireProperties.Clone(layer);
                cloned_layer.KeyInfoItems.AddRange(layer.KeyInfoItems);     // Associate the KeyInfo to cloned object. Do NOT clone the KeyInfos. They are RzKeyInfo's that match up to LayerKeyItems, they are just a convenient structure to use
                cloned_layer.Host = clone;
                cloned_layer.GroupId = ++id;

                foreach (RzKeyInfo key in cloned_layer.KeyInfoItems)    // surface the new groupid out to the keys; do not clone the key; keys are referencing LayerKeyItem.Key which is shared by other references
                {
                    // The same key object now lists both the original group and this copy in
                    // AssociatedGroups.
                    key.AssociatedGroups.Add(cloned_layer);
                }

                // Groups without keys are left out, which can leave gaps in the ids. The dirty
                // flag is set as soon as any keyed group is copied.
                if (cloned_layer.KeyInfoItems.Count > 0) { clone._Groups.Add(cloned_layer); }
                if (clone.IsDirty == false) { clone.IsDirty = (cloned_layer.KeyInfoItems.Count > 0); }
            }

            return clone;
        }
    }
}
