/*
 * Models a spectrum-cycling layer that has exactly one group, id 0, which the constructor
 * registers in _Groups. OnLoad puts every loaded key into that group, OnSave writes it only when
 * it holds key infos, and GetGroup by key returns it or null. Clone builds a new layer whose
 * single group points at the same key info objects, and each of those objects also gains a link
 * back to the new group.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Ixtelin.ChromaCoreManager.Common;

namespace Ixtelin.ChromaCoreManager.Layers
{
    public class RzLayerFileSpectrum : RzLayerFile, IRzLayerFileSelectionProperties
    {
        #region Constructor
        public RzLayerFileSpectrum()
        {
            _LayerType = RzLayerTypes.SpectrumCycling;
            _Group.GroupId = 0;
            _Group.Host = this;
            _Groups.Add(_Group);
            IsShowSelectionOnLoad = true;
        }
        #endregion
        #region Members
        public bool IsShowSelectionOnLoad  { get; set; }
        private List<RzLayerEffectSpectrumProperties> _Groups = new List<RzLayerEffectSpectrumProperties>();
        private RzLayerEffectSpectrumProperties _Group = new RzLayerEffectSpectrumProperties();
        #endregion
        #region Serialization
        public List<RzLayerEffectSpectrumProperties> Groups { get { return _Groups; } }
        public RzLayerEffectSpectrumProperties ActiveGroup { get { return _Group; } }
        /// <summary>
        /// Runs after the base class has filled _AllKeys, so the group's key list mirrors every key
        /// read from the file.
        /// </summary>
        protected override void OnLoad(XElement mainelement)
        {
            foreach (LayerKeyItem it in _AllKeys)
                _Group.Keys.Add(it);

        }
        protected override void OnSave(XElement mainelement)
        {
            List<RzLayerEffectSpectrumProperties> lst;
            // An empty group is written as an empty list, so a layer without assigned keys saves
            // no spectrum effect group.
            if (_Group.KeyInfoItems.Count > 0)
                lst = _Groups;
            else
                lst = new List<RzLayerEffectSpectrumProperties>();

            SaveLayerProperties(mainelement,
                                XMLDefines.XMLE_EFXSPECTRUM,
                                lst);
        }
        public override RzLayerEffectProperties GetGroup(RzLayerEffectProperties source)
        {
            RzLayerEffectSpectrumProperties prop = GetGroup(this, _Groups, source) as RzLayerEffectSpectrumProperties;
            prop.Host = this;
            return prop;
        }
        public override RzLayerEffectProperties GetGroup(RzKeyInfo keyinfo)
        {
            // Only one group exists, so membership in it decides the result; a key outside it
            // yields null.
            if (_Group.KeyInfoItems.Contains(keyinfo))
                return _Group;

            return null;
        }
        public override void DisassociateGroups()
        {
            DisassociateGroupsFromKeys(_Groups);
        }
        public override void OrganizeGroupings()
        {
            //Do nothing
        }
        #endregion
        #region Clone

        public override RzLayerFile Clone()
        {
            RzLayerFileSpectrum file = new RzLayerFileSpectrum();
            file._Group.KeyInfoItems.AddRange(_Group.KeyInfoItems);

            // The key infos are shared with the source, so afterwards each one is associated with
            // both the source group and the clone's group.
            foreach (RzKeyInfo item in file._Group.KeyInfoItems)
                item.AssociatedGroups.Add(file._Group);

            // A clone with no keys stays clean.
            file.IsDirty = file._Group.KeyInfoItems.Count > 0;
            return file;
        }
        #endregion
    }
}
