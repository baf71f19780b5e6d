/*
 * Adds ShallowValue, which joins only an element's direct text nodes and leaves out any text
 * inside child elements.
 */
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Ixtelin.ChromaCoreManager.Common
{
    public static class RzExtensions
    {
        public static string ShallowValue(this XElement xe)
        {
            return xe.Nodes().OfType<XText>().Aggregate(new StringBuilder(),
                                                        (s, c) => s.Append(c),
                                                        s => s.ToString());
        }
    }
}
