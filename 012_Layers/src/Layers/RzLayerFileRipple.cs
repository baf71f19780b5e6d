/*
 * Models a ripple layer as a list of effect groups plus one custom pattern they all share.
 * RzLayerEffectRippleProperties holds the settings of one group. OnLoad builds a properties object
 * for each numbered group element, fills it from XML and points its Host back at the layer. It
 * then hands all groups and the layer's keys to MatchAllKeysToGroup. Groups reach the custom
 * pattern only through Host, so Host must be set before CustomPattern or SaveGroupProperties is
 * used. Saving, lookup, reordering and key disassociation go through static RzLayerFile helpers
 * that receive this layer's list.
 */
using Ixtelin.ChromaCoreManager.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Ixtelin.ChromaCoreManager.Layers
{
    public class RzLayerFileRipple: RzLayerFile
    {
        /// <summary>
        /// Groups returns this list itself, so a caller that changes the returned list changes the
        /// layer.
        /// </summary>
        private List<RzLayerEffectRippleProperties> _Groups = new List<RzLayerEffectRippleProperties> ();
        /// <summary>
        /// Starts empty rather than null, and the setter keeps it non-null, so
        /// IsCustomPatternAvailable can read IsEmpty directly.
        /// </summary>
        private RzPatternItem _CustomPattern = new RzPatternItem();

        public RzLayerFileRipple()
        {
            _LayerType = RzLayerTypes.Ripple;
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
            RzLayerEffectRippleProperties rzgroupitem;
            XElement xcustompattern;
            foreach(XElement xgroup in mainelement.Descendants(XMLDefines.XMLE_GROUP))
            {
                // Each group element is expected to carry the id attribute. An id that gives a
                // value below 0, including the -1 default, skips the group.
                groupid = RzConverter.SafeStringToInt (xgroup.Attribute(XMLDefines.XMLA_ID).Value, -1);
                if  ( groupid > -1) 
                {
                    rzgroupitem = new RzLayerEffectRippleProperties();
                    rzgroupitem.GroupId = groupid;
                    rzgroupitem.LoadGroupProperties(xgroup);
                    if (RzConverter.IsPatternCustom(rzgroupitem.PatternId))
                    {
                        // Only the first group whose pattern is custom supplies the pattern. Once
                        // it is non-empty, later custom groups reuse it.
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
            // Runs after all groups are loaded, so every group is present when the layer's keys in
            // _AllKeys are matched.
            RzLayerFile.MatchAllKeysToGroup<RzLayerEffectRippleProperties>(_Groups, _AllKeys);

        }

        protected override void OnSave(XElement mainelement)
        {
            RzLayerFile.SaveLayerProperties<RzLayerEffectRippleProperties> (mainelement, XMLDefines.XMLE_EFXRIPPLE, _Groups);
        }

        public List<RzLayerEffectRippleProperties> Groups
        {
            get
            {
                return _Groups;
            }
        }

        /// <summary>
        /// Whatever group the helper returns is rebound to this layer as Host before it is handed
        /// back.
        /// </summary>
        public override RzLayerEffectProperties GetGroup(RzLayerEffectProperties source)
        {
            RzLayerEffectRippleProperties destin = RzLayerFile.GetGroup(this, _Groups, source) as RzLayerEffectRippleProperties;
            destin.Host = this;
            return destin;
        }
        public override RzLayerEffectProperties GetGroup(RzKeyInfo keyinfo)
        {
            return RzLayerFile.GetGroup(_Groups, keyinfo);
        }

        public override void DisassociateGroups()
        {
            RzLayerFile.DisassociateGroupsFromKeys<RzLayerEffectRippleProperties>(_Groups);
        }
        public override void OrganizeGroupings()
        {
            RzLayerFile.ReorderGroups<RzLayerEffectRippleProperties>(this, _Groups);
        }

        /// <summary>
        /// Builds a new layer whose groups copy the settings, share the same key objects and take
        /// the custom pattern reference. Group ids count up from 0 for every source group, but a
        /// group without keys is dropped, so ids can skip. For example, source groups with 3, 0 and
        /// 2 keys become ids 0 and 2 in a two-group list. IsDirty becomes true once any kept group
        /// has keys.
        /// </summary>
        public override RzLayerFile Clone()
        {
            RzLayerFileRipple newlayer = new RzLayerFileRipple();
            RzLayerEffectRippleProperties newprop;
            int groupid = -1;
            foreach (RzLayerEffectRippleProperties item in _Groups)
            {
                newprop = RzLayerEffectRippleProperties.Clone(item);
                // The key objects are shared with the source, and the loop below adds the clone to
                // each key's AssociatedGroups. Those keys then list both the source group and its
                // copy.
                newprop.KeyInfoItems.AddRange(item.KeyInfoItems);
                newprop.Host = newlayer;
                (newprop.Host as RzLayerFileRipple).CustomPattern = item.CustomPattern;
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

    /// <summary>
    /// Settings of one ripple group. Unlike the starlight group, its LoadGroupProperties and
    /// SaveGroupProperties move every setting through XML.
    /// </summary>
    public class RzLayerEffectRippleProperties: RzLayerEffectProperties, IRzLayerPatternPreviewable
    {
        public string PatternId = RzChromaDefaults.PATTERNID;
        public double Width = 200.0f;
        public double Speed = 25f;
        public double Pause = 0.0f;
        public RzTriggerTypes Start = RzTriggerTypes.Keypress;
        public EndProperty End = new EndProperty(RzEndTypes.END_AFTER, 1);

        /// <summary>
        /// Reads the pattern from the hosting ripple layer, so Host must first be set to one.
        /// </summary>
        public RzPatternItem CustomPattern
        {
            get
            {
                return (this.Host as RzLayerFileRipple).CustomPattern;
            }
        }

        public override RzLayerTypes LayerType
        {
            get
            {
                return RzLayerTypes.Ripple;
            }
        }

        public static RzLayerEffectRippleProperties GetDefaults()
        {
            RzLayerEffectRippleProperties defaults = new RzLayerEffectRippleProperties();            
            return defaults;
        }

        /// <summary>
        /// An empty pattern id, -1 numbers, a None trigger and a NONE end mark each setting as
        /// having no value.
        /// </summary>
        public static RzLayerEffectRippleProperties GetNulledValueProperties()
        {
            return new RzLayerEffectRippleProperties()
            {
                PatternId = "",
                Width = -1,
                Speed = -1,
                Pause = -1,
                Start = RzTriggerTypes.None,
                End = new EndProperty(RzEndTypes.NONE, 0)
            };
        }

        public override Boolean Equals(RzLayerEffectProperties value)
        {
            RzLayerEffectRippleProperties Item = value as RzLayerEffectRippleProperties;
            return ( (Item != null) &&
                     (String.Compare(this.PatternId, Item.PatternId) == 0) &&
                     (this.Width == Item.Width) &&
                     (this.Speed == Item.Speed) &&
                     (this.Start == Item.Start) &&
                     (this.Pause == Item.Pause) &&
                     (this.End.EndType == Item.End.EndType) &&
                     (this.End.DoubleValue == Item.End.DoubleValue)
                   );
        }

        public static RzLayerEffectRippleProperties Clone(RzLayerEffectRippleProperties source)
        {
            if (source == null) return null;

            return new RzLayerEffectRippleProperties()
            {
                PatternId = source.PatternId,
                Width = source.Width,
                Speed = source.Speed,
                Start = source.Start,
                Pause = source.Pause,
                End = EndProperty.Clone(source.End)
            };
        }

	    // Loading and Saving
        public override void LoadGroupProperties(XElement group)
        {
            // The pattern element must exist, because First throws without one. Every other
            // element is optional and falls back to the default passed here, which can differ from
            // the field default. For example, a missing pause element gives a Pause of 1000 rather
            // than 0, and a missing width gives 100 rather than 200.
            XElement val1 = null;
            //patternid
            val1 = group.Descendants(XMLDefines.XMLE_PATTERN).First();
            this.PatternId = val1.ShallowValue().Trim();
            //width
            val1 = group.Descendants(XMLDefines.XMLE_WIDTH).FirstOrDefault();
            this.Width = RzConverter.SafeStringToDouble(((val1 != null) ? val1.Value : ""), 100.0f); 
            //speed
            val1 = group.Descendants(XMLDefines.XMLE_SPEED).FirstOrDefault();
            this.Speed = RzConverter.SafeStringToDouble(((val1 != null) ? val1.Value : ""), 10.0f); 
            //pause
            val1 = group.Descendants(XMLDefines.XMLE_PAUSE).FirstOrDefault();
            this.Pause = RzConverter.SafeStringToDouble(((val1 != null) ? val1.Value : ""), 1000.0f); 
            //start
            val1 = group.Descendants(XMLDefines.XMLE_TRIGGER).FirstOrDefault();
            this.Start = RzConverter.ToTriggerTypes(((val1 != null) ? val1.Value : "")); 
            //end
            val1 = group.Descendants(XMLDefines.XMLE_END).FirstOrDefault();
            // ToEndProperty receives null when the group has no end element.
            this.End = RzConverter.ToEndProperty(val1);
        }

        public override void SaveGroupProperties(XElement xeffect)
        {
            // A custom pattern id writes the host layer's pattern data instead of the id itself.
            if (RzConverter.IsPatternCustom(this.PatternId))
                xeffect.Add(RzConverter.ToElementValue (this.CustomPattern));
            else                 
                xeffect.Add(new XElement(XMLDefines.XMLE_PATTERN, this.PatternId));
            xeffect.Add(new XElement(XMLDefines.XMLE_WIDTH, this.Width.ToString()));
            xeffect.Add(new XElement(XMLDefines.XMLE_SPEED, this.Speed.ToString()));
            xeffect.Add(new XElement(XMLDefines.XMLE_PAUSE, this.Pause.ToString()));
            xeffect.Add(new XElement(XMLDefines.XMLE_TRIGGER, RzConverter.ToString(this.Start)));
            xeffect.Add(RzConverter.ToElementValue(this.End));
        }

	}
}
