using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixtelin.Sharing.UI
{
    /// <summary>
    /// OAuth parameter lists as query text (signature base) and as header text.
    /// </summary>
    public static class QueryExtensions
    {
        // k1=v1&k2=v2, values escaped
        public static string ToQuery(this SortedDictionary<string, string> parameters)
        {
            // Only values are escaped; keys are written as they are, in the dictionary's key
            // order. Example: a="x y", b="1" gives a=x%20y&b=1. An empty dictionary gives an empty
            // string.
            return String.Join("&", parameters.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
        }

        // k1="v1", k2="v2", values escaped
        public static string ToQueryQuotationMark(this SortedDictionary<string, string> parameters)
        {
            // Same order and escaping, with each value quoted. The example above gives a="x%20y",
            // b="1". A null value throws.
            return String.Join(", ", parameters.Select(p => p.Key + "=\"" + Uri.EscapeDataString(p.Value) + "\""));
        }
    }
}
