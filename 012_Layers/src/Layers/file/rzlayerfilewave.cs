/*
 * Describes a wave layer. The file class keeps a list of wave groups and one custom pattern shared
 * by the whole layer, and the properties class reads and writes a single group's wave settings. On
 * load, each group element with a valid id fills its settings first; the first group whose pattern
 * id is custom then supplies the layer's custom pattern, and keys are matched to groups last. A
 * group reaches its custom pattern through its Host, so Host must be a wave layer file before
 * CustomPattern is read or a custom group is saved.
 */
using System.Xml.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

using Ixtelin.ChromaCoreManager.Common;

namespace Ixtelin.ChromaCoreManager.Layers
{
    public class RzLayerFileWave : RzLayerFile
    {
        #region Constructor
        public RzLayerFileWave()
            : base()
        {
            _LayerType = RzLayerTypes.Wave;
        }
        #endregion
        #region Data Members
        /// <summary>
        /// Never null: the setter replaces null with an empty pattern, so IsEmpty can be read
        /// without a null check.
        /// </summary>
        private RzPatternItem _CustomPattern = new RzPatternItem();
        private List<RzLayerEffectWaveProperties> _Groups = new List<RzLayerEffectWaveProperties>();
        #endregion
        #region Members
        public bool IsCustomPatternAvailable
        {
            get
            {
                return !_CustomPattern.IsEmpty;
            }
        }
        public RzPatternItem CustomPattern
        {
            get { return _CustomPattern; }
            set 
            { 
                _CustomPattern = value;
                if (_CustomPattern == null)
                    _CustomPattern = new RzPatternItem();
            }
        }
        #endregion
        #region Serialization
        protected override void OnLoad(XElement mainelement)
        {
            int groupid;
            RzLayerEffectWaveProperties prop;
            XElement el;
            foreach (XElement all in mainelement.Descendants(XMLDefines.XMLE_GROUP))
            {
                // A group element without an id attribute throws; a non-numeric id becomes -1 and
                // the element is skipped.
                groupid = RzConverter.SafeStringToInt(all.Attribute(XMLDefines.XMLA_ID).Value, -1);

                if(groupid > -1)
                {
                    prop = new RzLayerEffectWaveProperties();
                    prop.GroupId = groupid;
                    prop.LoadGroupProperties(all);

                    //Use the first custom tilegrid we can
                    if (RzConverter.IsPatternCustom(prop.PatternId))
                    {
                        // Only the first custom group fills the layer pattern; later custom groups
                        // reuse it, and their own pattern elements are not read.
                        if (_CustomPattern == null || _CustomPattern.IsEmpty)
                        {
                            // LoadGroupProperties has already required a pattern element in this
                            // group, so First finds one here.
                            el = all.Descendants(XMLDefines.XMLE_PATTERN).First();
                            _CustomPattern = RzConverter.ToCustomPattern(el);
                        }
                    }

                    prop.Host = this;
                    _Groups.Add(prop);
                }
            }

            // Runs after every group is built, so keys are matched against the full list.
            MatchAllKeysToGroup(_Groups, _AllKeys);
        }
        protected override void OnSave(XElement mainelement)
        {
            SaveLayerProperties(mainelement,
                                XMLDefines.XMLE_EFXWAVE,
                                _Groups);
        }
        public List<RzLayerEffectWaveProperties> Groups { get { return _Groups; } }
        public override RzLayerEffectProperties GetGroup(RzLayerEffectProperties source)
        {
            RzLayerEffectWaveProperties prop = GetGroup(this, _Groups, source) as RzLayerEffectWaveProperties;
            prop.Host = this;
            return prop;
        }
        public override RzLayerEffectProperties GetGroup(RzKeyInfo keyinfo)
        {
            return GetGroup(_Groups, keyinfo);
        }
        public override void DisassociateGroups()
        {
            DisassociateGroupsFromKeys(_Groups);
        }
        public override void OrganizeGroupings()
        {
            ReorderGroups(this, _Groups);
        }
        #endregion
        #region Clone
        public override RzLayerFile Clone()
        {
            RzLayerFileWave file = new RzLayerFileWave();
            int id = -1;
            RzLayerEffectWaveProperties clone;
            foreach(RzLayerEffectWaveProperties prop in _Groups)
            {
                clone = RzLayerEffectWaveProperties.Clone(prop);
                clone.KeyInfoItems.AddRange(prop.KeyInfoItems);
                clone.Host = file;
                ((RzLayerFileWave)clone.Host).CustomPattern = prop.CustomPattern;
                // Ids run 0, 1, 2 over all source groups, including those later dropped for having
                // no keys, so the kept ids can skip numbers.
                clone.GroupId = ++id;

                foreach (RzKeyInfo inf in clone.KeyInfoItems)
                    inf.AssociatedGroups.Add(clone);

                if (clone.KeyInfoItems.Count > 0)
                    file._Groups.Add(clone);

                if (file.IsDirty == false)
                    file.IsDirty = clone.KeyInfoItems.Count > 0;
            }

            return file;
        }
        #endregion
    }
    public class RzLayerEffectWaveProperties : RzLayerEffectProperties, IRzLayerPatternPreviewable
    {
        #region Templates
        public static RzLayerEffectWaveProperties GetDefaults()
        {
            RzLayerEffectWaveProperties prop = new RzLayerEffectWaveProperties();
            return prop;
        }
        /// <summary>
        /// Builds a template whose fields hold -1, an empty pattern id, no trigger, a NONE end and
        /// a Split flagged as null, in place of usable wave settings.
        /// </summary>
        public static RzLayerEffectWaveProperties GetNulledValueProperties()
        {
            RzLayerEffectWaveProperties prop = new RzLayerEffectWaveProperties();
            prop.PatternId = "";
            prop.Width = -1;
            prop.Speed = -1;
            prop.Pause = -1;
            prop.Angle = -1;
            prop.Split.IsNullPropertyValue = true;
            prop.Start = RzTriggerTypes.None;
            prop.End = new EndProperty(RzEndTypes.NONE, 0);
            return prop;
        }
        #endregion

