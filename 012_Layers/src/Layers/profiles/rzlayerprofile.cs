/*
 * Reads and writes a tier list: each tier element becomes an item holding its level attribute and
 * UUID child, and the list is kept in ascending level order after load. Load logs its progress and
 * swallows any error. Save writes a version, device type and PID header, followed by the tiers in
 * their current order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using System.IO;
using Ixtelin.ChromaCoreManager.Common;
using Ixtelin.DataTracking.Logs;

namespace Ixtelin.ChromaCoreManager.Layers
{
    class RzLayerProfile
    {
        public RzLayerProfile()
        {
            IsDirty = true;
        }
        #region Members
        public bool IsDirty { get; set; }
        #endregion

        #region Data Members
        List<TierInfoItem> _Items = new List<TierInfoItem>();
        #endregion
        #region Serialization
        internal List<TierInfoItem> Items { get { return _Items; } }
        public  void Load(string path)
        {
            try
            {
                ZallaRio.WriteLine("Loading tier-list file: " + path);
                // A missing file is not an error; the existing items stay as they are.
                if (File.Exists(path))
                {
                    XDocument doc = XDocument.Load(path);
                    // The list is replaced only after every tier has been read, so a failure
                    // partway, such as a tier without a level attribute, keeps the previous items.
                    _Items = (from c in doc.Descendants(XMLDefines.XMLE_TIER)
                              select new TierInfoItem()
                              {
                                  // A non-numeric level becomes -1, which sorts ahead of every
                                  // non-negative level.
                                  Level = RzConverter.SafeStringToInt(c.Attribute(XMLDefines.XMLA_LEVEL).Value, -1),
                                  Uuid = (string)c.Element(XMLDefines.XMLE_UUID)
                              }).ToList();

                    SortTiers();
                    ZallaRio.WriteLine("Completed loading of tiers list. Expected tiers: " + Items.Count());
                }
            }
            catch (Exception ex)
            {
                ZallaRio.WriteLine("ERROR: Could not load tier list file: " + ex.Message);
            }
        }
        public void SortTiers()
        {
            // Returns -1, 0 or 1 for a lower, equal or higher level, giving ascending order:
            // levels 3, 1, 2 become 1, 2, 3. List.Sort is not stable, so items with equal levels
            // may change order.
            _Items.Sort((a, b) => { return a.Level >= b.Level ? (a.Level <= b.Level ? 0 : 1) : -1; });
        }
        public  void Save(string path, string PID, string deviceType)
        {

            XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", "yes"));
            XElement mainelement = new XElement(XMLDefines.XMLE_TIERS);
            if (doc != null)
            {
                XElement el = new XElement(XMLDefines.XMLE_VERSION, XMLDefines.XMLV_CURRENTDATAVERSION);
                mainelement.Add(el);
                el = new XElement(XMLDefines.XMLE_DEVICETYPE, deviceType);
                mainelement.Add(el);
                el = new XElement(XMLDefines.XMLE_PID, PID);
                mainelement.Add(el);

                XElement tier;
                XAttribute lev;
                XElement t;
                foreach (TierInfoItem ts in _Items)
                {
                    tier = new XElement(XMLDefines.XMLE_TIER);

                    lev = new XAttribute(XMLDefines.XMLA_LEVEL, ts.Level);
                    t = new XElement(XMLDefines.XMLE_UUID, ts.Uuid);
                    tier.Add(lev);
                    tier.Add(t);
                    mainelement.Add(tier);
                }
                doc.Add(mainelement);
                // Unlike Load, errors from saving are not caught, and IsDirty keeps its value.
                doc.Save(path);
            }
        }
        #endregion
    }
}
