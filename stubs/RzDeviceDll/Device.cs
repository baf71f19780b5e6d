// Stand-in for the rzdevicedll COM server's device object (rzdevicedllLib.Device): one attached device that counts the input fed to it.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Ixtelin.DataTracking;
using Ixtelin.DataTracking.DeviceEvents;

namespace rzdevicedllLib
{
    /// <summary>
    /// A device: its ids, edition and layout, its usage counters and the connection point of its input events
    /// </summary>
    public class Device : IEditionInfo, IUsageInfo, IUsageMapInfo, IConnectionPointContainer
    {
        protected uint m_Pid;
        protected uint m_Edition;
        protected _KEYBOARDLAYOUT m_Layout;
        protected _BUTTONMASKTYPE_ m_PressMask = _BUTTONMASKTYPE_.BUTTONMASKTYPE_NONE;
        protected _BUTTONMASKTYPE_ m_ReleaseMask = _BUTTONMASKTYPE_.BUTTONMASKTYPE_NONE;
        protected InputEventsConnectionPoint m_InputEvents;
        Dictionary<long, uint> m_Usage = new Dictionary<long, uint>();
        Dictionary<MAPPINGTYPE, uint> m_MapUsage = new Dictionary<MAPPINGTYPE, uint>();

        /// <param name="layout">a _KEYBOARDLAYOUT value</param>
        public Device(uint pid, uint edition, uint layout)
        {
            m_Pid = pid;
            m_Edition = edition;
            m_Layout = (_KEYBOARDLAYOUT)layout;
            m_InputEvents = new InputEventsConnectionPoint(this);
        }

        public void GetDeviceInfo(out _DEVICEINFOTYPE pInfo)
        {
            CheckAttached();
            pInfo = new _DEVICEINFOTYPE();
            pInfo.dwProductId = m_Pid;
        }

        public void GetEditionInfo(out _KEYBOARDLAYOUT pLayout, out uint pEditionID)
        {
            CheckAttached();
            pLayout = m_Layout;
            pEditionID = m_Edition;
        }

        #region Input fed to the device
        public void PressButton(uint button)
        {
            Count(RZINPUTTYPE.RZINPUTTYPE_MOU, button, 0, 1);
            RaiseMouseEvent(button, m_PressMask, RzInputConverter.MODIFIER_PRESSED);
        }

        public void ReleaseButton(uint button)
        {
            RaiseMouseEvent(button, m_ReleaseMask, RzInputConverter.MODIFIER_RELEASED);
        }

        public void PressKey(ushort makeCode, ushort flags)
        {
            Count(RZINPUTTYPE.RZINPUTTYPE_KB, makeCode, flags, 1);
        }

        public void PressDkm(ushort id)
        {
            Count(RZINPUTTYPE.RZINPUTTYPE_DKM, id, 0, 1);
        }

        /// <summary>
        /// Movement in counts: the distance along each axis is counted
        /// </summary>
        public void Move(int dx, int dy)
        {
            Count(RZINPUTTYPE.RZINPUTTYPE_MOUMOVEMENT, 0, 0, (uint)Math.Abs(dx));
            Count(RZINPUTTYPE.RZINPUTTYPE_MOUMOVEMENT, 1, 0, (uint)Math.Abs(dy));
        }

        public void UseMapping(MAPPINGTYPE type)
        {
            lock (m_MapUsage)
            {
                uint value;
                m_MapUsage.TryGetValue(type, out value);
                m_MapUsage[type] = value + 1;
            }
        }
        #endregion

        #region IUsageInfo: a USAGEINPUTTABLE in, a USAGEOUTPUTTABLE (one count per input) out
        void IUsageInfo.GetUsage(IntPtr pInputTable, ref IntPtr ppOutputTable)
        {
            CheckAttached();
            int count = Marshal.ReadInt32(pInputTable);
            int first = Marshal.OffsetOf(typeof(USAGEINPUTTABLE), "InputItems").ToInt32();
            int size = Marshal.SizeOf(typeof(USAGEINPUT));
            uint[] values = new uint[count];
            lock (m_Usage)
            {
                for (int i = 0; i < count; i++)
                {
                    USAGEINPUT input = (USAGEINPUT)Marshal.PtrToStructure(pInputTable + first + i * size, typeof(USAGEINPUT));
                    uint value;
                    m_Usage.TryGetValue(UsageKey(input), out value);
                    values[i] = value;
                }
            }
            ppOutputTable = WriteOutputTable(values);
        }

        void IUsageInfo.ResetUsage()
        {
            CheckAttached();
            lock (m_Usage)
            {
                m_Usage.Clear();
            }
        }
        #endregion

        #region IUsageMapInfo: a USAGEMAPINPUTTABLE in, a USAGEOUTPUTTABLE out
        void IUsageMapInfo.GetUsage(IntPtr pInputTable, ref IntPtr ppOutputTable)
        {
            CheckAttached();
            int count = Marshal.ReadInt32(pInputTable);
            int first = Marshal.OffsetOf(typeof(USAGEMAPINPUTTABLE), "MapType").ToInt32();
            uint[] values = new uint[count];
            lock (m_MapUsage)
            {
                for (int i = 0; i < count; i++)
                {
                    uint value;
                    m_MapUsage.TryGetValue((MAPPINGTYPE)Marshal.ReadInt32(pInputTable + first + i * 4), out value);
                    values[i] = value;
                }
            }
            ppOutputTable = WriteOutputTable(values);
        }

