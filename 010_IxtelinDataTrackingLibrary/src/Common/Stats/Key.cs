using System;

namespace Ixtelin.DataTracking.Common.Stats
{
    /// <summary>
    /// Key class
    /// </summary>
    /// <remarks>This class encapsulates all available Key features of a Ixtelin Device</remarks>
    public class Key
    {   
        /// <summary>
        /// Default constructor
        /// </summary>
        public Key()
        {
        }
        /// <summary>
        /// Copt constructor
        /// </summary>
        public Key(Key newValue)
        {
            // newValue must not be null. All four backing fields are copied; a new field must be
            // added here too, or copies will silently keep its default. The shared Keystring
            // reference is immutable.
            _scancode = newValue.Scancode;
            _flags = newValue.Flags;
            _value = newValue.Value;
            _keystring = newValue.Keystring;
        }
        /// <summary>
        /// Keystring
        /// </summary>
        public string Keystring { get { return _keystring; } set { _keystring = value; } }
        /// <summary>
        /// Key scan code
        /// </summary>
        public int Scancode { get { return _scancode; } set { _scancode = value; } }
        /// <summary>
        /// Key flags
        /// </summary>
        public int Flags { get { return _flags; } set { _flags = value; } }
        /// <summary>
        /// Key value
        /// </summary>
        public int Value { get { return _value; } set { _value = value; } }
        /// <summary>
        /// Keystring
        /// </summary>
        string _keystring;
        /// <summary>
        /// Key scan code
        /// </summary>
        int _scancode;
        /// <summary>
        /// Key flags
        /// </summary>
        int _flags;
        /// <summary>
        /// Key value
        /// </summary>
        int _value;
    }
}
