/*
 * Holds the breathing-effect groups of one layer. OnLoad builds one group for each valid XML group
 * element and then ties the layer's keys to those groups, and OnSave writes them back under the
 * breathing element. The remaining overrides pass the typed list to shared base helpers. Clone
 * builds a new layer whose groups are copies renumbered from zero but reuse the same key objects,
 * so every key ends up listed against both the original and the cloned group.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;

using Ixtelin.ChromaCoreManager.Common;

namespace Ixtelin.ChromaCoreManager.Layers
{
    public class RzLayerFileBreathing : RzLayerFile
    {
        /// <summary>
        /// The Groups property returns this same list instance, not a copy, so callers that add or
        /// remove entries change the layer directly.
        /// </summary>
        private List<RzLayerEffectBreathingProperties> _Groups = new List<RzLayerEffectBreathingProperties>();

        public RzLayerFileBreathing()
        {
            _LayerType = RzLayerTypes.Breathing;
        }

        public List<RzLayerEffectBreathingProperties> Groups
        {
            get { return _Groups; }
        }

        protected override void OnLoad(XElement mainelement)
        {
            foreach (XElement subelement in mainelement.Descendants(XMLDefines.XMLE_GROUP))
            {
                // Any id that converts to -1 or lower causes the element to be skipped; for
                // example, id "4" yields GroupId 4.
                int sid = RzConverter.SafeStringToInt( subelement.Attribute(XMLDefines.XMLA_ID).Value , -1);
                if( sid > -1 )
                {
                    RzLayerEffectBreathingProperties breathprops = new RzLayerEffectBreathingProperties();
                    breathprops.GroupId = sid;
                    // GroupId is set before the element's own properties are read, and Host is set
                    // before the group joins the list.
                    breathprops.LoadGroupProperties(subelement);
                    breathprops.Host = this;
                    _Groups.Add(breathprops);
                }
            }

            // This runs once, after the loop, so each key in _AllKeys is matched against the
            // complete set of loaded groups.
            MatchAllKeysToGroup<RzLayerEffectBreathingProperties>(_Groups, this._AllKeys);
        }
        
        protected override void OnSave(XElement mainelement)
        {
            SaveLayerProperties<RzLayerEffectBreathingProperties>(mainelement, XMLDefines.XMLE_EFXBREATHING, _Groups);
        }

        public override RzLayerEffectProperties GetGroup(RzKeyInfo keyinfo)
        {
            return GetGroup<RzLayerEffectBreathingProperties>(_Groups, keyinfo);
        }

        public override RzLayerEffectProperties GetGroup(RzLayerEffectProperties source)
        {
            RzLayerEffectBreathingProperties group = GetGroup<RzLayerEffectBreathingProperties>(this, _Groups, source) as RzLayerEffectBreathingProperties;
            group.Host = this;   // the group is default constructed via GetGroup<GroupType>(); so we need to host it

            return group;
        }

        public override void DisassociateGroups()
        {
            DisassociateGroupsFromKeys<RzLayerEffectBreathingProperties>(_Groups);
        }

        public override void OrganizeGroupings()
        {
            ReorderGroups<RzLayerEffectBreathingProperties>(this, _Groups);
        }

        public override RzLayerFile Clone()
        {
            RzLayerFileBreathing clone = new RzLayerFileBreathing();

            // Ids restart at 0 and increase for every source group, including groups that are
            // dropped later: groups holding 2, 0 and 3 keys get ids 0, 1 and 2, and only 0 and 2
            // are kept.
            int id = -1;
            foreach (RzLayerEffectBreathingProperties layer in this._Groups)
            {
                RzLayerEffectBreathingProperties cloned_layer = RzLayerEffectBreathingProperties.Clone(layer);
                cloned_layer.KeyInfoItems.AddRange(layer.KeyInfoItems);     // Associate the KeyInfo to cloned object. Do NOT clone the KeyInfos. They are RzKeyInfo's that match up to LayerKeyItems, they are just a convenient structure to use
                cloned_layer.Host = clone;
                cloned_layer.GroupId = ++id;

                foreach (RzKeyInfo key in cloned_layer.KeyInfoItems)    // surface the new groupid out to the keys; do not clone the key; keys are referencing LayerKeyItem.Key which is shared by other references
                {
                    key.AssociatedGroups.Add(cloned_layer);
                }

                // A keyless group is not added, and nothing links to it. IsDirty turns true at the
                // first kept group and stays true, so a layer with no keyed groups clones with
                // IsDirty false.
                if (cloned_layer.KeyInfoItems.Count > 0) { clone._Groups.Add(cloned_layer); }
                if (clone.IsDirty == false) { clone.IsDirty = (cloned_layer.KeyInfoItems.Count > 0); }
            }

            return clone;
        }
    }
}
