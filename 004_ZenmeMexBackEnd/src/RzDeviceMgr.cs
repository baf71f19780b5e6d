/*
 * Declares managed mirrors of native structures, enums and COM interfaces for exchanging usage
 * data and input events with a device library. Input records overlay one block of memory through
 * explicit layout, so the same bytes can be read as mouse, key, joystick, sight or device data.
 * Count-prefixed tables travel to the GetUsage methods as IntPtr, and results come back through a
 * ref IntPtr. Field order, packing and enum values have to match the native side byte for byte.
 */
using System;
using System.Runtime.InteropServices;
using rzdevicedllLib;
using Ixtelin.DataTracking.DeviceEvents;
using Ixtelin.DataTracking.Common;

namespace Ixtelin.DataTracking
{
    /// <summary>
    /// Every view sits at offset 0, so writing one view overwrites what the others read back.
    /// Nothing inside the union records which view is live; the InputType beside it in USAGEINPUT
    /// is the only marker shown.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public unsafe struct INPUTINFOTYPE
    {
        /// <summary>
        /// Fixes the union at no fewer than 20 bytes. The MKM view is exactly that size: a 16-byte
        /// Guid plus a 4-byte Modifier. This fixed buffer is why the struct must be compiled as
        /// unsafe.
        /// </summary>
        [FieldOffset(0)]
        public fixed byte byReserved[20];

        [FieldOffset(0)]
        public INPUTINFOTYPE_MOU Mou;

        [FieldOffset(0)]
        public MAPSINGLEKEYINFOTYPE Key;

        [FieldOffset(0)]
        public INPUTINFOTYPE_MKM MKM;

        [FieldOffset(0)]
        public INPUTINFOTYPE_GESTURE Gesture;

        /// <summary>
        /// DKM has the same type and offset as Key, so the two names read identical bytes.
        /// </summary>
        [FieldOffset(0)]
        public MAPSINGLEKEYINFOTYPE DKM;

        [FieldOffset(0)]
        public INPUTINFOTYPE_JOYSTICK Joystick;

        [FieldOffset(0)]
        public INPUTINFOTYPE_MOUMOVEMENT MouMovement;

        [FieldOffset(0)]
        public INPUTINFOTYPE_UNIFIEDMOU UnifiedMou;

        [FieldOffset(0)]
        public INPUTINFOTYPE_SIGHT Sight;

        [FieldOffset(0)]
        public INPUTINFOTYPE_MOUSE_SIGHT MouSight;

        [FieldOffset(0)]
        public INPUTINFOTYPE_KEYBOARD_SIGHT KeySight;

        [FieldOffset(0)]
        public INPUTINFOTYPE_DKM_SIGHT DKMSight;

        [FieldOffset(0)]
        public INPUTINFOTYPE_DEVICE Device;
    }
}
namespace Ixtelin.DataTracking
{
    /// <summary>
    /// Field order and types set the native layout. Reordering or resizing a field shifts every
    /// later offset, even though the fields are private.
    /// </summary>
    public struct INPUTINFOTYPE_DEVICE
    {
        private uint EventType;

        private uint Value;
    }
}
namespace Ixtelin.DataTracking
{
    public struct INPUTINFOTYPE_DKM_SIGHT
    {
        private ushort X1;

        private ushort Y1;

        private ushort X2;

        private ushort Y2;

        private ushort MakeCode;

        private ushort Flags;

        private uint Modifier;
    }
}
namespace Ixtelin.DataTracking
{
    public struct INPUTINFOTYPE_GESTURE
    {
        private uint Gesture;

        private uint Flags;

        private uint Modifier;
    }
}
namespace Ixtelin.DataTracking
{
    public struct INPUTINFOTYPE_JOYSTICK
    {
        private MAPJOYSTICKINFOTYPE Joystick;

        private uint Modifier;
    }
}
namespace Ixtelin.DataTracking
{
    public struct INPUTINFOTYPE_KEYBOARD_SIGHT
    {
        private ushort X1;

        private ushort Y1;

        private ushort X2;

        private ushort Y2;

        private ushort MakeCode;

        private ushort Flags;

        private uint Modifier;
    }
}
namespace Ixtelin.DataTracking
{
    public struct INPUTINFOTYPE_MKM
    {
        private Guid Guid;

        private uint Modifier;
    }
}
namespace Ixtelin.DataTracking
{
    public struct INPUTINFOTYPE_MOU
    {
        public uint Button;

