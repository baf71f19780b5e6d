/*
 * Holds the color and duration of one reactive-effect group. It provides defaults and a nulled
 * form that flags the color and sets Duration to -1. Equals and Clone work field by field, and the
 * group can be loaded from and saved to its XML element.
 */
using Ixtelin.ChromaCoreManager.Common;
using System;
using System.Linq;
using System.Xml.Linq;

namespace Ixtelin.ChromaCoreManager.Layers
{
    public class RzLayerEffectReactiveProperties: RzLayerEffectProperties
    {

        public static RzLayerEffectReactiveProperties GetDefaults()
        {
            RzLayerEffectReactiveProperties defaults = new RzLayerEffectReactiveProperties();
            return defaults;
        }

        public override RzLayerTypes LayerType
        {
            get
            {
                return RzLayerTypes.Reactive;
            }
        }

        public RzRgbItem Color1 = new RzRgbItem(0, 255, 0, false);
        /// <summary>
        /// LoadGroupProperties passes 10 as the default when the duration element is missing, not
        /// this 1500.
        /// </summary>
        public double Duration = 1500.0f;

        public static RzLayerEffectReactiveProperties GetNulledValueProperties()
        {
            return new RzLayerEffectReactiveProperties()
            {
                Color1 = { IsNullPropertyValue = true},
                Duration = -1.0f
            };
        }

        /// <summary>
        /// Only Color1 and Duration are compared, and a null or differently typed argument gives
        /// false.
        /// </summary>
        public override Boolean Equals(RzLayerEffectProperties value)
        {
            RzLayerEffectReactiveProperties Item = value as RzLayerEffectReactiveProperties;
            return ( (Item != null) &&
                     (this.Color1.Equals(Item.Color1)) &&
                     (this.Duration == Item.Duration)
                   );
        }

        public static RzLayerEffectReactiveProperties Clone(RzLayerEffectReactiveProperties source)
        {
            if (source == null) return null;

            RzLayerEffectReactiveProperties OutputItem = new RzLayerEffectReactiveProperties();
            // Copies into the new instance's own color object. GroupId and Host are left for the
            // caller to set.
            OutputItem.Color1.Copy(source.Color1);
            OutputItem.Duration = source.Duration;
            return OutputItem;
        }

	    // Loading and Saving
        public override void LoadGroupProperties(XElement group)
        {
            XElement val1 = null;
            XAttribute xattr  = null;
            // A color element without the id attribute is treated as color 1, and elements with
            // any other id are skipped. When several elements match, the last one wins.
            foreach(XElement item in group.Descendants(XMLDefines.XMLE_COLOR)) 
            {
                xattr = item.Attribute(XMLDefines.XMLA_ID);
                if (xattr == null)
                {
                    this.Color1 = RzConverter.ToRgbItem(item);
                }
                else if (String.Compare(xattr.Value, "1") == 0)
                {
                    this.Color1 = RzConverter.ToRgbItem(item);
                }
            }
            //duration
            val1 = group.Descendants(XMLDefines.XMLE_DURATION).FirstOrDefault();
            this.Duration = RzConverter.SafeStringToDouble(((val1 != null) ? val1.Value : ""), 10.0f); 
        }

        public override void SaveGroupProperties(XElement xeffect)
        {
            // The color is always written with the random flag off and id 1, which
            // LoadGroupProperties reads back into Color1.
            xeffect.Add (RzConverter.ToElementValue(this.Color1, false, "1"));
            xeffect.Add(new XElement (XMLDefines.XMLE_DURATION, this.Duration.ToString()));
        }

	    public RzRgbItem GetColorPreview()
        {
            return this.Color1;
        }
    }
}
