/*
 * Wraps one device object from rzdevicedllLib. InitDevice reads the product id, edition and
 * layout, looks them up in DeviceInformationParser, and loads the device's DefaultProfile to get
 * its type and keymap support. GetStats builds a single list of usage inputs and sends it to the
 * device as one unmanaged table. It then maps the returned counts back by index into StatsData and
 * converts movement, wheel and key counts into distances. GetStats loads properties by DeviceName,
 * so it relies on an earlier successful InitDevice.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using rzdevicedllLib;
using Ixtelin.DataTracking.Common.Stats;
using Ixtelin.DataTracking.Logs;

namespace Ixtelin.DataTracking
{
    /// <summary>
    /// One device of the rzdevicedll server: who it is (device info, edition, resources) and what it counted (usage)
    /// </summary>
    public class DeviceDllDevice
    {
        /// <summary>
        /// Mouse buttons counted: one per bit of _BUTTONMASKTYPE_ (8 and 9 are scroll up and down)
        /// </summary>
        private const uint MAXBUTTON = 23;
        /// <summary>
        /// Counts of this button and the next are also summed into the wheel distance.
        /// </summary>
        private const uint SCROLLUP = 8;
        private const uint SCROLLDOWN = 9;
        /// <summary>
        /// Key flags asked for: make, E0 and E1 prefixed
        /// </summary>
        private static readonly ushort[] KEYFLAGS = { 0, 2, 4 };

        /// <summary>
        /// Must be set before any other member is used; the methods cast it to IEditionInfo,
        /// IUsageInfo, IUsageMapInfo and IDPI as needed.
        /// </summary>
        public Device _IDeviceDevice;

        public int PID { get; set; }
        public int EditionID { get; set; }
        public int KeyboardLayout { get; set; }
        /// <summary>
        /// Resource folder of the device (HomeDirectory), e.g. BlackWidowTE2012
        /// </summary>
        public string DeviceName { get; set; }
        public string DisplayName { get; set; }
        public RzDeviceType DeviceType { get; set; }
        public bool HasKeymapSupport { get; set; }

        /// <summary>
        /// Reads ids, edition and layout from the device, its names from the device information and its type from its profile
        /// </summary>
        /// <returns>false when the device does not answer or is not a known device</returns>
        public bool InitDevice()
        {
            try
            {
                _DEVICEINFOTYPE devinfo;
                _IDeviceDevice.GetDeviceInfo(out devinfo);
                PID = (int)devinfo.dwProductId;

                _KEYBOARDLAYOUT layout;
                uint edition;
                ((IEditionInfo)_IDeviceDevice).GetEditionInfo(out layout, out edition);
                EditionID = (int)edition;
                KeyboardLayout = (int)layout;

                // Looks the device up by PID and edition first and falls back to PID alone, so an
                // edition without its own entry still resolves to the base device.
                DeviceInformation dInfo = DeviceInformationParser.GetDeviceInfobyPIDEdition(new DevicePIDEdition(PID, EditionID));
                if (dInfo == null)
                {
                    dInfo = DeviceInformationParser.GetDeviceInfobyPID(PID);
                }
                if (dInfo == null)
                {
                    ZallaRio.WriteLine("InitDevice: unknown device PID: " + PID + " Edition: " + EditionID);
                    return false;
                }
                // DeviceName is the resource folder that the profile here and the properties in
                // GetStats are loaded from.
                DeviceName = dInfo.Name;
                DisplayName = dInfo.DisplayName;

                DefaultProfile profile = new DefaultProfile();
                profile.LoadProfile(DeviceName);
                DeviceType = profile.GetDeviceType();
                HasKeymapSupport = profile.HasKeymapSupport();
                return true;
            }
            catch (Exception e)
            {
                // Any failure in the device calls or the lookups is logged and reported as false
                // rather than thrown.
                ZallaRio.WriteLine("InitDevice failed: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// Sets the device's counters to zero
        /// </summary>
        public void ResetStats()
        {
            ((IUsageInfo)_IDeviceDevice).ResetUsage();
            ((IUsageMapInfo)_IDeviceDevice).ResetUsage();
        }

        /// <summary>
        /// Fills stats with the device's counters: buttons, keys, DKMs, distances (cm), profile, macro and keymap uses
        /// </summary>
        public bool GetStats(StatsData stats)
        {
            // The order of this list fixes the index of each count. It holds 23 buttons; then, for
            // each scancode from 1 to 255, three key entries (flags 0, 2 and 4) and one DKM entry;
            // then movement X and Y last, 1045 entries in all.
            List<USAGEINPUT> inputs = new List<USAGEINPUT>();
            for (uint button = 1; button <= MAXBUTTON; button++)
            {
                inputs.Add(MouInput(RZINPUTTYPE.RZINPUTTYPE_MOU, button));
            }
            for (ushort code = 1; code <= 0xFF; code++)
            {
                foreach (ushort flags in KEYFLAGS)
                {
                    inputs.Add(KeyInput(RZINPUTTYPE.RZINPUTTYPE_KB, code, flags));
                }
                inputs.Add(KeyInput(RZINPUTTYPE.RZINPUTTYPE_DKM, code, 0));
            }
            // These two must stay the last entries, because the distance step below reads them as
            // values[Count - 2] and values[Count - 1].
            inputs.Add(MouInput(RZINPUTTYPE.RZINPUTTYPE_MOUMOVEMENT, 0));
            inputs.Add(MouInput(RZINPUTTYPE.RZINPUTTYPE_MOUMOVEMENT, 1));

            // values[i] is taken as the count for inputs[i], so the device must answer in request
            // order.
            uint[] values = GetUsage(inputs);
            uint scrolls = 0;
            uint keystrokes = 0;
            // Movement entries match none of the branches here and are used only by position
            // below.
            for (int i = 0; i < inputs.Count; i++)
            {
                USAGEINPUT input = inputs[i];
                if (input.InputType == RZINPUTTYPE.RZINPUTTYPE_MOU)
                {
                    stats.ButtonList.Add(new Button { Id = (int)input.InputInfo.Mou.Button, Value = (int)values[i] });
                    if (input.InputInfo.Mou.Button == SCROLLUP || input.InputInfo.Mou.Button == SCROLLDOWN)
                    {
                        scrolls += values[i];
                    }
                }
                else if (input.InputType == RZINPUTTYPE.RZINPUTTYPE_KB)
                {
                    stats.KeyList.Add(new Key { Scancode = input.InputInfo.Key.MakeCode, Flags = input.InputInfo.Key.Flags, Value = (int)values[i] });
                    // Keystrokes add up all three flag variants of every scancode.
                    keystrokes += values[i];
                }
                else if (input.InputType == RZINPUTTYPE.RZINPUTTYPE_DKM)
                {
                    stats.DKMList.Add(new DKM { Id = input.InputInfo.DKM.MakeCode, Value = (int)values[i] });
                }
            }

            //counts to cm: movement by the DPI, wheel and keys by the device's properties
            IDPI dpiInfo = _IDeviceDevice as IDPI;
            if (dpiInfo != null)
            {
                _DPITYPE dpi;
                dpiInfo.GetActiveDpiLevel(out dpi);
                // Counts divided by the DPI give inches, and times 2.54 give centimetres: 8000
                // counts at 800 DPI is 10 inches, or 25.4 cm. A zero DPI yields 0, and without
                // IDPI the distances are left as they were.
                stats.MouseDistance.TotalDistanceX = dpi.x == 0 ? 0 : values[inputs.Count - 2] * 2.54 / dpi.x;
                stats.MouseDistance.TotalDistanceY = dpi.y == 0 ? 0 : values[inputs.Count - 1] * 2.54 / dpi.y;
            }
            PropParser properties = new PropParser();
            properties.Load(DeviceName, PID.ToString());
            ScrollWheelItem wheel = properties.GetScrollWheelData();
            // Wheel clicks times the circumference per click. With 24 clicks, a diameter of 20 and
            // 24 clicks per revolution: 24 × π × 20 / 10 / 24 ≈ 6.28.
            stats.MouseDistance.WheelRotation = scrolls * Math.PI * wheel.diameter / 10 / wheel.clicksPerRevolution;
            // Example: 1000 keystrokes with a travel of 4 give 1000 × 4 / 10 = 400.
            stats.KeysDistance = keystrokes * properties.GetKeyDistanceData().KeyTravel / 10;

            // The array order fixes the indexes read below: profile 0, macro 1, keymap 2.
            uint[] mapValues = GetMapUsage(new MAPPINGTYPE[] { MAPPINGTYPE.MAPPINGTYPE_PROFILE, MAPPINGTYPE.MAPPINGTYPE_MACRO, MAPPINGTYPE.MAPPINGTYPE_KEYMAP });
            stats.Profiles = (int)mapValues[0];
            stats.Macros = (int)mapValues[1];
            stats.Keymaps = (int)mapValues[2];
            return true;
        }

        private static USAGEINPUT MouInput(RZINPUTTYPE type, uint button)
        {
            USAGEINPUT input = new USAGEINPUT();
            input.InputType = type;
            // Movement entries reuse the button field, with 0 for the X axis and 1 for Y, matching
            // how GetStats reads them.
            input.InputInfo.Mou.Button = button;
            return input;
        }

        /// <summary>
        /// Serves both keyboard and DKM entries; DKM entries always pass flags 0.
        /// </summary>
        private static USAGEINPUT KeyInput(RZINPUTTYPE type, ushort code, ushort flags)
        {
            USAGEINPUT input = new USAGEINPUT();
            input.InputType = type;
            input.InputInfo.Key.MakeCode = code;
            input.InputInfo.Key.Flags = flags;
            return input;
        }

        /// <summary>
        /// IUsageInfo.GetUsage: one count per input of the table
        /// </summary>
        private uint[] GetUsage(List<USAGEINPUT> inputs)
        {
            // The table is a 32-bit count at its start, followed by the items from the InputItems
            // offset on. It is sized for exactly inputs.Count marshaled USAGEINPUT values.
            int first = Marshal.OffsetOf(typeof(USAGEINPUTTABLE), "InputItems").ToInt32();
            int size = Marshal.SizeOf(typeof(USAGEINPUT));
            IntPtr table = Marshal.AllocCoTaskMem(first + inputs.Count * size);
            try
            {
                Marshal.WriteInt32(table, inputs.Count);
                for (int i = 0; i < inputs.Count; i++)
                {
                    // false, since the fresh block holds no earlier structure to release.
                    Marshal.StructureToPtr(inputs[i], table + first + i * size, false);
                }
                IntPtr output = IntPtr.Zero;
                ((IUsageInfo)_IDeviceDevice).GetUsage(table, ref output);
                // The device allocates the output table; ReadOutputTable reads it and frees it.
                return ReadOutputTable(output);
            }
            finally
            {
                // Frees the request table even when GetUsage throws.
                Marshal.FreeCoTaskMem(table);
            }
        }

        /// <summary>
        /// IUsageMapInfo.GetUsage: one count per mapping type of the table
        /// </summary>
        private uint[] GetMapUsage(MAPPINGTYPE[] types)
        {
            int first = Marshal.OffsetOf(typeof(USAGEMAPINPUTTABLE), "MapType").ToInt32();
            // Same layout as the table in GetUsage, with each mapping type written as a 4-byte
            // integer.
            IntPtr table = Marshal.AllocCoTaskMem(first + types.Length * 4);
            try
            {
                Marshal.WriteInt32(table, types.Length);
                for (int i = 0; i < types.Length; i++)
                {
                    Marshal.WriteInt32(table + first + i * 4, (int)types[i]);
                }
                IntPtr output = IntPtr.Zero;
                ((IUsageMapInfo)_IDeviceDevice).GetUsage(table, ref output);
                return ReadOutputTable(output);
            }
            finally
            {
                Marshal.FreeCoTaskMem(table);
            }
        }

        private static uint[] ReadOutputTable(IntPtr output)
        {
            int first = Marshal.OffsetOf(typeof(USAGEOUTPUTTABLE), "Values").ToInt32();
            // The output table starts with its count, and each value is 4 bytes apart from the
            // Values offset on.
            uint[] values = new uint[Marshal.ReadInt32(output)];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = (uint)Marshal.ReadInt32(output + first + i * 4);
            }
            // Freed with the COM task allocator, so the device must allocate it the same way; the
            // pointer must not be used after this.
            Marshal.FreeCoTaskMem(output);
            return values;
        }
    }
}