        public uint Modifier;
    }
}
namespace Ixtelin.DataTracking
{
    /// <summary>
    /// Button is placed at offset 0 and both positions at offset 4. Button must therefore fit in
    /// four bytes, or it would overlap the coordinates.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct INPUTINFOTYPE_MOUMOVEMENT
    {
        [FieldOffset(0)]
        private MAPBUTTONACTIONTYPE Button;

        /// <summary>
        /// RelPos and AbsPos share the same eight bytes. Only one of them holds meaningful
        /// coordinates at a time, and writing either one changes the other.
        /// </summary>
        [FieldOffset(4)]
        private MOUPOS RelPos;

        [FieldOffset(4)]
        private MOUPOS AbsPos;
    }
}
namespace Ixtelin.DataTracking
{
    public struct INPUTINFOTYPE_MOUSE_SIGHT
    {
        private ushort X1;

        private ushort Y1;

        private ushort X2;

        private ushort Y2;

        private uint Button;

        private uint Modifier;
    }
}
namespace Ixtelin.DataTracking
{
    public struct INPUTINFOTYPE_SIGHT
    {
        private ushort X;

        private ushort Y;

        private uint Modifier;

        private uint SightType;
    }
}
namespace Ixtelin.DataTracking
{
    public struct INPUTINFOTYPE_UNIFIEDMOU
    {
        private uint UnifiedMou;

