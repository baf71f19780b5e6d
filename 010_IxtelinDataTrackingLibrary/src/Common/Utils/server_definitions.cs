/*
 * Two read-only base address strings for image locations; nothing here changes them.
 */
using System;

namespace Ixtelin.DataTracking.Common.Utils
{
    public static class ServerDefinitions
    {
        public static readonly String SERVERIMAGESURL = "https://images.example/796x446/";
        public static readonly String DEVICEIMAGESURL = "http://heatmaps.example/";
    }
}
