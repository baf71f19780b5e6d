/*
 * Holds the settings of one starlight-effect group: a pattern id, width, speed, pause, start
 * trigger, end rule, duration and mode. The custom pattern itself is not stored here but read from
 * the hosting starlight layer. Equals and Clone cover every setting. LoadGroupProperties and
 * SaveGroupProperties move only the pattern, duration and mode through XML, so the other settings
 * keep their constructor values after a load.
 */
using Ixtelin.ChromaCoreManager.Common;
using System;
using System.Linq;
using System.Xml.Linq;

namespace Ixtelin.ChromaCoreManager.Layers
{
    public class RzLayerEffectStarlightProperties: RzLayerEffectProperties, IRzLayerPatternPreviewable
    {

        public string PatternId = RzChromaDefaults.PATTERNID_WAVE;
        public double Width = 200.0f;
        public double Speed = 25f;
        public double Pause = 0.0f;
        public RzTriggerTypes Start = RzTriggerTypes.Keypress;
        public EndProperty End = new EndProperty(RzEndTypes.END_AFTER, 1);
        public double Duration;
        public double mode;

        /// <summary>
        /// Reads the pattern from the host layer, so Host must first be set to a starlight layer.
        /// SaveGroupProperties uses it when PatternId names a custom pattern.
        /// </summary>
        public RzPatternItem CustomPattern
        {
            get
            {
                return (this.Host as RzLayerFileStarlight).CustomPattern;
            }
        }

        /// <summary>
        /// Sets the same values as the field initializers, plus a mode of 0 and a Duration taken
        /// from the TICK_7 duration setting.
        /// </summary>
        public RzLayerEffectStarlightProperties()
        {
            this.PatternId = RzChromaDefaults.PATTERNID_WAVE;
            this.Width = 200.0f;
            this.Speed = 25.0f;
            this.Pause = 0.0f;
            this.Start = RzTriggerTypes.Keypress;
            this.End = new EndProperty(RzEndTypes.END_AFTER, 1);
            this.mode = 0;
            this.Duration = RzChromaDefaults.GetDurationTime(RzDurationStarlightTicks.TICK_7);
        }

        public override RzLayerTypes LayerType
        {
            get
            {
                return RzLayerTypes.Starlight;
            }
        }

        public static RzLayerEffectStarlightProperties GetDefaults()
        {
            RzLayerEffectStarlightProperties defaults = new RzLayerEffectStarlightProperties();            
            return defaults;
        }

        /// <summary>
        /// An empty pattern id and -1 mark the pattern and the numbers as having no value, but
        /// Duration keeps the default TICK_7 time.
        /// </summary>
        public static RzLayerEffectStarlightProperties GetNulledValueProperties()
        {
            return new RzLayerEffectStarlightProperties()
            {
                PatternId = "",
                Width = -1,
                Speed = -1,
                Pause = -1,
                Start = RzTriggerTypes.None,
                End = new EndProperty(RzEndTypes.NONE, 0),
                Duration = RzChromaDefaults.GetDurationTime(RzDurationStarlightTicks.TICK_7),
                mode = -1
            };
        }

        public override Boolean Equals(RzLayerEffectProperties value)
        {
            RzLayerEffectStarlightProperties Item = value as RzLayerEffectStarlightProperties;
            // Pattern ids are compared case-sensitively with String.Compare, End by its type and
            // value, and the numbers by exact double equality.
            return ( (Item != null) &&
                     (String.Compare(this.PatternId, Item.PatternId) == 0) &&
                     (this.Width == Item.Width) &&
                     (this.Speed == Item.Speed) &&
                     (this.Start == Item.Start) &&
                     (this.Pause == Item.Pause) &&
                     (this.End.EndType == Item.End.EndType) &&
                     (this.End.DoubleValue == Item.End.DoubleValue) &&
                     (this.Duration == Item.Duration) &&
                     (this.mode == Item.mode)
                   );
        }

        /// <summary>
        /// Copies the settings only. GroupId, Host and keys are set by RzLayerFileStarlight.Clone.
        /// </summary>
        public static RzLayerEffectStarlightProperties Clone(RzLayerEffectStarlightProperties source)
        {
            if (source == null) return null;

            return new RzLayerEffectStarlightProperties()
            {
                PatternId = source.PatternId,
                Width = source.Width,
                Speed = source.Speed,
                Start = source.Start,
                Pause = source.Pause,
                End = EndProperty.Clone(source.End),
                Duration = source.Duration,
                mode = source.mode
            };
        }

	    // Loading and Saving
        public override void LoadGroupProperties(XElement group)
        {
            XElement val1 = null;
            //patternid
            val1 = group.Descendants(XMLDefines.XMLE_PATTERN).First();
            this.PatternId = val1.ShallowValue().Trim();
            //duration
            val1 = group.Descendants(XMLDefines.XMLE_DURATION).FirstOrDefault();
            // A missing duration or mode element passes an empty string, with 10 and 0 as the
            // default values.
            this.Duration = RzConverter.SafeStringToDouble(((val1 != null) ? val1.Value : ""), 10.0f); 
            //mode
            val1 = group.Descendants(XMLDefines.XMLE_MODE).FirstOrDefault();
            this.mode = RzConverter.SafeStringToDouble(((val1 != null) ? val1.Value : ""), 0.0f); 
        }

        public override void SaveGroupProperties(XElement xeffect)
        {
            // A custom pattern id is written as the host's pattern data instead of as the plain
            // id.
            if (RzConverter.IsPatternCustom(this.PatternId))
                xeffect.Add(RzConverter.ToElementValue (this.CustomPattern));
            else                 
                xeffect.Add(new XElement(XMLDefines.XMLE_PATTERN, this.PatternId));
            xeffect.Add(new XElement(XMLDefines.XMLE_DURATION, this.Duration.ToString()));
            xeffect.Add(new XElement(XMLDefines.XMLE_MODE, this.mode.ToString()));
        }

	}
}
