namespace Ixtelin.DataTracking.Common.Stats
{
    /// <summary>
    /// Definition of DKM code.
    /// </summary>
    /// <remarks>This class encapsulates the definition of a DKM code.</remarks>
    public class DKM
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public DKM()
        {

        }

        /// <summary>
        /// Copy constructor. 
        /// </summary>
        /// <remarks>
        /// Utilize in cases where the IxtelinDevice itself is the underlying member
        /// and it is needed to provide as return type an item which should be
        /// independent of the device itself
        /// </remarks>
        public DKM(DKM newValue)
        {
            // newValue must not be null. The copy shares the Keystring reference, but strings are
            // immutable, so later changes to either object do not affect the other.
            _id = newValue.Id;
            _value = newValue.Value;
            _keystring = newValue.Keystring;
        }

		/// <summary>
		/// Keystring
		/// </summary>
	    public string Keystring { get { return _keystring; } set {_keystring = value;}}
        /// <summary>
        /// DKM Id
        /// </summary>
        public int Id { get { return _id; } set { _id = value; } }
        /// <summary>
        /// DKM Value
        /// </summary>
        public int Value { get { return _value; } set { _value = value; } }

		/// <summary>
		/// Keystring
		/// </summary>
		string _keystring;
        /// <summary>
        /// DKM id
        /// </summary>
        int _id;
        /// <summary>
        /// DKM value
        /// </summary>
        int _value;
    }
}
