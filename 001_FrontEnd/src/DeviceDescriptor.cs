using System;
using System.Linq;
using System.IO;
using Ixtelin.DataTracking.Common;
using System.Drawing;

namespace Ixtelin.DataTracking.FrontEnd
{
    /// <summary>
    /// Class which describes the device image asset
    /// </summary>
    public class DeviceImageDetails
    {
        /// <summary>
        /// Holds a single location and status pair; several descriptors can end up sharing one
        /// instance, because copying a descriptor copies only the reference.
        /// </summary>
        public string       imgPath;            // file URL
        public RzImageStatus imgStatus;          // whether this is a high or low res image
    };

    /// <summary>
    /// Structure which describes the keyboard image asset
    /// </summary>
    public class KeyboardImage
    { 
        private DeviceImageDetails  _ImagePath = new DeviceImageDetails();
        private Rectangle           _rectpt = new Rectangle();
    
        public KeyboardImage()
        {
        }

        /// <summary>
        /// ImagePath is a class, so the copy and the source share the same details object.
        /// Rectangle is a struct, so Rectpt is copied by value.
        /// </summary>
        public KeyboardImage(KeyboardImage src)
        {
            ImagePath = src.ImagePath;
            Rectpt = src.Rectpt;
        }

        public DeviceImageDetails ImagePath
        {
            get { return _ImagePath; }
            set { _ImagePath = value; }
        }

        public Rectangle Rectpt
        {
            get { return _rectpt; }
            set { _rectpt = value; }
        }
    };

    /// <summary>
    /// Class which describes a device 
    /// </summary>
    public class DeviceDescriptor	
	{ 
        private LayoutParser        _KeyboardLayoutData;
        private bool                _IsConnected;
        private string              _ID                 = "";       // Common.RzDevice 
        private string              _EditionID          = "";       // Common.RzDevice 
        private string              _KeyboardLayout     = "";
        private string              _Name               = "";
        private string              _Details            = "";
        private string              _HomeDirectory      = "";

        public static string        StatsFolder         = "";       // this is set externally from the program save path 
        private DeviceImageDetails  _ImagePath = new DeviceImageDetails();          // RODIN: image
        private DeviceImageDetails  _ThumbPath = new DeviceImageDetails();          // RODIN: thumbnail
        private DeviceImageDetails  _LayoutXMLPath = new DeviceImageDetails();      // RODIN: keylayout
        private DeviceImageDetails  _PropertyXMLPath = new DeviceImageDetails();    // RODIN: property
        private string              _SkinsDirectory = "";
        private RzDeviceType        _DeviceType = RzDeviceType.eDTAll;              // Common.RzDevice 

        private static DeviceDescriptor _AllDevicesDescriptor       = null;
        private static DeviceDescriptor _OtherDevicesDescriptor     = null;

        private DeviceItem          _Data;

        private bool                _hasKeymapSupport;

        private ScrollWheelItem     _scrollWheelData;

        private KeyDistanceItem     _keyDistanceData;

        public DeviceDescriptor()
		{
		}

        /// <summary>
        /// IsConnected, Data and the scroll-wheel and key-distance data are not copied. The last
        /// two are loaded from the property file once both ID and HomeDirectory have been set, and
        /// HomeDirectory is assigned after ID.
        /// </summary>
        public DeviceDescriptor(DeviceDescriptor src)
        {
            ID = src.ID;
            EditionID = src.EditionID;
            KeyboardLayout = src.KeyboardLayout;
            Name = src.Name;
            Details = src.Details;
            // These DeviceImageDetails and the layout parser are shared by reference with src, not
            // duplicated.
            ImagePath = src.ImagePath;
            ThumbPath = src.ThumbPath;
            LayoutXMLPath = src.LayoutXMLPath;
            PropertyXMLPath = src.PropertyXMLPath;
            HomeDirectory = src.HomeDirectory;
            SkinsDirectory = src.SkinsDirectory;
            DeviceType = src.DeviceType;
            HasKeymapSupport = src.HasKeymapSupport;
            KeyboardLayoutData = src.KeyboardLayoutData;
        }