        void IUsageMapInfo.ResetUsage()
        {
            CheckAttached();
            lock (m_MapUsage)
            {
                m_MapUsage.Clear();
            }
        }
        #endregion

        #region IConnectionPointContainer
        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if (riid != typeof(IRzInputEvents).GUID)
            {
                throw new COMException("No such connection point", unchecked((int)0x80040200));
            }
            ppCP = m_InputEvents;
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            throw new NotImplementedException();
        }
        #endregion

        void Count(RZINPUTTYPE type, uint code, uint flags, uint amount)
        {
            long key = ((long)type << 32) | (code << 16) | flags;
            lock (m_Usage)
            {
                uint value;
                m_Usage.TryGetValue(key, out value);
                m_Usage[key] = value + amount;
            }
        }

        static long UsageKey(USAGEINPUT input)
        {
            if (input.InputType == RZINPUTTYPE.RZINPUTTYPE_KB || input.InputType == RZINPUTTYPE.RZINPUTTYPE_DKM)
            {
                return ((long)input.InputType << 32) | ((uint)input.InputInfo.Key.MakeCode << 16) | input.InputInfo.Key.Flags;
            }
            return ((long)input.InputType << 32) | (input.InputInfo.Mou.Button << 16);
        }

        static IntPtr WriteOutputTable(uint[] values)
        {
            int first = Marshal.OffsetOf(typeof(USAGEOUTPUTTABLE), "Values").ToInt32();
            IntPtr table = Marshal.AllocCoTaskMem(first + values.Length * 4);
            Marshal.WriteInt32(table, values.Length);
            for (int i = 0; i < values.Length; i++)
            {
                Marshal.WriteInt32(table + first + i * 4, (int)values[i]);
            }
            return table;
        }

        void RaiseMouseEvent(uint button, _BUTTONMASKTYPE_ mask, uint modifier)
        {
            if (((int)mask & (1 << ((int)button - 1))) == 0)
            {
                return;
            }
            INPUTEVENTDATATYPE data = new INPUTEVENTDATATYPE();
            data.Mou.Button = button;
            data.Mou.Modifier = modifier;
            m_InputEvents.Raise(RZINPUTEVENTTYPE.RZINPUTEVENT_MOU, data);
        }

        /// <summary>
        /// A device that was unplugged answers no more calls
        /// </summary>
        void CheckAttached()
        {
            lock (DeviceEnumerator.Devices)
            {
                if (!DeviceEnumerator.Devices.Contains(this))
                {
                    throw new COMException("Device not connected", unchecked((int)0x8007048F));
                }
            }
        }
    }

    /// <summary>
    /// A mouse: it also reports its DPI and sends button events for the buttons its input mode asks for
    /// </summary>
    public class MouseDevice : Device, IMouInputCBMode, IDPI
    {
        _DPITYPE m_Dpi;

        public MouseDevice(uint pid, uint edition, uint dpi) : base(pid, edition, 0)
        {
            m_Dpi.x = dpi;
            m_Dpi.y = dpi;
        }

        public void SetInputMode(_BUTTONMASKTYPE_ Press, _BUTTONMASKTYPE_ Release)
        {
            m_PressMask = Press;
            m_ReleaseMask = Release;
        }

        public void GetActiveDpiLevel(out _DPITYPE pLevel)
        {
            pLevel = m_Dpi;
        }
    }

    /// <summary>
    /// The connection point of IRzInputEvents: the advised sinks get the device's input events
    /// </summary>
    public class InputEventsConnectionPoint : IConnectionPoint
    {
        IConnectionPointContainer m_Container;
        Dictionary<int, IRzInputEvents> m_Sinks = new Dictionary<int, IRzInputEvents>();
        int m_NextCookie = 1;

        public InputEventsConnectionPoint(IConnectionPointContainer container)
        {
            m_Container = container;
        }

        public void Advise(object pUnkSink, out int pdwCookie)
        {
            lock (m_Sinks)
            {
                pdwCookie = m_NextCookie++;
                // A sink that does not implement IRzInputEvents makes this cast throw
                // InvalidCastException here, whereas under the COM connection-point contract
                // Advise returns CONNECT_E_CANNOTCONNECT for such a sink.
                m_Sinks.Add(pdwCookie, (IRzInputEvents)pUnkSink);
            }
        }

        public void Unadvise(int dwCookie)
        {
            lock (m_Sinks)
            {
                // An unknown cookie is silently ignored here, since Dictionary.Remove just returns
                // false, whereas under the COM connection-point contract Unadvise fails with
                // CONNECT_E_NOCONNECTION.
                m_Sinks.Remove(dwCookie);
            }
        }

        public void GetConnectionInterface(out Guid pIID)
        {
            pIID = typeof(IRzInputEvents).GUID;
        }

        public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
        {
            ppCPC = m_Container;
        }

        public void EnumConnections(out IEnumConnections ppEnum)
        {
            throw new NotImplementedException();
        }

        public void Raise(RZINPUTEVENTTYPE flag, INPUTEVENTDATATYPE data)
        {
            List<IRzInputEvents> sinks;
            lock (m_Sinks)
            {
                sinks = new List<IRzInputEvents>(m_Sinks.Values);
            }
            foreach (IRzInputEvents sink in sinks)
            {
                sink.OnRzInputEvent(flag, data);
            }
        }
    }
}
