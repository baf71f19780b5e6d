/*
 * Holds the reactive-effect groups of one layer. Loading reads XML group elements with a
 * non-negative id, hosts each group here, and then associates the layer's keys with the finished
 * list. Saving writes the groups under the reactive element, while lookup, disassociation and
 * reordering go through generic base helpers. Clone yields a layer whose renumbered group copies
 * share the original key objects.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;

using Ixtelin.ChromaCoreManager.Common;

namespace Ixtelin.ChromaCoreManager.Layers
{
    public class RzLayerFileReactive : RzLayerFile
    {
        /// <summary>
        /// The Groups property exposes this list itself, so outside edits act on the layer's own
        /// groups.
        /// </summary>
        private List<RzLayerEffectReactiveProperties> _Groups = new List<RzLayerEffectReactiveProperties>();

        public RzLayerFileReactive()
        {
            // The layer type is fixed to Reactive for every instance.
            _LayerType = RzLayerTypes.Reactive;
        }

        public List<RzLayerEffectReactiveProperties> Groups
        {
            get { return _Groups; }
        }

        protected override void OnLoad(XElement mainelement)
        {
            foreach (XElement subelement in mainelement.Descendants(XMLDefines.XMLE_GROUP))
            {
                // Ids that convert to -1 or lower are skipped, so an element whose id yields -1
                // contributes no group, while "2" gives GroupId 2.
                int sid = RzConverter.SafeStringToInt( subelement.Attribute(XMLDefines.XMLA_ID).Value , -1);
                if( sid > -1 )
                {
                    RzLayerEffectReactiveProperties reactprops = new RzLayerEffectReactiveProperties();
                    reactprops.GroupId = sid;
                    reactprops.LoadGroupProperties(subelement);
                    reactprops.Host = this;
                    _Groups.Add(reactprops);
                }
            }

            // This must follow the loop so that keys see every group; matching earlier would miss
            // groups that are added later.
            MatchAllKeysToGroup<RzLayerEffectReactiveProperties>(_Groups, this._AllKeys);
        }

        protected override void OnSave(XElement mainelement)
        {
            SaveLayerProperties<RzLayerEffectReactiveProperties>(mainelement, XMLDefines.XMLE_EFXREACTIVE, _Groups);
        }

        public override RzLayerEffectProperties GetGroup(RzLayerEffectProperties source)
        {
            // The source group and this layer go to the base helper, and the result is hosted here
            // before it is returned.
            RzLayerEffectReactiveProperties group = GetGroup<RzLayerEffectReactiveProperties>(this, _Groups, source) as RzLayerEffectReactiveProperties;
            group.Host = this;   // the group is default constructed via GetGroup<GroupType>(); so we need to host it

            return group;
        }

        public override RzLayerEffectProperties GetGroup(RzKeyInfo keyinfo)
        {
            return GetGroup<RzLayerEffectReactiveProperties>(_Groups, keyinfo);
        }

        public override void DisassociateGroups()
        {
            DisassociateGroupsFromKeys<RzLayerEffectReactiveProperties>(_Groups);
        }

        public override void OrganizeGroupings()
        {
            ReorderGroups<RzLayerEffectReactiveProperties>(this, _Groups);
        }

        public override RzLayerFile Clone()
        {
            RzLayerFileReactive clone = new RzLayerFileReactive();

            // The counter starts at -1 and is pre-incremented, so the first copied group gets id 0
            // and later ones follow loop order.
            int id = -1;
            foreach (RzLayerEffectReactiveProperties layer in this._Groups)
            {
                RzLayerEffectReactiveProperties cloned_layer = RzLayerEffectReactiveProperties.Clone(layer);
                cloned_layer.KeyInfoItems.AddRange(layer.KeyInfoItems);     // Associate the KeyInfo to cloned object. Do NOT clone the KeyInfos. They are RzKeyInfo's that match up to LayerKeyItems, they are just a convenient structure to use
                cloned_layer.Host = clone;
                cloned_layer.GroupId = ++id;

                foreach (RzKeyInfo key in cloned_layer.KeyInfoItems)    // surface the new groupid out to the keys; do not clone the key; keys are referencing LayerKeyItem.Key which is shared by other references
                {
                    // Keys are shared rather than cloned, so each key gains the copy alongside its
                    // existing groups.
                    key.AssociatedGroups.Add(cloned_layer);
                }

                // Only groups that have keys enter the clone, though their ids were already
                // assigned, so three source groups with the middle one empty end up with ids 0 and
                // 2. IsDirty stays true once any group is kept.
                if (cloned_layer.KeyInfoItems.Count > 0) { clone._Groups.Add(cloned_layer); }
                if (clone.IsDirty == false) { clone.IsDirty = (cloned_layer.KeyInfoItems.Count > 0); }
            }

            return clone;
        }
    }
}
