/*
 * Loads a static layer from the first RGB-layer element of an XML document and can afterwards move
 * its keys to other matrix positions. Load runs the shared key loading before OnLoad builds the
 * groups, and MatchAllKeysToOverrides rewrites the key list from an override map once the keys
 * exist.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Ixtelin.ChromaCoreManager.Common;
using Ixtelin.ChromaCoreManager.Layers;

namespace Ixtelin.ChromaCoreManager.Layers.Static
{
    public class RzTemplateLayerFileStatic : RzLayerFileStatic
    {
        public void Load(XDocument document,
                         Dictionary<KeyboardDefines.LEDMATRIX, KeyboardDefines.LEDMATRIX> overridesMatrix)
        {
            IEnumerable<XElement> xmls = document.Descendants(XMLDefines.XMLE_RGBLAYER);

            if (xmls != null && xmls.Count() > 0)
            {
                XElement mainelement = xmls.First();
                LoadKeys(mainelement);
                OnLoad(mainelement);
            }
        }
        public void MatchAllKeysToOverrides(Dictionary<KeyboardDefines.LEDMATRIX, KeyboardDefines.LEDMATRIX> ledMatrixOverridesMap)
        {
            if (ledMatrixOverridesMap == null)
                return;

            // Find searches the untouched _AllKeys while edits go to this copy, so replacing one
            // key never hides another key from a later lookup.
            List<LayerKeyItem> newKeys = _AllKeys.ToList();
            LayerKeyItem key;
            LayerKeyItem foundKey;
            foreach (KeyValuePair<KeyboardDefines.LEDMATRIX, KeyboardDefines.LEDMATRIX> keyVal in ledMatrixOverridesMap)
            {
                foundKey = _AllKeys.Find((LayerKeyItem ledMtx) => { return ledMtx.Matrix.Equals(keyVal.Key); });
                if (foundKey != null)
                {
                    // The new key takes the override target's X and Y but keeps the group of the
                    // key it replaces; for example, an entry mapping A to B removes the key at A
                    // and adds one at B in the same group.
                    key = new LayerKeyItem(keyVal.Value.X, keyVal.Value.Y, foundKey.GroupId);
                    newKeys.Remove(foundKey);
                    newKeys.Add(key);
                }
            }

            _AllKeys.Clear();
            _AllKeys = newKeys;
        }

    }
}