        #region Data Attributes
        /// <summary>
        /// These defaults apply to new instances; LoadGroupProperties uses different fallbacks when
        /// an element is missing: width 100, speed 10, pause 1000, angle 0.
        /// </summary>
        public string PatternId = RzChromaDefaults.PATTERNID_WAVE;
        public double Width = 150;
        public double Speed = 25;
        public double Angle = 90;
        public double Pause;
        public RzNullableBool Split = new RzNullableBool(false);
        public RzTriggerTypes Start = RzTriggerTypes.Auto;
        public EndProperty End = new EndProperty(RzEndTypes.NEVER, 0);
        #endregion
        /// <summary>
        /// Casts Host to a wave layer file, so Host must be set to one; a null Host or a host of
        /// another type throws.
        /// </summary>
        public RzPatternItem CustomPattern
        {
            get { return ((RzLayerFileWave)Host).CustomPattern; }
        }
        #region Properties
        public override RzLayerTypes LayerType { get { return RzLayerTypes.Wave; } }
        #endregion
        #region Methods
        /// <summary>
        /// Compares only the wave settings, not GroupId, Host or keys; the doubles are compared
        /// exactly, and End is compared by its type and double value.
        /// </summary>
        public override bool Equals(RzLayerEffectProperties value)
        {
            RzLayerEffectWaveProperties op = value as RzLayerEffectWaveProperties;
            if (op == null)
                return false;

            return (String.Compare(this.PatternId, op.PatternId) == 0 &&
                    this.Width == op.Width &&
                    this.Speed == op.Speed &&
                    this.Pause == op.Pause &&
                    this.Angle == op.Angle &&
                    this.Split.Equals(op.Split) &&
                    this.Start == op.Start &&
                    this.End.EndType == op.End.EndType &&
                    this.End.DoubleValue == op.End.DoubleValue);
        }
        /// <summary>
        /// Copies the settings only; the caller sets GroupId, Host and key infos, and End gets its
        /// own copy through EndProperty.Clone.
        /// </summary>
        public static RzLayerEffectWaveProperties Clone(RzLayerEffectWaveProperties source)
        {
            if (source == null)
                return null;
            return new RzLayerEffectWaveProperties()
            {
                PatternId = source.PatternId,
                Width = source.Width,
                Speed = source.Speed,
                Pause = source.Pause,
                Angle = source.Angle,
                Split = source.Split,
                Start = source.Start,
                End = EndProperty.Clone(source.End)
            };
        }
        public override void LoadGroupProperties(XElement group)
        {
            XElement el = null;
            // The pattern and end elements are required, and First throws if either is missing;
            // the other settings fall back to defaults when absent.
            el = group.Descendants(XMLDefines.XMLE_PATTERN).First();
            PatternId = el.ShallowValue().Trim();

            el = group.Descendants(XMLDefines.XMLE_WIDTH).FirstOrDefault();
            Width = RzConverter.SafeStringToDouble((el != null) ? el.Value : "", 100);

            el = group.Descendants(XMLDefines.XMLE_SPEED).FirstOrDefault();
            Speed = RzConverter.SafeStringToDouble((el != null) ? el.Value : "", 10);

            el = group.Descendants(XMLDefines.XMLE_PAUSE).FirstOrDefault();
            Pause = RzConverter.SafeStringToDouble((el != null) ? el.Value : "", 1000);

            el = group.Descendants(XMLDefines.XMLE_ANGLE).FirstOrDefault();
            Angle = RzConverter.SafeStringToDouble((el != null) ? el.Value : "", 0);

            el = group.Descendants(XMLDefines.XMLE_SPLIT).FirstOrDefault();
            Split = new RzNullableBool(RzConverter.ToBool((el != null) ? el.Value : ""));

            el = group.Descendants(XMLDefines.XMLE_TRIGGER).FirstOrDefault();
            Start = RzConverter.ToTriggerTypes((el != null) ? el.Value : "");

            el = group.Descendants(XMLDefines.XMLE_END).First();
            End = RzConverter.ToEndProperty(el);
        }
        public override void SaveGroupProperties(XElement xeffect)
        {
            // A custom pattern id saves the host's pattern element in place of the id, so the
            // layer's shared pattern is written with each custom group.
            if (RzConverter.IsPatternCustom(this.PatternId))
                xeffect.Add(RzConverter.ToElementValue(this.CustomPattern));
            else
                xeffect.Add(new XElement(XMLDefines.XMLE_PATTERN, this.PatternId));

            xeffect.Add(
                new XElement(XMLDefines.XMLE_WIDTH, this.Width.ToString()),
                new XElement(XMLDefines.XMLE_SPEED, this.Speed.ToString()),
                new XElement(XMLDefines.XMLE_PAUSE, this.Pause.ToString()),
                new XElement(XMLDefines.XMLE_ANGLE, Math.Ceiling(this.Angle).ToString()),
                new XElement(XMLDefines.XMLE_SPLIT, RzConverter.ToString(this.Split)),
                new XElement(XMLDefines.XMLE_TRIGGER, RzConverter.ToString(this.Start)),
                RzConverter.ToElementValue(End)
                );
        }
        #endregion
    }
}
