/*
 * Defines the base for a layer effect group and the fire effect's settings. A group keeps the
 * RzKeyInfo items it currently lights, and the consume methods move a key between groups through
 * the key's ActiveGroup. Subclasses read and write their settings on an effect XML element through
 * RzConverter. The fire class also supplies defaults, a variant with every value marked unset,
 * comparison and cloning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Ixtelin.ChromaCoreManager.Common;
using Microsoft.Win32;

namespace Ixtelin.ChromaCoreManager.Layers
{
    public abstract class RzLayerEffectProperties
    {
        public int GroupId = -1;
        private List<LayerKeyItem> _Keys = new List<LayerKeyItem>();
        public RzLayerFile Host;

        public List<LayerKeyItem> Keys	{ get { return _Keys; } }
        public List<RzKeyInfo> _KeyInfoItems = new List<RzKeyInfo>();

        public List<RzKeyInfo> KeyInfoItems { get { return _KeyInfoItems; } }

        /// <summary>
        /// Keys already active in this group are skipped, so none is added twice. Unlike
        /// ConsumeKey, this does not touch AssociatedGroups.
        /// </summary>
        public void ConsumeKeys(List<RzKeyInfo> keys)
        {
            foreach (RzKeyInfo keyitem in keys)
            {
                if (keyitem.ActiveGroup != this)//change group
                {
                    if (keyitem.ActiveGroup != null)
                        keyitem.ActiveGroup._KeyInfoItems.Remove(keyitem);//remove from old group
                    keyitem.ActiveGroup = this;
                    this.KeyInfoItems.Add(keyitem);//add to new group
                }
            }
        }
        /// <summary>
        /// Besides moving the key between the two KeyInfoItems lists, this swaps the old group for
        /// this one in the key's AssociatedGroups.
        /// </summary>
        public void ConsumeKey(RzKeyInfo key)
        {
            if (key.ActiveGroup != this)//change group
            {
                if(key.ActiveGroup != null) //has previous group
                {
                    key.ActiveGroup._KeyInfoItems.Remove(key);//remove from old group
                    key.AssociatedGroups.Remove(key.ActiveGroup);//remove old group 
                }
                key.ActiveGroup = this;
                key.AssociatedGroups.Add(this);//add to new group   
                this.KeyInfoItems.Add(key);//add to new group
            }
        }

        /// <summary>
        /// Removes the key from this group's list and associations but leaves the key's ActiveGroup
        /// unchanged.
        /// </summary>
        public void AbstainKey(RzKeyInfo key)
        {
            this.KeyInfoItems.Remove(key);
            key.AssociatedGroups.Remove(this);
        }

        public abstract bool Equals(RzLayerEffectProperties value);
        public abstract void LoadGroupProperties(XElement xeffect);
        public abstract void SaveGroupProperties(XElement xeffect);
        public abstract RzLayerTypes LayerType { get; }
    }

    public class RzLayerEffectFireProperties : RzLayerEffectProperties
    {
        public RzNullableBool IsRandom = new RzNullableBool(false);
        public RzRgbItem Color1 = new RzRgbItem(255, 128, 0, false);
        public RzRgbItem Color2 = new RzRgbItem(255, 0, 0, false);
        /// <summary>
        /// Milliseconds is not stated; 14000 is the same value LoadGroupProperties uses when no
        /// duration is present.
        /// </summary>
        public double	Duration = 14000;
        public RzTriggerTypes Start = RzTriggerTypes.Auto;
        public EndProperty End = new EndProperty(RzEndTypes.NEVER, 0);

        public override RzLayerTypes LayerType
        {
            get { return RzLayerTypes.Fire; }
        }

        public static RzLayerEffectFireProperties GetDefaults()
        {
            RzLayerEffectFireProperties properties = new RzLayerEffectFireProperties();
            return properties;
        }

        public static RzLayerEffectFireProperties GetNulledValueProperties()
        {
            // Every property is marked unset: flags on the colors and the random value, -1 for
            // Duration, and None for Start and End.
            RzLayerEffectFireProperties properties = new RzLayerEffectFireProperties();
            properties.IsRandom = new RzNullableBool(false);
            properties.IsRandom.IsNullPropertyValue = true;
            properties.Color1.IsNullPropertyValue = true;
            properties.Color2.IsNullPropertyValue = true;
            properties.Duration = -1;
            properties.Start = RzTriggerTypes.None;
            properties.End = new EndProperty(RzEndTypes.NONE, 0);
            return properties;
        }

        public override bool Equals(RzLayerEffectProperties value)
		{
			RzLayerEffectFireProperties properties = value as RzLayerEffectFireProperties;
			if (properties == null) return false;
            // RzRgbItem.Equals compares only R, G and B, so the colors' unset flags do not affect
            // the result. End is compared field by field.
            return (IsRandom.Equals(properties.IsRandom) &&
					Color1.Equals(properties.Color1) &&
					Color2.Equals(properties.Color2) &&
					Duration == properties.Duration &&
					Start == properties.Start &&
					End.EndType == properties.End.EndType &&
					End.DoubleValue == properties.End.DoubleValue);                    
		}

		public static RzLayerEffectFireProperties Clone(RzLayerEffectFireProperties source)
		{
			if (source == null) return null;
            RzLayerEffectFireProperties clone = new RzLayerEffectFireProperties();
			// The unset flag and value are copied into the clone's own IsRandom, and colors are
			// copied with Copy. The clone therefore shares no color or flag object with the
			// source.
			clone.IsRandom.IsNullPropertyValue = source.IsRandom.IsNullPropertyValue;
            clone.IsRandom.Value = source.IsRandom.Value;
			clone.Color1.Copy(source.Color1);
            clone.Color2.Copy(source.Color2);
			clone.Duration = source.Duration;
			clone.Start = source.Start;
			clone.End = EndProperty.Clone(source.End);
			return clone;
		}
        // Loads the color values
        public override void LoadGroupProperties(XElement group)
        {
            // Colors are told apart by their id attribute: "1" sets Color1 and the random flag,
            // "2" sets Color2. A color element without an id throws here. A color that is absent
            // keeps its current value.
            foreach (XElement xcolor in group.Descendants(XMLDefines.XMLE_COLOR))
            {
                XAttribute attrib = xcolor.Attribute(XMLDefines.XMLA_ID);
                if (string.Compare(attrib.Value, "1") == 0)
                {
                    Color1 = RzConverter.ToRgbItem(xcolor);
                    IsRandom = RzConverter.ToColorRandom(xcolor);
                }
                else if (string.Compare(attrib.Value, "2") == 0)
                {
                    Color2 = RzConverter.ToRgbItem(xcolor);
                }
            }
            XElement val1 = group.Descendants(XMLDefines.XMLE_DURATION).FirstOrDefault();
            // A missing or unparsable duration becomes 14000. A missing trigger becomes None, and
            // a missing end element becomes NONE.
            Duration = RzConverter.SafeStringToDouble(((val1 != null) ? val1.Value : ""), 14000);
            val1 = group.Descendants(XMLDefines.XMLE_TRIGGER).FirstOrDefault();
            Start = RzConverter.ToTriggerTypes(((val1 != null) ? val1.Value : ""));
            End = RzConverter.ToEndProperty(group.Descendants(XMLDefines.XMLE_END).FirstOrDefault());
        }
        // Saves the color values
        public override void SaveGroupProperties(XElement xeffect)
        {
            // The same random flag is written on both colors, with an unset flag written as "0".
            // Only the flag on color "1" is read back.
            xeffect.Add(RzConverter.ToElementValue(Color1, IsRandom.IsNullPropertyValue ? false : IsRandom.Value, "1"));
            xeffect.Add(RzConverter.ToElementValue(Color2, IsRandom.IsNullPropertyValue ? false : IsRandom.Value, "2"));
            xeffect.Add(new XElement(XMLDefines.XMLE_DURATION, Duration.ToString()));
            xeffect.Add(new XElement(XMLDefines.XMLE_TRIGGER, RzConverter.ToString(Start)));
            xeffect.Add(RzConverter.ToElementValue(End));
        }
    }
}