		~DeviceDescriptor()
		{ 
		}

        /// <summary>
        /// Property which store whether the device has AbxxKeymap.exe support
        /// </summary>
        public bool             HasKeymapSupport
        {
            get { return _hasKeymapSupport; }
            set { _hasKeymapSupport = value; }
        }

        /// <summary>
        /// Property which stores the whether the device is connected
        /// </summary>
        public bool             IsConnected
        {
            get { return _IsConnected; }
            set { _IsConnected = value; }
        }

        /// <summary>
        /// Property which stores the device type
        /// </summary>
        public RzDeviceType     DeviceType
        {
            get { return _DeviceType; }
            set { _DeviceType = value; }
        }

        /// <summary>
        /// Property which stores the device ID as a string
        /// </summary>
        public string          ID
        {
            // Setting ID may load the property file. That load only runs while scroll-wheel or
            // key-distance data is still missing, so changing ID later does not reload.
            get { return _ID; }
            set 
            { 
                _ID = value;
                LoadPropertiesXML();
            }
        }

        /// <summary>
        /// Property which stores the device Edition ID as a string
        /// </summary>
        public string          EditionID
        {
            get { return _EditionID; }
            set { _EditionID = value; }
        }

        /// <summary>
        /// Property which stores the keyboard layout as a string(dbg only)
        /// </summary>
        public string KeyboardLayout
        {
            get { return _KeyboardLayout; }
            set { _KeyboardLayout = value; }
        }

        /// <summary>
        /// Property which stores the device description as a string
        /// </summary>
        public string          Details
        {
            get { return _Details; }
            set { _Details = value; }
        }

        /// <summary>
        /// Property which stores the device home directory
        /// </summary>
        public string          HomeDirectory
        {
            get { return _HomeDirectory; }
            set 
            { 
                // Assigned before the load, because LoadPropertiesXML reads HomeDirectory.
                _HomeDirectory = value;
                LoadPropertiesXML();
            }
        }

        public string          SkinsDirectory
        {
            get { return _SkinsDirectory; }
            set { _SkinsDirectory = value; }
        }

        /// <summary>
        /// Property which stores devices short name
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set 
            {
                // Throws on a null value, because ChangeName calls Replace on it.
                ChangeName(value);
            }
        }

        /// <summary>
        /// Change name
        /// </summary>
        /// <param name="value"></param>
        private void ChangeName(string value)
        {
            // Replace is case-sensitive and removes every occurrence, not only a leading one. For
            // example, "Ixtelin Foo Bar" becomes "Foo Bar" here and "FooBar" after the next line.
            _Name = value.Replace("Ixtelin", "").Trim();  // get rid of forenames
            _Name = _Name.Replace(" ", "");             // get rid of spaces
        }

        /// <summary>
        /// Gets the path to the device resource file.
        /// </summary>
        public string FullPath
        {
            // Path.Combine skips empty parts. With StatsFolder "C:\Stats", HomeDirectory "Dev",
            // EditionID "2" and an empty KeyboardLayout, the result is "C:\Stats\Dev\2". A rooted
            // later part discards all the parts before it.
            get { return Path.Combine(StatsFolder, HomeDirectory, EditionID, KeyboardLayout); }
        }

        /// <summary>
        /// Property which store image details for the device
        /// </summary>
        public DeviceImageDetails ImagePath
        {
            get { return _ImagePath; }
            set { _ImagePath = value; }
        }

        /// <summary>
        /// Property which store image details for the device
        /// </summary>
        public DeviceImageDetails ThumbPath
        {
            get { return _ThumbPath; }
            set { _ThumbPath = value; }
        }

        /// <summary>
        /// Property which store layout XML for the device
        /// </summary>
        public DeviceImageDetails LayoutXMLPath
        {
            get { return _LayoutXMLPath; }
            set { _LayoutXMLPath = value; }
        }

