/*
 * Models a static-colour layer as a list of groups, each holding one colour, plus an optional
 * template key stored as an XML attribute. OnLoad reads the template attribute, builds one group
 * per group element that has a valid id, and then matches the loaded keys to those groups. OnSave
 * writes the template only when it is set, then writes the groups. Clone renumbers the groups,
 * keeps only those that hold keys, and shares the key info objects with the source.
 */
using System.Collections.Generic;
using System.Xml.Linq;

using Ixtelin.ChromaCoreManager.Common;

namespace Ixtelin.ChromaCoreManager.Layers
{
    public class RzLayerFileStatic : RzLayerFile, IRzLayerFileSelectionProperties
    {
        public RzLayerFileStatic() : base()
        {
            _LayerType = RzLayerTypes.Static;
            // With an empty template key, no template attribute is written on save.
            TemplateKey = "";
            IsShowSelectionOnLoad = false;
            DoMatchTemplateKeysToGroup = false;
        }

        #region Data Members
        protected List<RzLayerEffectStaticProperties> _Groups = new List<RzLayerEffectStaticProperties>();
        #endregion

        #region Members
        public string TemplateKey { get; set; }
        public bool IsShowSelectionOnLoad { get; set; }
        public bool DoMatchTemplateKeysToGroup { get; set; }
        #endregion
        #region Serialization
        public List<RzLayerEffectStaticProperties> Groups { get { return _Groups; } }
        protected override void OnLoad(XElement mainelement)
        {
            XAttribute at = mainelement.Attribute(XMLDefines.XMLA_TEMPLATE);
            if (at != null)
                TemplateKey = at.Value;

            int groupid = -1;
            RzLayerEffectStaticProperties prop;
            foreach (XElement el in mainelement.Descendants(XMLDefines.XMLE_GROUP))
            {
                // Every group element needs an id attribute, and a missing one throws; a
                // non-numeric id parses to -1 and the element is skipped.
                groupid = RzConverter.SafeStringToInt(el.Attribute(XMLDefines.XMLA_ID).Value, -1);
                if (groupid > -1)
                {
                    prop = new RzLayerEffectStaticProperties();
                    prop.GroupId = groupid;
                    prop.LoadGroupProperties(el);
                    prop.Host = this;
                    _Groups.Add(prop);
                }
            }

            // All groups must be built before this call, because keys are matched against the
            // complete list.
            MatchAllKeysToGroup(_Groups, _AllKeys);
        }
        protected override void OnSave(XElement mainelement)
        {
            if(!string.IsNullOrEmpty(TemplateKey))
            {
                XAttribute at = new XAttribute(XMLDefines.XMLA_TEMPLATE, TemplateKey);
                mainelement.Add(at);
            }

            SaveLayerProperties(mainelement,
                                XMLDefines.XMLE_EFXSTATIC,
                                _Groups);
        }
        public override RzLayerEffectProperties GetGroup(RzLayerEffectProperties source)
        {
            RzLayerEffectStaticProperties prop = GetGroup(this, _Groups, source) as RzLayerEffectStaticProperties;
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
            RzLayerFileStatic file = new RzLayerFileStatic();
            int id = -1;

            RzLayerEffectStaticProperties clone;
            foreach(RzLayerEffectStaticProperties prop in _Groups)
            {
                clone = RzLayerEffectStaticProperties.Clone(prop);
                clone.KeyInfoItems.AddRange(prop.KeyInfoItems);
                clone.Host = file;
                // The id is incremented before the key check, so dropped groups still use up a
                // number: groups with 2, 0 and 1 keys become ids 0 and 2 in the clone.
                clone.GroupId = ++id;

                foreach (RzKeyInfo inf in clone.KeyInfoItems)
                    inf.AssociatedGroups.Add(clone);

                if (clone.KeyInfoItems.Count > 0)
                    file._Groups.Add(clone);

                // Once any kept group has keys, the clone is marked dirty and stays so.
                if (file.IsDirty == false)
                    file.IsDirty = clone.KeyInfoItems.Count > 0;
            }

            return file;
        }
        #endregion
    }
}
