/*
 * Models a starlight layer the same way as the ripple layer: a list of starlight groups and one
 * custom pattern they reach through Host. OnLoad creates and fills a group for each group element
 * with a non-negative id and binds it to the layer. It then passes all groups with _AllKeys to
 * MatchAllKeysToGroup. Clone rebuilds the groups with fresh ids. Saving, lookup, reordering and
 * disassociation are delegated to static RzLayerFile helpers.
 */
using Ixtelin.ChromaCoreManager.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Ixtelin.ChromaCoreManager.Layers
{
    public class RzLayerFileStarlight: RzLayerFile
    {
        private List<RzLayerEffectStarlightProperties> _Groups = new List<RzLayerEffectStarlightProperties> ();
        /// <summary>
        /// The setter keeps this non-null by swapping null for an empty pattern, so
        /// IsCustomPatternAvailable can read IsEmpty directly.
        /// </summary>
        private RzPatternItem _CustomPattern = new RzPatternItem();

        public RzLayerFileStarlight()
        {
            _LayerType = RzLayerTypes.Starlight;
        }

        public bool IsCustomPatternAvailable
        {
            get
            {
                return !_CustomPattern.IsEmpty;
            }
        }

        public RzPatternItem CustomPattern
        {
            set
            {
                _CustomPattern = value;
                if (_CustomPattern == null)
                    _CustomPattern = new RzPatternItem();
            }
            get
            {
                return _CustomPattern;
            }
        }

        protected override void OnLoad(XElement mainelement)
        {
            int groupid;
            RzLayerEffectStarlightProperties rzgroupitem;
            XElement xcustompattern;
            foreach(XElement xgroup in mainelement.Descendants(XMLDefines.XMLE_GROUP))
            {
                // Each group element is expected to have the id attribute. Ids below 0, including
                // the -1 default, skip the group.
                groupid = RzConverter.SafeStringToInt (xgroup.Attribute(XMLDefines.XMLA_ID).Value, -1);
                if  ( groupid > -1) 
                {
                    rzgroupitem = new RzLayerEffectStarlightProperties();
                    rzgroupitem.GroupId = groupid;
                    rzgroupitem.LoadGroupProperties(xgroup);
                    if (RzConverter.IsPatternCustom(rzgroupitem.PatternId))
                    {
                        // Only the first custom-pattern group fills the shared pattern, and later
                        // ones keep it.
                        if ((_CustomPattern == null) || (_CustomPattern.IsEmpty))
                        {
                            xcustompattern = xgroup.Descendants(XMLDefines.XMLE_PATTERN).First();
                            _CustomPattern = RzConverter.ToCustomPattern(xcustompattern);
                        }
                    }
                    rzgroupitem.Host = this;
                    _Groups.Add(rzgroupitem);

                }
            }
            // Runs once after the loop, so the key matching sees all loaded groups.
            RzLayerFile.MatchAllKeysToGroup<RzLayerEffectStarlightProperties>(_Groups, _AllKeys);

        }

        protected override void OnSave(XElement mainelement)
        {
            RzLayerFile.SaveLayerProperties<RzLayerEffectStarlightProperties> (mainelement, XMLDefines.XMLE_EFXSTARLIGHT, _Groups);
        }

        public List<RzLayerEffectStarlightProperties> Groups
        {
            get
            {
                return _Groups;
            }
        }

        public override RzLayerEffectProperties GetGroup(RzLayerEffectProperties source)
        {
            // The returned group gets this layer as Host so that its CustomPattern lookup works.
            RzLayerEffectStarlightProperties destin = RzLayerFile.GetGroup(this, _Groups, source) as RzLayerEffectStarlightProperties;
            destin.Host = this;
            return destin;
        }

        public override RzLayerEffectProperties GetGroup(RzKeyInfo keyinfo)
        {
            return RzLayerFile.GetGroup(_Groups, keyinfo);
        }
        public override void DisassociateGroups()
        {
            RzLayerFile.DisassociateGroupsFromKeys<RzLayerEffectStarlightProperties>(_Groups);
        }
        public override void OrganizeGroupings()
        {
            RzLayerFile.ReorderGroups<RzLayerEffectStarlightProperties>(this, _Groups);
        }

        /// <summary>
        /// Ids are handed out as 0, 1, 2 by source position even when a group without keys is left
        /// out, so the kept list can show gaps. IsDirty turns true once a kept group has keys.
        /// </summary>
        public override RzLayerFile Clone()
        {
            RzLayerFileStarlight newlayer = new RzLayerFileStarlight();
            RzLayerEffectStarlightProperties newprop;
            int groupid = -1;
            foreach (RzLayerEffectStarlightProperties item in _Groups)
            {
                newprop = RzLayerEffectStarlightProperties.Clone(item);
                // The source's key objects are reused, and each one gains the new group in
                // AssociatedGroups alongside its existing groups.
                newprop.KeyInfoItems.AddRange(item.KeyInfoItems);
                newprop.Host = newlayer;
                (newprop.Host as RzLayerFileStarlight).CustomPattern = item.CustomPattern;
                newprop.GroupId = ++groupid;
                foreach (RzKeyInfo rzkey in newprop.KeyInfoItems)
                {
                    rzkey.AssociatedGroups.Add(newprop);
                }
                if (newprop.KeyInfoItems.Count > 0)
                {
                    newlayer._Groups.Add(newprop);
                }
                if (!newlayer.IsDirty)
                    newlayer.IsDirty = (newprop.KeyInfoItems.Count > 0);
            }
            return newlayer;
        }
    }

}
