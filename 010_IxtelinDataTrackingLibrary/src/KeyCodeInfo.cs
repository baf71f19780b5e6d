/*
 * Data holders for the key definition table. sKeyState is one scan code with its extended flag,
 * plus a value comparer. sKbdData is one key record with four ten-slot state arrays whose elements
 * start null until the reader fills each slot. HIDInfo carries a usage page and id. KeyCodeInfo is
 * what each table entry stores: the formatted usage string and the label.
 */
using System;
using System.Collections.Generic;

namespace Ixtelin.DataTracking
{
    public class sKeyState
    {
        public UInt16 m_Scancode;
        public UInt16 m_Extended;

        public class EqualityComparer : IEqualityComparer<sKeyState>
        {
            public bool Equals(sKeyState x, sKeyState y)
            {
                return x.m_Scancode == y.m_Scancode && x.m_Extended == y.m_Extended;
            }

            /// <summary>
            /// The XOR hash makes (1,0) and (0,1) collide, but Equals still tells them apart.
            /// </summary>
            public int GetHashCode(sKeyState x)
            {
                return x.m_Scancode ^ x.m_Extended;
            }
        }
    }

    public class sKbdData
    {
        public uint KeyDefID;
        public string KeyLabel;
        public ushort HIDUsagePage;
        public ushort HIDUsageID;

        public sKeyState[] PS2Set1MakeStates = new sKeyState[10];
        public sKeyState[] PS2Set1BreakStates = new sKeyState[10];
        public sKeyState[] PS2Set2MakeStates = new sKeyState[10];
        public sKeyState[] PS2Set2BreakStates = new sKeyState[10];

        public sKeyState KeyState = new sKeyState();

    };

    public class HIDInfo
    {
        public ushort HIDUsagePage;
        public ushort HIDUsageID;
    };

    public class KeyCodeInfo
    {
        public string HIDUsage;
        public string KeyLabel;

        public KeyCodeInfo(string hidusage, string keylabel)
        {
            HIDUsage = hidusage;
            KeyLabel = keylabel;
        }
    }

}
