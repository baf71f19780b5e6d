// Stand-in for the rzdevicedll type library (8080833f-5b0f-4e8b-bf61-eb6e24116df4): the event data and the enums that 004's declared structs use.
using System.Runtime.InteropServices;
using Ixtelin.DataTracking;

namespace rzdevicedllLib
{
    /// <summary>
    /// Data of an input event: same 20-byte union as INPUTINFOTYPE
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public unsafe struct INPUTEVENTDATATYPE
    {
        [FieldOffset(0)]
        public fixed byte byReserved[20];

        [FieldOffset(0)]
        public INPUTINFOTYPE_MOU Mou;
    }

    /// <summary>
    /// Kind of input a usage counter counts
    /// </summary>
    public enum RZINPUTTYPE
    {
        RZINPUTTYPE_RESERVED,
        RZINPUTTYPE_KB,
        RZINPUTTYPE_MOU,
        RZINPUTTYPE_DKM,
        RZINPUTTYPE_MOUMOVEMENT,
    }

    /// <summary>
    /// Kind of mapping whose uses a map usage counter counts
    /// </summary>
    public enum MAPPINGTYPE
    {
        MAPPINGTYPE_NONE,
        MAPPINGTYPE_PROFILE,
        MAPPINGTYPE_MACRO,
        MAPPINGTYPE_KEYMAP,
    }

    public enum MAPBUTTONACTIONTYPE
    {
    }

    public enum JOYSTICKACTIONTYPE
    {
    }

    public enum JS_MAPTYPE
    {
    }
}
