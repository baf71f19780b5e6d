/*
 * Holds the keyboard code table and the small device identity types. KeyCodeGenerator reads a
 * binary key definition file once, when its static instance is created. It builds a dictionary
 * from a PS/2 set 1 make state (scan code plus extended flag) to a HID usage string and key label.
 * getHIDInfo looks up an entry by key state, and GetKeyLabel searches in the other direction, from
 * usage to label. DevicePIDEdition and DevicePIDSKU pair a product id with an edition or a SKU and
 * carry value comparers for hashed collections. DeviceInformation wraps a DevicePIDEdition
 * together with a name and a vendor id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Utils;
using System.Linq;

namespace Ixtelin.DataTracking
{
    public sealed class KeyCodeGenerator
    {
        /// <summary>
        /// Uses sKeyState.EqualityComparer so keys compare by value; with default reference
        /// equality, a lookup with a new sKeyState instance would never match.
        /// </summary>
        private Dictionary<sKeyState, KeyCodeInfo> _HIDTable;

        private static readonly KeyCodeGenerator instance = new KeyCodeGenerator();

        /// <summary>
        /// Returns null for an unknown key state. If reading stopped partway, the table holds only
        /// the entries added before the failure.
        /// </summary>
        public static string getHIDInfo(sKeyState skey)
        {
            if (instance._HIDTable.ContainsKey(skey))
            {
                return instance._HIDTable[skey].HIDUsage;
            }
            return null;
        }

        /// <summary>
        /// The usage "070048" is returned as "Pause" without searching the table. Otherwise the
        /// method scans every value and takes the first match in dictionary enumeration order. When
        /// nothing matches, FirstOrDefault yields a default pair whose Value is null, so the result
        /// is "", as it is for a null label.
        /// </summary>
        public static string GetKeyLabel(string hidusage)
        {
            if ("070048" == hidusage)
            {
                return "Pause";
            }

            KeyCodeInfo info = instance._HIDTable.Where(x => x.Value.HIDUsage == hidusage).FirstOrDefault().Value;
            string keylabel = (info != null && info.KeyLabel != null) ? info.KeyLabel : "";
            if (keylabel.Length > 0)
                return keylabel;
            else
                return "";

        }

        private KeyCodeGenerator()
        {
            OpenFile();
        }

        /// <summary>
        /// File layout as read: an Int32 key count, then for each key an Int32 byte length, that
        /// many bytes of UTF-16 little-endian label, a UInt16 usage page, a UInt16 usage id, and
        /// four blocks of ten (scan code, extended) UInt16 pairs. The blocks come in this order:
        /// set 1 make, set 1 break, set 2 make, set 2 break. Example: the label "A" takes 2 bytes,
        /// so its record is 4+2+4+160 = 170 bytes.
        /// </summary>
        private void OpenFile()
        {
            try
            {
                _HIDTable = new Dictionary<sKeyState, KeyCodeInfo>(new sKeyState.EqualityComparer());
                String filepath = Path.Combine(ResourcesManager.GetResourcesDevicesFolder(), FileDefinitions.KBDDEFDAT);

                // A missing file or truncated data throws. The exception is caught and logged, and
                // the table keeps whatever was added before the failure.
                using (BinaryReader binReader = new BinaryReader(File.Open(filepath, FileMode.Open)))
                {
                    int numKeys = binReader.ReadInt32();
                    int i;
                    for (i = numKeys; i > 0; i--)
                    {
                        int KeyLabelLen = binReader.ReadInt32();

                        sKbdData keyData = new sKbdData();
                        byte[] arr = new byte[KeyLabelLen];
                        arr = binReader.ReadBytes(KeyLabelLen);
                        var u = new System.Text.UnicodeEncoding();
                        keyData.KeyLabel = u.GetString(arr);

                        keyData.HIDUsagePage = binReader.ReadUInt16();
                        keyData.HIDUsageID = binReader.ReadUInt16();

                        HIDInfo hidinfo = new HIDInfo();
                        hidinfo.HIDUsagePage = keyData.HIDUsagePage;
                        hidinfo.HIDUsageID = keyData.HIDUsageID;

                        for (int j = 0; j < keyData.PS2Set1MakeStates.Length; j++)
                        {
                            keyData.PS2Set1MakeStates[j] = new sKeyState();
                            keyData.PS2Set1MakeStates[j].m_Scancode = binReader.ReadUInt16();
                            keyData.PS2Set1MakeStates[j].m_Extended = binReader.ReadUInt16();
                        }

                        // Must run after the set 1 make states have been read and before the table
                        // lookup, because it builds the dictionary key from those states.
                        MakeKeyState(ref keyData);
                        
                        // When two records produce the same make state, the first one read keeps
                        // the entry and later ones are dropped.
                        if (!_HIDTable.ContainsKey(keyData.KeyState))
                        {
                            // The page becomes at least two hex digits and the id at least four.
                            // Example: page 0x0C with id 0x00E9 gives "0C00E9".
                            string usage = string.Format("{0, 0:X2}{1, 0:X4}", hidinfo.HIDUsagePage, hidinfo.HIDUsageID);
                            _HIDTable.Add(keyData.KeyState, new KeyCodeInfo(usage, keyData.KeyLabel));
                        }
                        // The break states and the set 2 states are read only to advance the
                        // stream to the next record; none of them goes into the table.
                        for (int j = 0; j < keyData.PS2Set1BreakStates.Length; j++)
                        {
                            keyData.PS2Set1BreakStates[j] = new sKeyState();
                            keyData.PS2Set1BreakStates[j].m_Scancode = binReader.ReadUInt16();
                            keyData.PS2Set1BreakStates[j].m_Extended = binReader.ReadUInt16();
                        }
                        for (int j = 0; j < keyData.PS2Set2MakeStates.Length; j++)
                        {
                            keyData.PS2Set2MakeStates[j] = new sKeyState();
                            keyData.PS2Set2MakeStates[j].m_Scancode = binReader.ReadUInt16();
                            keyData.PS2Set2MakeStates[j].m_Extended = binReader.ReadUInt16();
                        }
                        for (int j = 0; j < keyData.PS2Set2BreakStates.Length; j++)
                        {
                            keyData.PS2Set2BreakStates[j] = new sKeyState();
                            keyData.PS2Set2BreakStates[j].m_Scancode = binReader.ReadUInt16();
                            keyData.PS2Set2BreakStates[j].m_Extended = binReader.ReadUInt16();
                        }
                    }
                }

            }
            catch (Exception)
            {
                Logs.ZallaRio.WriteLine("KeyCodeGenerator OpenFile failed");
            }

        }

        /// <summary>
        /// The key is normally the first set 1 make state. For the key labelled "Pause", if any of
        /// the ten make states has scan code 0 or a nonzero extended flag, the scan code comes from
        /// the second make state while the extended flag stays from the first. Example: make states
        /// (10,1) then (20,0) give the key (20,1).
        /// </summary>
        private void MakeKeyState(ref sKbdData keyData)
        {
            keyData.KeyState.m_Scancode = keyData.PS2Set1MakeStates[0].m_Scancode;
            keyData.KeyState.m_Extended = keyData.PS2Set1MakeStates[0].m_Extended;

            if ("Pause" == keyData.KeyLabel)
            {
                for (int j = 0; j < keyData.PS2Set1MakeStates.Length; j++)
                {
                    if (keyData.PS2Set1MakeStates[j].m_Scancode == 0 || keyData.PS2Set1MakeStates[j].m_Extended > 0)
                    {
                        keyData.KeyState.m_Scancode = keyData.PS2Set1MakeStates[1].m_Scancode;
                        break;
                    }
                }

            }


        }


    }


    /// <summary>
    /// Both properties are settable, so an instance must not be changed while it is a key in a set
    /// or dictionary that uses this comparer; its hash would change.
    /// </summary>
    public class DevicePIDEdition
    {
        private int _PID;
        private int _EditionID;

        public DevicePIDEdition(DevicePIDEdition pidEd)
        {
            _PID = pidEd.PID;
            _EditionID = pidEd.EditionID;
        }

        public DevicePIDEdition(int pid, int editionID)
        {
            _PID = pid;
            _EditionID = editionID;
        }

        public int PID
        {
            get
            {
                return _PID;
            }
            set
            {
                _PID = value;
            }
        }

        public int EditionID
        {
            get
            {
                return _EditionID;
            }
            set
            {
                _EditionID = value;
            }
        }

       
        /// <summary>
        /// Equality requires both fields to match. The hash XORs them, so (3,5) and (5,3) share the
        /// hash 6 but still compare unequal.
        /// </summary>
        public class EqualityComparer : IEqualityComparer<DevicePIDEdition>
        {
            public bool Equals(DevicePIDEdition x, DevicePIDEdition y)
            {
                return x.PID == y.PID && x.EditionID == y.EditionID;
            }

            public int GetHashCode(DevicePIDEdition x)
            {
                return x.PID ^ x.EditionID;
            }
        }
    }

    /// <summary>
    /// EditionID is derived from the SKU only in the SKU constructor; setting SKU or PID later does
    /// not recompute it.
    /// </summary>
    public class DevicePIDSKU
    {
        private int _PID;
        private int _EditionID;
        private string _SKU;

        public string SKU
        {
            get { return _SKU; }
            set { _SKU = value; }
        }

        public int PID
        {
            get
            {
                return _PID;
            }
            set
            {
                _PID = value;
            }
        }

        public int EditionID
        {
            get
            {
                return _EditionID;
            }
            set
            {
                _EditionID = value;
            }
        }

        public DevicePIDSKU(DevicePIDSKU pidEd)
        {
            _PID = pidEd.PID;
            _EditionID = pidEd.EditionID;
            _SKU = pidEd.SKU;
        }

        public DevicePIDSKU(int pid, string sku)
        {
            _PID = pid;
            _SKU = sku;
            _EditionID = ConvertSKUToEditionID();

        }

        /// <summary>
        /// Takes the text after the first hyphen and parses it as an integer. "ABC-12" gives 12.
        /// "ABC-12-3" gives 0, because "12-3" does not parse. A SKU with no hyphen parses "" and
        /// gives 0. A null SKU throws in IndexOf, and the catch logs it and returns 0.
        /// </summary>
        private Int32 ConvertSKUToEditionID()
        {
            int ret = 0;
            string sku = "";
            string sedition = "";

            try
            {
                sku = _SKU;
                int i = sku.IndexOf("-");
                if (i != -1)
                {
                    sedition = sku.Substring(i + 1);
                }
                if (Int32.TryParse(sedition, out ret))
                {
                    Logs.ZallaRio.WriteLine(DateTime.Now, "DeviceInformationParser Converted SKU to edition PID: " + _PID + " SKU:" + sku + " Edition:" + sedition);
                }

            }
            catch
            {
                Logs.ZallaRio.WriteLine(DateTime.Now, "DeviceInformationParser Cannot convert SKU to edition PID:" + _PID + " SKU:" + sku);
                ret = 0;
            }

            return ret;
        }

        /// <summary>
        /// Equality uses PID and SKU only; EditionID is not compared.
        /// </summary>
        public class EqualityComparer : IEqualityComparer<DevicePIDSKU>
        {
            public bool Equals(DevicePIDSKU x, DevicePIDSKU y)
            {
                return x.PID == y.PID && x.SKU == y.SKU;
            }

            public int GetHashCode(DevicePIDSKU x)
            {
                return x.PID ^ x.SKU.GetHashCode();
            }
        }
    }

    /// <summary>
    /// PID and EditionID read and write through a private DevicePIDEdition that starts at (0,0).
    /// </summary>
    public class DeviceInformation
    {
        public DeviceInformation()
        {
        }
        /// <summary>
        /// The copy constructor copies values into this object's own DevicePIDEdition, so the two
        /// objects share no state. DisplayName is not copied.
        /// </summary>
        public DeviceInformation(DeviceInformation di)
        {
            _name = di.Name;
            _VID = di.VID;
            _PIDEdition.EditionID = di._PIDEdition.EditionID;
            _PIDEdition.PID = di._PIDEdition.PID;
        }
        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int PID
        {
            get { return _PIDEdition.PID; }
            set { _PIDEdition.PID = value; }

        }

        private int _VID = 0;
        public int VID
        {
            get { return _VID; }
            set { _VID = value; }
        }

        public int EditionID
        {
            get { return _PIDEdition.EditionID; }
            set { _PIDEdition.EditionID = value; }

        }

        private DevicePIDEdition _PIDEdition = new DevicePIDEdition(0,0);

        public string DisplayName { get; set;}
    }
}
