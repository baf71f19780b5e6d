/*
 * Two read-only map pixel dimensions: 1920 wide by 1080 high.
 */
using System;

namespace Ixtelin.DataTracking.Common.Utils
{
    public static class LimitDefinitions
    {
        public static readonly Int32 MAPPIXELWIDTH = 1920;
        public static readonly Int32 MAPPIXELHEIGHT = 1080;
    }
}
