using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Ixtelin.ChromaCoreManager.Layers;
using System.Drawing;

namespace Ixtelin.ChromaCoreManager.Common
{
	#region [Classes]
    /// <summary>
    /// The object that stores the RBG data of a color.
    /// </summary>
    public class RzRgbItem
	{
		public byte R;
		public byte G;
		public byte B;
        public bool IsNullPropertyValue;

        public RzRgbItem(byte r, byte g, byte b, bool isnullpropertyvalue)
        {
            R = r;
            G = g;
            B = b;
            IsNullPropertyValue = isnullpropertyvalue;
        }

		/// <summary>
		/// Compares only the three channels; IsNullPropertyValue is ignored, so items that differ
		/// only in that flag count as equal. The argument must not be null.
		/// </summary>
		public bool Equals(RzRgbItem value)
		{
			return (R == value.R && G == value.G && B == value.B);
		}

		/// <summary>
		/// Unlike Equals, this also carries over IsNullPropertyValue.
		/// </summary>
		public void Copy(RzRgbItem value)
		{
			R = value.R;
			G = value.G;
			B = value.B;
            IsNullPropertyValue = value.IsNullPropertyValue;
		}
	}

	public class RzPatternStop
	{
		public RzRgbItem    Color;
		public double       Stop;

        public RzPatternStop()
        {
            // A stop position of -1 marks a stop whose position has not been set.
            Stop = -1;
        }

        public RzPatternStop(RzPatternStop source)
        {
            // A new color is always allocated, so the copy never shares a color object with the
            // source. A source without a color yields black with the flag cleared.
            Color = new RzRgbItem(0, 0, 0, false);
            if (source.Color != null) Color.Copy(source.Color);
            Stop = source.Stop;
        }

        /// <summary>
        /// Keeps the given color object by reference, so later changes to that object show up in
        /// this stop.
        /// </summary>
        public RzPatternStop(RzRgbItem color, double stop)
        {
            Color = color;
            Stop = stop;
        }

        public RzPatternStop(byte r, byte g, byte b, double stop)
        {
            Color = new RzRgbItem(r, g, b, false);
            Stop = stop;
        }
	}

	public class RzPatternItem
	{
		private List<RzPatternStop>    _Stops = new List<RzPatternStop>();

        public RzPatternItem() { }

		/// <summary>
		/// This is a deep copy: every stop and its color are duplicated, so editing the clone
		/// leaves the source untouched.
		/// </summary>
		public RzPatternItem(RzPatternItem source)
		{
			foreach (RzPatternStop stop in source._Stops)
			{
				_Stops.Add(new RzPatternStop(stop));
			}
		}

		public RzPatternItem Clone()
		{
			return new RzPatternItem(this);
		}

		/// <summary>
		/// Returns the live list, so callers that add or remove stops change this pattern directly.
		/// </summary>
		public List<RzPatternStop> Stops { get { return _Stops; } }
        public bool IsEmpty { get { return _Stops.Count == 0; } }
	}

	public class RzPresetPattern
	{
        public string Id = "";
        public RzPatternItem Pattern = new RzPatternItem();
	}
    #endregion 
    #region [Methods]
    /// <summary>
    /// Decides whether a set of layer files can be imported into the profile described by the
    /// constructor's PID and device type.
    /// </summary>
    class RzImportLayerValidation
    {
        static readonly string BWRGB_PID =  "515";
        static readonly string BWTERGB_PID  = "521";
        private string _PID;
        private string _deviceType;
        private List<string> _LayerFileList = new List<string>();
        private List<string> _ImportDeviceList = new List<string>();

        public List<string> LayerFileList
        {
            set { _LayerFileList = value; }
        }

        public List<string> ImportDeviceList
        {
            set { _ImportDeviceList = value; }
        }

        //the device type and the device pid has to be from the kb profile
        public RzImportLayerValidation(string PID, string deviceType)
        {
            _PID = PID;
            _deviceType = deviceType;
        }

        //check the if the header records compatible with the kb profile
        public bool IsValidLayer()
        {
            // Every file with a tiers root must pass all checks, and the first failure ends the
            // scan. Files without that root are skipped. If no file has it, the result depends
            // only on the profile PID.
            bool tierExists = false;//atleast one tier exists
            bool flag = true;
            foreach (string layerfiledir in _LayerFileList)
            {
                // A missing or malformed file throws here instead of counting as invalid.
                XDocument xdoc = XDocument.Load(layerfiledir);
                XElement xe = xdoc.Element(XMLDefines.XMLE_TIERS);
                if (xe == null) continue;//check "tiers" tag first
                tierExists = true;

                //layer version >=1.5 tier_preference
                double version = 0;
                XElement xver = xe.Element(XMLDefines.XMLE_VERSION);
                if (xver != null)
                {
                    version = RzConverter.SafeStringToDouble(xver.Value, 0);
                }
                // Versions from 1.49 upward pass. A missing or unparsable version reads as 0 and
                // fails.
                if (version < 1.49)
                {
                    flag = false;
                    break;
                }

                //check device type if compatible with the kb profile
                string devType = "";
                XElement xdeviceType = xe.Element(XMLDefines.XMLE_DEVICETYPE);
                if (xdeviceType != null)
                {
                    devType = xdeviceType.Value;
                }
                // This is an ordinal, case-sensitive comparison. A missing device type element
                // compares as an empty string.
                if (!devType.Equals(_deviceType))
                {
                    flag = false;//return false if the layer to import is not matched with the current keyboard
                    break;
                }
                xdeviceType = xe.Element(XMLDefines.XMLE_PID);
                string pid = xdeviceType.Value;

                // The file's PID must appear in ImportDeviceList. With an empty list, every file
                // that has a tiers root fails.
                if (!_ImportDeviceList.Contains(pid))
                {
                    flag = false;//return false if the layer to import is not matched with the current keyboard
                    break;
                }
            }
            // Reached with flag still true when no file had a tiers root, including an empty file
            // list. In that case only the two PIDs above are accepted.
            if (!tierExists)
            {
                if (!_PID.Equals(BWRGB_PID) && !_PID.Equals(BWTERGB_PID))
                    flag = false;
            }
            return flag;
        }
    }

