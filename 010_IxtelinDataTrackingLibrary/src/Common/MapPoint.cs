/*
 * Two plain coordinate holders: MapPoint carries an unsigned count read from a mouse map, and
 * MapHeatPoint a signed heat value. Neither checks its inputs.
 */
using System;

namespace Ixtelin.DataTracking.Common
{
    public class MapPoint
    {
        public int X;
        public int Y;
        public UInt32 Value;

        public MapPoint(Int32 x, Int32 y, UInt32 value)
        {
            X = x;
            Y = y;
            Value = value;
        }
    }

    public class MapHeatPoint
    {
        public int X;
        public int Y;
        public int Heat;

        public MapHeatPoint(int x, int y, int heat)
        {
            X = x;
            Y = y;
            Heat = heat;
        }
    }
}
