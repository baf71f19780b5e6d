/*
 * Holds the settings of one static-layer group, which is a single colour that defaults to green
 * (0, 255, 0). LoadGroupProperties takes the colour from the group's first colour element,
 * SaveGroupProperties writes it back, and Equals, Clone and the colour preview use only that
 * colour.
 */
using System.Xml.Linq;
using System.Linq;

using Ixtelin.ChromaCoreManager.Common;

namespace Ixtelin.ChromaCoreManager.Layers
{
    public class RzLayerEffectStaticProperties : RzLayerEffectProperties, IRzLayerColorPreviewable
    {
        public RzLayerEffectStaticProperties(): base()
        {
            Color = new RzRgbItem(0, 255, 0, false);
        }

        public override RzLayerTypes LayerType { get { return RzLayerTypes.Static; } }
        #region Templates
        public static RzLayerEffectStaticProperties GetDefaults()
        {
            RzLayerEffectStaticProperties prop = new RzLayerEffectStaticProperties();
            return prop;
        }
        public static RzLayerEffectStaticProperties GetNulledValueProperties()
        {
            RzLayerEffectStaticProperties prop = new RzLayerEffectStaticProperties();
            // Same default colour as GetDefaults, but flagged as a null property value.
            prop.Color.IsNullPropertyValue = true;
            return prop;
        }
        #endregion
        #region Data Attributes
        public RzRgbItem Color;
        #endregion
        #region Methods
        public override bool Equals(RzLayerEffectProperties value)
        {
            RzLayerEffectStaticProperties op = value as RzLayerEffectStaticProperties;
            if (op == null)
                return false;

            return (Color.Equals(op.Color));
        }
        /// <summary>
        /// Copies only the colour; the caller sets GroupId, Host and key infos, as the layer's
        /// Clone does.
        /// </summary>
        public static RzLayerEffectStaticProperties Clone(RzLayerEffectStaticProperties source)
        {
            if (source == null)
                return null;

            RzLayerEffectStaticProperties op = new RzLayerEffectStaticProperties();
            // The constructor has already made the clone's own colour object, and Copy fills it
            // from the source.
            op.Color.Copy(source.Color);
            return op;
        }
        public override void LoadGroupProperties(XElement group)
        {
            XElement el = null;
            // A group without a colour element throws here.
            el = group.Descendants(XMLDefines.XMLE_COLOR).First();
            Color = RzConverter.ToRgbItem(el);

        }
        public override void SaveGroupProperties(XElement xeffect)
        {
            xeffect.Add(RzConverter.ToElementValue(Color, false));
        }
        public RzRgbItem GetColorPreview()
        {
            return Color;
        }
        #endregion
    }
}
