using System;
using System.Linq;
using rzdevicedllLib;

namespace Ixtelin.DataTracking.DeviceEvents
{
    /// <summary>
    /// A utility class to convert to/from COM declared uints to usable Enums
    /// </summary>
    static class RzInputConverter
    {
        /// <summary>
        /// Button values are compared for equality, not as bits: middle is 3, which is left and
        /// right combined.
        /// </summary>
        public const uint BUTTON_LEFT = 0x00000001;
        public const uint BUTTON_RIGHT = 0x00000002;
        public const uint BUTTON_MIDDLE = 0x00000003;
        public const uint MODIFIER_PRESSED = 0x48000000;
        public const uint MODIFIER_RELEASED = 0x90000000;

        /// <summary>
        /// Convert the input event data to a mouse button Type
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static RzMouseButton Button(uint val)
        {
            // Any value other than these three, combined values included, gives None.
            if (val == RzInputConverter.BUTTON_LEFT)
                return RzMouseButton.Left;
            if (val == RzInputConverter.BUTTON_RIGHT)
                return RzMouseButton.Right;
            if (val == RzInputConverter.BUTTON_MIDDLE)
                return RzMouseButton.Middle;
            return RzMouseButton.None;
        }
        /// <summary>
        /// Convert the mouse Button type to a uint appropriate for input event data
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static uint Button(RzMouseButton val)
        {
            switch (val)
            {
                case RzMouseButton.Left:
                    return RzInputConverter.BUTTON_LEFT;
                case RzMouseButton.Right:
                    return RzInputConverter.BUTTON_RIGHT;
                case RzMouseButton.Middle:
                    return RzInputConverter.BUTTON_MIDDLE;
            }
            // None and unknown buttons give 0, which Button(uint) maps back to None.
            return 0;
        }

        /// <summary>
        /// Convert the input event data to a mouse Button State type
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static RzMouseButtonState ButtonState(uint val)
        {
            // Exact match with the two constants; every other value gives None.
            if (val == RzInputConverter.MODIFIER_PRESSED)
                return RzMouseButtonState.Pressed;
            if (val == RzInputConverter.MODIFIER_RELEASED)
                return RzMouseButtonState.Released;
            return RzMouseButtonState.None;
        }

        /// <summary>
        /// Convert the mouse ButtonState type to a uint appropriate for input event data
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static uint ButtonState(RzMouseButtonState val)
        {
            switch (val)
            {
                case RzMouseButtonState.Pressed:
                    return RzInputConverter.MODIFIER_PRESSED;
                case RzMouseButtonState.Released:
                    return RzInputConverter.MODIFIER_RELEASED;
            }
            return 0;
        }
    }

    /// <summary>
    /// COM input event sink. Forwards each event with the device name and edition stored on it.
    /// </summary>
    class RzInputEventsSink : IRzInputEvents
    {
        string deviceName;
        private string Edition;
        public string DeviceName
        {
            get { return deviceName; }
            set { deviceName = value; }
        }

        public string EDITION
        {
            get { return Edition; }
            set { Edition = value; }
        }
        /// <summary>
        /// Routines for handling the COM call back for RZ_InputEvent
        /// </summary>
        /// <param name="Flag"></param>
        /// <param name="Data"></param>
        public void OnRzInputEvent(rzdevicedllLib.RZINPUTEVENTTYPE Flag, INPUTEVENTDATATYPE Data)
        {
            // Without a subscriber the event is dropped.
            if (OnInternalRzInputEvent != null)
                OnInternalRzInputEvent(Flag, Data, deviceName, Edition);
        }

        /// <summary>
        /// Cookie and connection point come from Advise and are kept only for UnAdvise.
        /// </summary>
        public int Cookie;
        public System.Runtime.InteropServices.ComTypes.IConnectionPoint Icp;

        public void SetProperties(int cookie, System.Runtime.InteropServices.ComTypes.IConnectionPoint icp)
        {
            Cookie = cookie;
            Icp = icp;
        }

        /// <summary>
        /// Call this to abolish this class's ability to be called back by a COM device call.
        /// </summary>
        public void UnAdvise()
        {
            // A null Icp means never advised or already unadvised. The fields are reset, so a
            // second call does nothing.
            if (Icp != null)
                Icp.Unadvise(Cookie);
            Cookie = 0;
            Icp = null;
        }


        public event OnRzInputEventDelegate OnInternalRzInputEvent;
    }
}
