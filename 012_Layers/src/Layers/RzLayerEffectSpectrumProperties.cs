/*
 * Stands for a spectrum-cycling group that carries no settings of its own. Its defaults and its
 * nulled form are both a plain new instance, and loading and saving leave the XML untouched.
 */
using Ixtelin.ChromaCoreManager.Common;
using System;
using System.Xml.Linq;

namespace Ixtelin.ChromaCoreManager.Layers
{
    public class RzLayerEffectSpectrumProperties: RzLayerEffectProperties
    {
        public override RzLayerTypes LayerType
        {
            get
            {
                return RzLayerTypes.SpectrumCycling;
            }
        }

        public static RzLayerEffectSpectrumProperties GetDefaults()
        {
            RzLayerEffectSpectrumProperties defaults = new RzLayerEffectSpectrumProperties();
            return defaults;
        }

        public static RzLayerEffectSpectrumProperties GetNulledValueProperties()
        {
            RzLayerEffectSpectrumProperties NewItem = new RzLayerEffectSpectrumProperties();
            return NewItem;
        }

        public override Boolean Equals(RzLayerEffectProperties value)
        {
            // Returns false for every argument, the same instance included, so no two spectrum
            // groups compare equal.
            return false;
        }

	    // Loading and Saving
        public override void LoadGroupProperties(XElement group)
        {
        }

        public override void SaveGroupProperties(XElement xeffect)
        {
        }
    }
}
