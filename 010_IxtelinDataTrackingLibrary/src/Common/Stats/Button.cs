namespace Ixtelin.DataTracking.Common.Stats
{
    /// <summary>
    /// Button class
    /// </summary>
    /// <remarks>This class encapsulates all available button features of a Ixtelin Device</remarks>
    public class Button
    {   
        /// <summary>
        /// Default constructor
        /// </summary>
        public Button()
        {
        }
        /// <summary>
        /// copy constructor
        /// </summary>
        public Button(Button newValue)
        {
            // newValue must not be null. Both fields are value types, so the copy is independent
            // of the source.
            _id = newValue.Id;
            _value = newValue.Value;
        }
        /// <summary>
        /// Button id
        /// </summary>
        public int Id { get { return _id; } set { _id = value; } }
        /// <summary>
        /// Button Value
        /// </summary>
        public int Value { get { return _value; } set { _value = value; } }
        /// <summary>
        /// Button id
        /// </summary>
        int _id;
        /// <summary>
        /// Button value
        /// </summary>
        int _value;
    }
}