        /// <summary>
        /// Property which stores image details for the device
        /// </summary>
        public DeviceImageDetails PropertyXMLPath
        {
            get { return _PropertyXMLPath; }
            set { _PropertyXMLPath = value; }
        }

        /// <summary>
        /// Property which stores raw stats data
        /// </summary>
        public DeviceItem       Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        /// <summary>
        /// Property which store Keyboard Layout Data (From Rzs)
        /// </summary>
        public LayoutParser    KeyboardLayoutData
        {
            get { return _KeyboardLayoutData; }
            set { _KeyboardLayoutData = value; }
        }

        /// <summary>
        /// Gets the descriptor for all devices
        /// </summary>
        /// <returns></returns>
        public static DeviceDescriptor GetAllDevicesDescriptor()
        {
            // Built once and then shared by every caller, so any change made to the returned
            // object is seen everywhere. Setting ID here loads nothing, because HomeDirectory is
            // still empty.
            if (_AllDevicesDescriptor == null)
            {
                _AllDevicesDescriptor = new DeviceDescriptor();
                _AllDevicesDescriptor.ID                = "0";
                _AllDevicesDescriptor.DeviceType        = RzDeviceType.eDTAll;
                _AllDevicesDescriptor.EditionID         = "0";
                _AllDevicesDescriptor.Name              = "ALL";
                _AllDevicesDescriptor.HasKeymapSupport  = false;
            }
            return _AllDevicesDescriptor;
        }

        /// <summary>
        /// Differs from the all-devices descriptor only by its empty Name. It also has ID "0",
        /// EditionID "0" and type eDTAll.
        /// </summary>
        public static DeviceDescriptor GetOtherDevicesDescriptor()
        {
            if (_OtherDevicesDescriptor == null)
            {
                _OtherDevicesDescriptor = new DeviceDescriptor();
                _OtherDevicesDescriptor.ID                = "0";
                _OtherDevicesDescriptor.DeviceType        = RzDeviceType.eDTAll;
                _OtherDevicesDescriptor.EditionID         = "0";
                _OtherDevicesDescriptor.Name              = "";
                _OtherDevicesDescriptor.HasKeymapSupport  = false;
            }
            return _OtherDevicesDescriptor;
        }

        /// <summary>
        /// Property which stores Scroll Wheel Data
        /// </summary>
        public ScrollWheelItem ScrollWheelData
        {
            get
            {
                // Creates an empty default on first read. If both this getter and
                // KeyDistanceData's getter are read before ID and HomeDirectory are set,
                // LoadPropertiesXML will then skip loading.
                if (_scrollWheelData == null)
                {
                    _scrollWheelData = new ScrollWheelItem();
                }

                return _scrollWheelData;
            }
            set
            {
                _scrollWheelData = value;
            }
        }

        /// <summary>
        /// Property which stores Key Distance Data
        /// </summary>
        public KeyDistanceItem KeyDistanceData
        {
            get
            {
                if (_keyDistanceData == null)
                {
                    _keyDistanceData = new KeyDistanceItem();
                }

                return _keyDistanceData;
            }
            set
            {
                _keyDistanceData = value;
            }
        }

        /// <summary>
        /// Loads the Property.XML
        /// </summary>
        private void LoadPropertiesXML()
        {
            // Loads only while at least one of the two values is missing. A successful load
            // replaces both values, even one that was already set.
            if (_scrollWheelData == null || _keyDistanceData == null)
            {
                // Both values must be present, so the load happens in whichever setter, ID or
                // HomeDirectory, runs second.
                if (!String.IsNullOrEmpty(HomeDirectory) && !String.IsNullOrEmpty(ID))
                {
                    PropParser propertyData = new PropParser();
                    // If the load fails, both fields keep their current values, which can be null.
                    if (propertyData.Load(HomeDirectory, ID))
                    {
                        _scrollWheelData = propertyData.GetScrollWheelData();
                        _keyDistanceData = propertyData.GetKeyDistanceData();
                    }
                }
            }            
        }
	}
}
