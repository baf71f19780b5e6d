/*
 * Holds the settings of one breathing-effect group and moves them to and from the group's XML
 * element. The settings are a random flag, two colors, a duration, a start trigger and an end
 * rule. GetDefaults returns the field initial values, and GetNulledValueProperties marks each
 * setting as having no value. Clone copies every setting that Equals compares, so a copy compares
 * equal to its source. LoadGroupProperties overwrites the fields from a group element, and
 * SaveGroupProperties appends child elements for them.
 */
using Ixtelin.ChromaCoreManager.Common;
using System;
using System.Linq;
using System.Xml.Linq;

namespace Ixtelin.ChromaCoreManager.Layers
{
    public class RzLayerEffectBreathingProperties: RzLayerEffectProperties
    {
        public RzNullableBool IsRandom = new RzNullableBool(false);
        public RzRgbItem Color1 = new RzRgbItem(0, 255, 0, false);
        public RzRgbItem Color2 = new RzRgbItem(0, 255, 0, false);
        /// <summary>
        /// The double takes the float literal exactly. LoadGroupProperties passes 10 as the default
        /// when the group has no duration element, not this 14000.
        /// </summary>
        public double Duration = 14000.0f;
        public RzTriggerTypes Start = RzTriggerTypes.Auto;
        public EndProperty End = new EndProperty(RzEndTypes.NEVER, 0);

        public override RzLayerTypes LayerType
        {
            get
            {
                return RzLayerTypes.Breathing;
            }
        }

        public static RzLayerEffectBreathingProperties GetDefaults()
        {
            RzLayerEffectBreathingProperties defaults = new RzLayerEffectBreathingProperties();
            return defaults;
        }

        /// <summary>
        /// The no-value markers are IsNullPropertyValue on the flag and both colors, a Duration of
        /// -1, a Start of None and an End of NONE with 0.
        /// </summary>
        public static RzLayerEffectBreathingProperties GetNulledValueProperties()
        {

            RzLayerEffectBreathingProperties NewItem = new RzLayerEffectBreathingProperties();
            // The flag gets a fresh instance before it is marked, while the colors are marked on
            // the instances the constructor already made.
            NewItem.IsRandom = new RzNullableBool(false);
            NewItem.IsRandom.IsNullPropertyValue = true;
            NewItem.Color1.IsNullPropertyValue = true;
            NewItem.Color2.IsNullPropertyValue = true;
            NewItem.Duration = -1.0f;
            NewItem.Start = RzTriggerTypes.None;
            NewItem.End = new EndProperty(RzEndTypes.NONE, 0);
            return NewItem;
        }

        /// <summary>
        /// Returns false for null or another properties type. End is compared by its type and value
        /// rather than by reference, and Duration by exact double equality.
        /// </summary>
        public override Boolean Equals(RzLayerEffectProperties value)
        {
            RzLayerEffectBreathingProperties Item = value as RzLayerEffectBreathingProperties;
            return ( (Item != null) &&
                     (this.IsRandom.Equals(Item.IsRandom)) &&
                     (this.Color1.Equals(Item.Color1)) &&
                     (this.Color2.Equals(Item.Color2) ) &&
                     (this.Duration == Item.Duration) &&
                     (this.Start == Item.Start) &&
                     (this.End.EndType == Item.End.EndType) &&
                     (this.End.DoubleValue == Item.End.DoubleValue) );
        }

        /// <summary>
        /// Only the effect settings are copied, into the new instance's own flag and color objects.
        /// GroupId and Host are not copied.
        /// </summary>
        public static RzLayerEffectBreathingProperties Clone(RzLayerEffectBreathingProperties source)
        {
            if (source == null) return null;

            RzLayerEffectBreathingProperties OutputItem = new RzLayerEffectBreathingProperties();
            OutputItem.IsRandom.IsNullPropertyValue = source.IsRandom.IsNullPropertyValue;
            OutputItem.IsRandom.Value = source.IsRandom.Value;
            OutputItem.Color1.Copy(source.Color1);
            OutputItem.Color2.Copy(source.Color2);
            OutputItem.Duration = source.Duration;
            OutputItem.Start = source.Start;
            OutputItem.End = EndProperty.Clone(source.End);
            return OutputItem;
        }

	    // Loading and Saving
        public override void LoadGroupProperties(XElement group)
        {            
            XElement val1 = null;
            XAttribute xattr  = null;
            // Descendants searches every depth under the group, and each color element is expected
            // to carry the id attribute. Id 1 fills Color1 and the random flag, and id 2 fills
            // Color2. Other ids are ignored, and a later element with the same id overwrites an
            // earlier one.
            foreach(XElement item in group.Descendants(XMLDefines.XMLE_COLOR)) 
            {
                xattr = item.Attribute(XMLDefines.XMLA_ID);
                if (String.Compare(xattr.Value, "1") == 0)
                {
                    this.Color1 = RzConverter.ToRgbItem(item);
                    this.IsRandom = RzConverter.ToColorRandom(item);
                }
                else if (String.Compare(xattr.Value, "2") == 0)
                {
                    this.Color2 = RzConverter.ToRgbItem(item);
                }
            }

            //duration
            val1 = group.Descendants(XMLDefines.XMLE_DURATION).FirstOrDefault();
            this.Duration = RzConverter.SafeStringToDouble(((val1 != null) ? val1.Value : ""), 10.0f); 
            //start
            val1 = group.Descendants(XMLDefines.XMLE_TRIGGER).FirstOrDefault();
            this.Start = RzConverter.ToTriggerTypes(((val1 != null) ? val1.Value : "")); 
            //end
            val1 = group.Descendants(XMLDefines.XMLE_END).First();
            this.End = RzConverter.ToEndProperty(val1);
        }
        public override void SaveGroupProperties(XElement xeffect)
        {
            // Both color elements carry the same random flag, written as false when the flag has
            // no value. On load only the flag on color 1 is read back.
            xeffect.Add (RzConverter.ToElementValue(this.Color1, !this.IsRandom.IsNullPropertyValue ? this.IsRandom.Value: false, "1"));
            xeffect.Add (RzConverter.ToElementValue(this.Color2, !this.IsRandom.IsNullPropertyValue ? this.IsRandom.Value: false, "2"));
            xeffect.Add(new XElement (XMLDefines.XMLE_DURATION, this.Duration.ToString()));
            xeffect.Add(new XElement (XMLDefines.XMLE_TRIGGER, RzConverter.ToString(this.Start)));
            xeffect.Add(RzConverter.ToElementValue(this.End));
        }
    }
}