        private uint Modifier;
    }
}
namespace Ixtelin.DataTracking
{
    [Guid("32AFD1D0-2C7D-4243-97F1-8150FF53552D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUsageInfo
    {
        /// <summary>
        /// COM assigns vtable slots in declaration order, so GetUsage and ResetUsage must keep this
        /// sequence. The caller passes a pointer to a count-prefixed input table; the callee sets
        /// ppOutputTable to a pointer to the result table.
        /// </summary>
        void GetUsage(IntPtr pInputTable, ref IntPtr ppOutputTable);

        void ResetUsage();
    }
}
namespace Ixtelin.DataTracking
{
    [Guid("32E17F33-A95D-4F71-863B-11F952E693F5")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUsageMapInfo
    {
        void GetUsage(IntPtr pInputTable, ref IntPtr ppOutputTable);

        void ResetUsage();
    }
}
namespace Ixtelin.DataTracking
{
    [Guid("E642373B-A10D-4EBC-A5C7-820D2931B65C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUsageMapInfoEx
    {
        /// <summary>
        /// Same shape as IUsageMapInfo, but the pointers are meant for the extended input and
        /// output table structs.
        /// </summary>
        void GetUsage(IntPtr pInputTableEx, ref IntPtr ppOutputTableEx);

        void ResetUsage();
    }
}
namespace Ixtelin.DataTracking
{
    /// <summary>
    /// The action code is at offset 0, and every payload view starts at offset 4 and overlaps the
    /// others.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct MAPJOYSTICKINFOTYPE
    {
        [FieldOffset(0)]
        private JOYSTICKACTIONTYPE Map;

        [FieldOffset(4)]
        private RZDPAD XYZ;

        [FieldOffset(4)]
        private RZDPAD rXYZ;

        [FieldOffset(4)]
        private uint dwButton;

        [FieldOffset(4)]
        private uint dwDirection;

        /// <summary>
        /// POV, LeftTrigger and RightTrigger here are the same single byte at offset 4.
        /// </summary>
        [FieldOffset(4)]
        private byte POV;

        [FieldOffset(4)]
        private byte LeftTrigger;

        [FieldOffset(4)]
        private byte RightTrigger;

        /// <summary>
        /// Trigger.LeftTrigger aliases that byte, and Trigger.RightTrigger is the next one. For
        /// example, with dwButton = 0x0201 on a little-endian machine, Trigger reads left 0x01 and
        /// right 0x02.
        /// </summary>
        [FieldOffset(4)]
        private MAPJOYSTICKTRIGGERTYPE Trigger;

        [FieldOffset(4)]
        private MAPJOYSTICKMOUTOJS_EMU MouToJsEmu;
    }
}
namespace Ixtelin.DataTracking
{
    public struct MAPJOYSTICKMOUTOJS_EMU
    {
        private JS_MAPTYPE X_MAP;

        private JS_MAPTYPE Y_MAP;
    }
}
namespace Ixtelin.DataTracking
{
    public struct MAPJOYSTICKTRIGGERTYPE
    {
        private byte LeftTrigger;

        private byte RightTrigger;
    }
}
namespace Ixtelin.DataTracking
{
    /// <summary>
    /// Sequential layout with no padding: two ushorts and a uint make 8 bytes. The same type backs
    /// both the Key and DKM views.
    /// </summary>
    public struct MAPSINGLEKEYINFOTYPE
    {
        public ushort MakeCode;

        public ushort Flags;

        public uint Modifier;
    }
}
namespace Ixtelin.DataTracking
{
    public struct MOUPOS
    {
        private uint X;

        private uint Y;
    }
}
namespace Ixtelin.DataTracking
{
    public struct RZDPAD
    {
        private uint x;

        private uint y;

        private uint z;
    }
}
namespace Ixtelin.DataTracking
{
    public struct USAGEINPUT
    {
        public RZINPUTTYPE InputType;

        public INPUTINFOTYPE InputInfo;
    }
}
namespace Ixtelin.DataTracking
{
    /// <summary>
    /// Only one InputItems follows Count, so a managed copy of this struct holds at most one item.
    /// Any further entries have to be read from the native memory after it.
    /// </summary>
    public struct USAGEINPUTTABLE
    {
        public uint Count;

        public USAGEINPUT InputItems;
    }
}
namespace Ixtelin.DataTracking
{
    public struct USAGEMAPINPUTDATA
    {
        public MAPPINGTYPE enMapType;

        public uint enMapSubType;
    }
}
namespace Ixtelin.DataTracking
{
    /// <summary>
    /// Pairs a count with a single MapType entry, following the same count-then-items pattern as
    /// the other tables.
    /// </summary>
    public struct USAGEMAPINPUTTABLE
    {
        public uint Count;

        public MAPPINGTYPE MapType;
    }
}
namespace Ixtelin.DataTracking
{
    public struct USAGEMAPINPUTTABLE_EXT
    {
        public uint Count;

        public USAGEMAPINPUTDATA enMapInputData;
    }
}
namespace Ixtelin.DataTracking
{
    public struct USAGEMAPOUTPUTTABLE_EXT
    {
        public uint Count;

        public uint Values;
    }
}
namespace Ixtelin.DataTracking
{
    /// <summary>
    /// Values is the first output slot, and Count says how many slots the native side filled.
    /// </summary>
    public struct USAGEOUTPUTTABLE
    {
        public uint Count;

        public uint Values;
    }
}
namespace Ixtelin.DataTracking.DeviceEvents
{
    [ComImport]
    [Guid("D672EAA9-9815-4F1D-94C8-16D8BE14B330")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IRzInputEvents
    {
        /// <summary>
        /// Implemented by the receiver and called by the native side for each input event. The flag
        /// decides how Data is to be interpreted.
        /// </summary>
        void OnRzInputEvent(RZINPUTEVENTTYPE Flag, INPUTEVENTDATATYPE Data);
    }

    /// <summary>
    /// Carries the event plus DeviceName and Edition. This lets a single handler tell apart events
    /// coming from several devices.
    /// </summary>
    internal delegate void OnRzInputEventDelegate(RZINPUTEVENTTYPE Flag, INPUTEVENTDATATYPE Data, string DeviceName, string Edition);

    /// <summary>
    /// A narrower, public form of the event that reports only a button and its press state. None is
    /// 0, the default value of each enum.
    /// </summary>
    public delegate void OnRzMouseEventDelegate(RzMouseButton button, RzMouseButtonState state, string DeviceName, string Edition);

    public enum RzMouseButton
    {
        None,
        Left,
        Right,
        Middle,
    }

    public enum RzMouseButtonState
    {
        None,
        Pressed,
        Released,
    }
}
namespace rzdevicedllLib
{
    /// <summary>
    /// TypeIdentifier marks these as equivalent interop types, matched by the shared scope GUID and
    /// full name. The declaration therefore has to stay identical to every other assembly that
    /// embeds it.
    /// </summary>
    [ComImport]
    [Guid("0A401A5D-F5E9-4715-9841-7B69CC19CF45")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDPI
    {
        void GetActiveDpiLevel(out _DPITYPE pLevel);
    }
}
namespace rzdevicedllLib
{
    [ComImport]
    [Guid("334DC678-359E-49BA-B5BC-B6C581A56B2F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IEditionInfo
    {
        void GetEditionInfo(out _KEYBOARDLAYOUT pLayout, out uint pEditionID);
    }
}
namespace rzdevicedllLib
{
    [ComImport]
    [Guid("C46187BB-DC29-4A6F-BB31-76773F32A63A")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMouInputCBMode
    {
        /// <summary>
        /// Both arguments are bit masks built from _BUTTONMASKTYPE_, one for press and one for
        /// release.
        /// </summary>
        void SetInputMode([In] _BUTTONMASKTYPE_ Press, [In] _BUTTONMASKTYPE_ Release);
    }
}
namespace rzdevicedllLib
{
    /// <summary>
    /// The implicit values run from 0 for RESERVED to 7 for LAST, in declaration order. Inserting a
    /// member would renumber everything after it and break agreement with the native values.
    /// </summary>
    [TypeIdentifier("8080833f-5b0f-4e8b-bf61-eb6e24116df4", "rzdevicedllLib.RZINPUTEVENTTYPE")]
    public enum RZINPUTEVENTTYPE
    {
        RZINPUTEVENT_RESERVED,
        RZINPUTEVENT_KB,
        RZINPUTEVENT_MOU,
        RZINPUTEVENT_MKM,
        RZINPUTEVENT_GESTURE,
        RZINPUTEVENT_DKM,
        RZINPUTEVENT_DEVICE,
        RZINPUTEVENT_LAST,
    }
}
namespace rzdevicedllLib
{
    /// <summary>
    /// Every member up to EXTRA_12 is a single bit, so members combine with OR. For example,
    /// LEFT_BUTTON | MIDDLE_BUTTON = 1 | 4 = 5.
    /// </summary>
    [TypeIdentifier("8080833f-5b0f-4e8b-bf61-eb6e24116df4", "rzdevicedllLib._BUTTONMASKTYPE_")]
    public enum _BUTTONMASKTYPE_
    {
        BUTTONMASKTYPE_NONE = 0,
        BUTTONMASKTYPE_LEFT_BUTTON = 1,
        BUTTONMASKTYPE_RIGHT_BUTTON = 2,
        BUTTONMASKTYPE_MIDDLE_BUTTON = 4,
        BUTTONMASKTYPE_BUTTON_4 = 8,
        BUTTONMASKTYPE_BUTTON_5 = 0x10,
        BUTTONMASKTYPE_BUTTON_6 = 0x20,
        BUTTONMASKTYPE_BUTTON_7 = 0x40,
        BUTTONMASKTYPE_SCROLL_UP = 0x80,
        BUTTONMASKTYPE_SCROLL_DOWN = 0x100,
        BUTTONMASKTYPE_DPI_UP = 0x200,
        BUTTONMASKTYPE_DPI_DOWN = 0x400,
        BUTTONMASKTYPE_EXTRA_1 = 0x800,
        BUTTONMASKTYPE_EXTRA_2 = 0x1000,
        BUTTONMASKTYPE_EXTRA_3 = 0x2000,
        BUTTONMASKTYPE_EXTRA_4 = 0x4000,
        BUTTONMASKTYPE_EXTRA_5 = 0x8000,
        BUTTONMASKTYPE_EXTRA_6 = 0x10000,
        BUTTONMASKTYPE_EXTRA_7 = 0x20000,
        BUTTONMASKTYPE_EXTRA_8 = 0x40000,
        BUTTONMASKTYPE_EXTRA_9 = 0x80000,
        BUTTONMASKTYPE_EXTRA_10 = 0x100000,
        BUTTONMASKTYPE_EXTRA_11 = 0x200000,
        BUTTONMASKTYPE_EXTRA_12 = 0x400000,
        /// <summary>
        /// 0x400001 is not a single bit; it has the same bits as EXTRA_12 | LEFT_BUTTON. A mask
        /// test against END with &amp; therefore matches those two buttons.
        /// </summary>
        BUTTONMASKTYPE_END = 0x400001,
    }
}
namespace rzdevicedllLib
{
    /// <summary>
    /// Pack = 4 adds no padding here: three uints plus two 8-byte _VERSION values make 28 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    [TypeIdentifier("8080833f-5b0f-4e8b-bf61-eb6e24116df4", "rzdevicedllLib._DEVICEINFOTYPE")]
    public struct _DEVICEINFOTYPE
    {
        public uint dwVendorId;

        public uint dwProductId;

        public uint dwDevCaps;

        public _VERSION DLLVersion;

        public _VERSION SYSVersion;
    }
}
namespace rzdevicedllLib
{
    /// <summary>
    /// Pack = 1 keeps the struct at exactly 8 bytes, x then y, as returned by GetActiveDpiLevel.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    [TypeIdentifier("8080833f-5b0f-4e8b-bf61-eb6e24116df4", "rzdevicedllLib._DPITYPE")]
    public struct _DPITYPE
    {
        public uint x;

        public uint y;
    }
}
namespace rzdevicedllLib
{
    /// <summary>
    /// Edition info returns the layout through an out parameter, and NONE (0) is what a
    /// zero-initialised value holds.
    /// </summary>
    [TypeIdentifier("8080833f-5b0f-4e8b-bf61-eb6e24116df4", "rzdevicedllLib._KEYBOARDLAYOUT")]
    public enum _KEYBOARDLAYOUT
    {
        KEYBOARDLAYOUT_NONE = 0,
        KEYBOARDLAYOUT_US = 1,
        KEYBOARDLAYOUT_GREEK = 2,
        KEYBOARDLAYOUT_GERMAN = 3,
        KEYBOARDLAYOUT_FRENCH = 4,
        KEYBOARDLAYOUT_RUSSIAN = 5,
        KEYBOARDLAYOUT_UNITEDKINGDOM = 6,
        KEYBOARDLAYOUT_NORDIC = 7,
        KEYBOARDLAYOUT_TRADITIONALCHINESE = 8,
        KEYBOARDLAYOUT_KOREAN = 9,
        KEYBOARDLAYOUT_TURKISH = 0xA,
        KEYBOARDLAYOUT_THAILAND = 0xB,
        KEYBOARDLAYOUT_JAPANESE = 0xC,
        KEYBOARDLAYOUT_PORTUGUESEBRAZIL = 0xD,
        KEYBOARDLAYOUT_SPANISH = 0xE,
        KEYBOARDLAYOUT_SWISS = 0xF,
        KEYBOARDLAYOUT_SPANISH_EUROPEAN = 0x10,
        KEYBOARDLAYOUT_ITALIAN = 0x11,
        /// <summary>
        /// Each MAC_ value equals its base layout plus 128. For example, MAC_US is 129 = 128 + 1
        /// and MAC_ITALIAN is 145 = 128 + 0x11, so value &amp; 0x7F gives the base layout and value
        /// &amp; 0x80 marks the variant.
        /// </summary>
        KEYBOARDLAYOUT_MAC_US = 129,
        KEYBOARDLAYOUT_MAC_GREEK = 130,
        KEYBOARDLAYOUT_MAC_GERMAN = 131,
        KEYBOARDLAYOUT_MAC_FRENCH = 132,
        KEYBOARDLAYOUT_MAC_RUSSIAN = 133,
        KEYBOARDLAYOUT_MAC_UNITEDKINGDOM = 134,
        KEYBOARDLAYOUT_MAC_NORDIC = 135,
        KEYBOARDLAYOUT_MAC_TRADITIONALCHINESE = 136,
        KEYBOARDLAYOUT_MAC_KOREAN = 137,
        KEYBOARDLAYOUT_MAC_TURKISH = 138,
        KEYBOARDLAYOUT_MAC_THAILAND = 139,
        KEYBOARDLAYOUT_MAC_JAPANESE = 140,
        KEYBOARDLAYOUT_MAC_PORTUGUESEBRAZIL = 141,
        KEYBOARDLAYOUT_MAC_SPANISH = 142,
        KEYBOARDLAYOUT_MAC_SWISS = 143,
        KEYBOARDLAYOUT_MAC_SPANISH_EUROPEAN = 144,
        KEYBOARDLAYOUT_MAC_ITALIAN = 145,
    }
}
namespace rzdevicedllLib
{
    /// <summary>
    /// Pack = 1 with two uints gives 8 bytes. Both DLLVersion and SYSVersion in _DEVICEINFOTYPE use
    /// this layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    [TypeIdentifier("8080833f-5b0f-4e8b-bf61-eb6e24116df4", "rzdevicedllLib._VERSION")]
    public struct _VERSION
    {
        public uint MajorVersion;

        public uint MinorVersion;
    }
}
