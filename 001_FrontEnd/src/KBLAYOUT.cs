/*
 * Keyboard layout entry with a name, a layout value and an item string, each mapped to an XML
 * element.
 */
using System.Xml.Serialization;

namespace Ixtelin.DataTracking.FrontEnd
{
    [XmlType("KBLAYOUT")]
    public class KBLAYOUT
    {
        public KBLAYOUT()
        {
        }

        [XmlElement("name")]
        public string name = "";

        [XmlElement("kbdlayout")]
        public string kbdlayout = "";

        [XmlElement("kbditems")]
        public string kbditems = "";

    }
}