    public class RzKeyboardInfo//for reading the data in KeyboardDefinition.xml
    {
        private string  _kbLayoutFile = "";
        private string _kbImageFile = "";
        private KeyboardDefines.KBLAYOUTID _kbLayoutID;
        private int _kbWidth = 0;
        private int _kbHeight = 0;
        private string _productName = "";

        private List<RzKeyInfo> _KeyInfoList = new List<RzKeyInfo>();
        private string _PID = "";
        private string _DeviceType = "";

        public KeyboardDefines.KBLAYOUTID KBLayoutID
        {
            get { return _kbLayoutID; }
            set { _kbLayoutID = value; }
        }

        public string KBLayoutFile
        {
            get { return _kbLayoutFile; }
            set { _kbLayoutFile = value; }
        }

        public string KBImageFile
        {
            get { return _kbImageFile; }
            set { _kbImageFile = value; }
        }

        public int KBWidth
        {
            get { return _kbWidth; }
            set { _kbWidth = value; }
        }

        public int KBHeight
        {
            get { return _kbHeight; }
            set { _kbHeight = value; }
        }

        public string ProductName
        {
            get { return _productName; }
            set { _productName = value; }
        }

        public List<RzKeyInfo> KeyInfoList
        {
            get { return _KeyInfoList; }
            set { _KeyInfoList = value; }
        }

        public string PID
        {
            get { return _PID; }
            set { _PID = value; }
        }

        public string DeviceType
        {
            get { return _DeviceType; }
            set { _DeviceType = value; }
        }
    }

    /// <summary>
    /// A class for the key info used to generate the keyboard image.
    /// </summary>
    public class RzKeyInfo
    {
        public RzKeyInfo()
        {
            KeyName = "";
            KBDefID = "";
            MappingID = "";
            Rect = new Rectangle();
            PointList = new List<Point>();
            // An X of -1 means no override. IsOverriden tests X >= 0, so any non-negative X counts
            // as an override.
            _OverrideLedMatrix.X = -1;
            _OverrideLedMatrix.Y = -1;
            AssociatedGroups = new List<RzLayerEffectProperties>();
        }
        /// <summary>
        /// The identification name of the key.
        /// </summary>
        public string KeyName { get; set; }
        /// <summary>
        /// The KBDef xml id of the key.
        /// </summary>
        public string KBDefID { get; set; }
        /// <summary>
        /// The KBMapping xml id of the key.
        /// </summary>
        public string MappingID { get; set; }
        /// <summary>
        /// All the row coordinates of the key.
        /// </summary>
        public List<Point> PointList { get; set; }
        /// <summary>
        /// The position and size of the key.
        /// </summary>
        public Rectangle Rect { get; set; }
        //the main value, assigned once
        public KeyboardDefines.LEDMATRIX LedMatrix
        {
            get { return _LedMatrix; }
            set { _LedMatrix = value; }
        }
        KeyboardDefines.LEDMATRIX _LedMatrix;

        //the override value, overrides the main value
        public KeyboardDefines.LEDMATRIX OverrideLedMatrix
        {
            get { return _OverrideLedMatrix; }
            set { _OverrideLedMatrix = value; }
        }
        KeyboardDefines.LEDMATRIX _OverrideLedMatrix;
        public bool IsOverriden
        {
            get { return _OverrideLedMatrix.X >= 0; }
        }
        public List<RzLayerEffectProperties> AssociatedGroups { get; private set; }//groups that uses this
        public object Host;
        public RzLayerEffectProperties ActiveGroup; //group that uses this in keyboard image
    };

    public class RzLedTemplateInfo//for reading the led template converter template file
    {
        public int _templateType = 0; //0 = Single Led keyboard (1 led per key) //1 = specific for ortho and jilli which needs to extract and map the leds for different mapping

        public RzLedTemplateInfo() { }
        public string _templateFile = "";
        public string TemplateFile
        {
            get { return _templateFile; }
            set { _templateFile = value; }
        }
        public int TemplateType
        {
            get { return _templateType; }
            set { _templateType = value; }
        }
    }

    //for led template converter for keyboards that does not support specific per key lighting
    public class RzTemplateLedKeyInfo
    {
        KeyboardDefines.LEDMATRIX _ledMatrix;
        System.Drawing.Color _keyColor;

        public RzTemplateLedKeyInfo(KeyboardDefines.LEDMATRIX ledMatrix, Color keyColor)
        {
            _ledMatrix = ledMatrix;
            _keyColor = keyColor;
        }
        public KeyboardDefines.LEDMATRIX LedMatrix { get { return _ledMatrix; } }
        public Color KeyColor { get { return _keyColor; } }
    }
    #endregion 
}
