/*
 * Reads a device's layout XML and answers where a key or DKM sits on the device image. Load builds
 * the file name from the DeviceDescriptor, loads the matching properties through PropParser, and
 * fills four lookup tables plus a bitmap list from the BITMAPLIST, KBDKEYLIST and DKMKEYLIST
 * elements. GetKeyLocation and GetDKMLocation map an input's key string to a layout name through
 * PropParser or KeyCodeGenerator. They return a copy of the stored geometry, shifted by the
 * position of the child bitmap named in the list's windowid attribute. The lookups read the
 * XDocument kept by Load, so Load must succeed first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Drawing;
using Ixtelin.DataTracking.Logs;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Stats;

namespace Ixtelin.DataTracking.FrontEnd
{
    /// <summary>
    /// Pairs a Keyname with a Kbdefid string, both set through the constructor.
    /// </summary>
    class LayoutKey
    {
        private string _keyname;
        public string Keyname { get { return _keyname; } set { _keyname = value; } }
        private string _kbdefid;
        public string Kbdefid { get { return _kbdefid; } set { _kbdefid = value; } }
        public LayoutKey(string name, string defid) { Keyname = name; Kbdefid = defid; }

    }

    /// <summary>
    /// One child of BITMAPLIST; an empty WindowID marks the parent image, as
    /// GetParentKeyboardBitmap expects.
    /// </summary>
    public class BitmapItem
    {
        private string _name;
        public string Name { get { return _name; } set { _name = value; } }
        private string _bitmapFileName;
        public string BitmapFileName { get { return _bitmapFileName; } set { _bitmapFileName = value; } }
        private string _windowid;
        public string WindowID { get { return _windowid; } set { _windowid = value; } }
        private Rectangle _rect = new Rectangle();
        public Rectangle rect { get { return _rect; } set { _rect = value; } }
    }

    /// <summary>
    /// Geometry of one key: Rct when the layout gives a RECT, otherwise the POINT outline in
    /// PointsList.
    /// </summary>
    public class keyProperties
    {
        private Rectangle _rct = new Rectangle();
        private List<System.Drawing.Point> _pointsList = new List<System.Drawing.Point>();
        public keyProperties() { }
        /// <summary>
        /// Rectangle is a struct and is copied, but the list reference is shared, so adding points
        /// to the copy also changes the source.
        /// </summary>
        public keyProperties(keyProperties src)
        {
            _pointsList = src.PointsList;
            _rct = src.Rct;
        }
        public Rectangle Rct { get { return _rct; } set { _rct = value; } }
        public List<System.Drawing.Point> PointsList { get { return _pointsList; } set { _pointsList = value; } }
    }

    public class LayoutParser
    {
        /// <summary>
        /// Keyed by kbddefid; when an id repeats, the first entry is kept.
        /// </summary>
        private Dictionary<string, keyProperties> _SupportedKeys = new Dictionary<string, keyProperties>();
        /// <summary>
        /// Keyed by the name attribute of KBDKEY entries under KBDKEYLIST.
        /// </summary>
        private Dictionary<string, keyProperties> _SupportedDKMs_AS_KEY = new Dictionary<string, keyProperties>();
        /// <summary>
        /// Keyed by the name attribute of KBDKEY entries under DKMKEYLIST.
        /// </summary>
        private Dictionary<string, keyProperties> _SupportedDKMs_AS_DKM = new Dictionary<string, keyProperties>();
        /// <summary>
        /// Keyed by the name attribute of KPDKEY entries under KBDKEYLIST.
        /// </summary>
        private Dictionary<string, keyProperties> _SupportedKEYPAD_AS_KEY = new Dictionary<string, keyProperties>();

        private List<BitmapItem> _bitmapItemList = new List<BitmapItem>();

        /// <summary>
        /// Kept after Load because the child-bitmap lookups read the windowid attributes from it.
        /// </summary>
        private XDocument _xDoc = null;  
        private PropParser _propertiesParser = new PropParser();
        public bool Load(string devName, DeviceDescriptor dd)
        {
            _propertiesParser.Load(devName, dd.ID.ToString());
            // Example: ID 5, EditionID 2 and KeyboardLayout 1 give "5_2_1" followed by
            // LAYOUTXMLSUFFIX.
            string xmlLayout = dd.ID + "_" + dd.EditionID + "_" + dd.KeyboardLayout + Common.Utils.FileDefinitions.LAYOUTXMLSUFFIX; 
            return Load(devName, xmlLayout);
        }
        private bool Load(string devName,  string xmlLayout)
        {
            // The path is the devices resources folder, then devName, XMLFOLDERNAME, LAYOUTSFOLDER
            // and the layout file.
            string strfilename = System.IO.Path.Combine(new string[] { ResourcesManager.GetResourcesDevicesFolder(), devName, Common.Utils.FileDefinitions.XMLFOLDERNAME, Common.Utils.FileDefinitions.LAYOUTSFOLDER, xmlLayout});

            try
            {
                // The tables are cleared before the file is read, so a failed load leaves them
                // empty or only partly filled.
                _SupportedKeys.Clear();
                _SupportedDKMs_AS_KEY.Clear();
                _SupportedDKMs_AS_DKM.Clear();
                _SupportedKEYPAD_AS_KEY.Clear();
                _bitmapItemList.Clear();

                _xDoc = XDocument.Load(strfilename);
                // Only the first BITMAPLIST element is read.
                if (_xDoc.Descendants("BITMAPLIST").Any())
                {
                    
                    foreach (XElement Node in _xDoc.Descendants("BITMAPLIST").First().Elements())
                    {
                        BitmapItem item = new BitmapItem();
                        item.Name = Node.Attribute("name").Value;
                        item.BitmapFileName = Node.Element("SPNGN").Value;
                        item.rect = new Rectangle(Convert.ToInt32(Node.Element("RECT").Attribute("left").Value),
                                                   Convert.ToInt32(Node.Element("RECT").Attribute("top").Value),
                                                   Convert.ToInt32(Node.Element("RECT").Attribute("right").Value),
                                                   Convert.ToInt32(Node.Element("RECT").Attribute("bottom").Value));
                        
                        item.WindowID = "";
                        // windowid is optional; when it is absent the item keeps an empty WindowID
                        // and counts as the parent image.
                        if (Node.Attribute("windowid") != null)
                        {
                            item.WindowID = Node.Attribute("windowid").Value;
                        }
                        _bitmapItemList.Add(item);
                    }

                   
                }

                if (_xDoc.Descendants("KBDKEYLIST").Any())
                {
                   
                    // Descendants also finds KBDKEY elements nested at any depth below the list.
                    foreach (XElement xe in _xDoc.Descendants("KBDKEYLIST").First().Descendants("KBDKEY"))
                    {
                        keyProperties kp = new keyProperties();
                        string kbdldname = xe.Attribute("name").Value;
                        string kbddefid = xe.Attribute("kbddefid").Value;
                        GetKeyDimensions(xe, ref kp);
                        // Add throws on a repeated name; the catch turns that into a false return
                        // for the whole load.
                        _SupportedDKMs_AS_KEY.Add(kbdldname, kp); // for more DKM at once                            
                        // The same keyProperties object is stored in both tables.
                        if (!_SupportedKeys.ContainsKey(kbddefid)) { _SupportedKeys.Add(kbddefid, kp); }  // for testing purposes upon updating key holder                  
                    }

                    foreach (XElement xe in _xDoc.Descendants("KBDKEYLIST").First().Descendants("KPDKEY"))
                    {
                        keyProperties kp = new keyProperties();
                        string kbdldname = xe.Attribute("name").Value;
                        // kpbtnid must be present, because .Value on a missing attribute throws
                        // and fails the load.
                        string kpdBtnId = xe.Attribute("kpbtnid").Value;
                        GetKeyDimensions(xe, ref kp);
                        _SupportedKEYPAD_AS_KEY.Add(kbdldname, kp); // for more DKM at once      
                    }            
                }
             
                if (_xDoc.Descendants("DKMKEYLIST").Any())
                {

                    foreach (XElement xe in _xDoc.Descendants("DKMKEYLIST").First().Descendants("KBDKEY"))
                    {
                        keyProperties kp = new keyProperties();
                        string kbdldname = xe.Attribute("name").Value;
                        string kbddefid = xe.Attribute("kbddefid").Value;
                        GetKeyDimensions(xe, ref kp);
                        _SupportedDKMs_AS_DKM.Add(kbdldname, kp); // for more DKM at once     
                    }
                }
            }
            catch (Exception e)
            {
                // Missing attributes, bad numbers, I/O errors and duplicate names all land here;
                // only the file name is logged.
                ZallaRio.WriteLine("LayoutParser Load  [" + strfilename + ": failed ]");
                return false;
            }
            return true;
        }


        /// <summary>
        /// Lookups are tried in order: the DKM-as-key table, then the keypad table, then the key's
        /// label from KeyCodeGenerator against _SupportedKeys. The first hit writes a shifted copy
        /// into keyprop and returns true.
        /// </summary>
        public bool GetKeyLocation(Key key, ref keyProperties keyprop)
        {
            DKMItem  dkmitemKey = _propertiesParser.GetSupported_DKM_as_KEY(key.Keystring);
            if (dkmitemKey != null)
            {
                //first convert TO an actual keysting kb def with which to match
                if (_SupportedDKMs_AS_KEY.ContainsKey(dkmitemKey.name))
                {
                    keyprop = new keyProperties(_SupportedDKMs_AS_KEY[dkmitemKey.name]);
                    BitmapItem bi = GetChildKeyboardBitmap();
                    if (bi != null)
                    {

                        // Example: a key Rct of (10,20,30,30) with a child bitmap at X=100, Y=50
                        // becomes (110,70,30,30); width and height are unchanged.
                        keyprop.Rct = new Rectangle(keyprop.Rct.X + bi.rect.X,
                                                                keyprop.Rct.Y + bi.rect.Y,
                                                                keyprop.Rct.Width,
                                                                keyprop.Rct.Height);

                        
                    }
                    return true;
                }
            }


            // Uses the same PropParser lookup as above, but the resulting name is matched against
            // the keypad table.
            DKMItem dkmitemKeypad = _propertiesParser.GetSupported_DKM_as_KEY(key.Keystring);
            if (dkmitemKeypad != null)
            {
                //first convert TO an actual keysting kb def with which to match
                if (_SupportedKEYPAD_AS_KEY.ContainsKey(dkmitemKeypad.name))
                {
                    keyprop = new keyProperties(_SupportedKEYPAD_AS_KEY[dkmitemKeypad.name]);
                    BitmapItem bi = GetChildKeyboardBitmap();
                    if (bi != null)
                    {

                        keyprop.Rct = new Rectangle(keyprop.Rct.X + bi.rect.X,
                                                                keyprop.Rct.Y + bi.rect.Y,
                                                                keyprop.Rct.Width,
                                                                keyprop.Rct.Height);
                    }
                    return true;
                }
            }

            // if no dkm available, convert kbd to our key values
            string keyName = KeyCodeGenerator.GetKeyLabel(key.Keystring);
            if (_SupportedKeys.ContainsKey(keyName))
            {
                keyprop = new keyProperties(_SupportedKeys[keyName]);
                BitmapItem bi = GetChildKeyboardBitmap();
                if (bi != null)
                {
                   
                    keyprop.Rct = new Rectangle(keyprop.Rct.X + bi.rect.X,
                                                            keyprop.Rct.Y + bi.rect.Y,
                                                            keyprop.Rct.Width,
                                                            keyprop.Rct.Height);
                }
                return true;
            }
          
            // On false, keyprop keeps whatever the caller passed in.
            return false;
        }
        public bool GetDKMLocation(DKM dkm, ref keyProperties keyprop)
        {

            string keyName = "";
            DKMItem dkmitem =  _propertiesParser.GetSupported_DKM_as_DKM(dkm.Keystring);
            // When PropParser has no entry, keyName stays empty and can only match a layout entry
            // with an empty name.
            if(dkmitem != null) { keyName = dkmitem.name; } //overwrite keyname as this is the name layout reads

            // The DKM-as-key table is checked first and offset by the keyboard child bitmap; the
            // DKM table is offset by the DKM bitmap instead.
            if(_SupportedDKMs_AS_KEY.ContainsKey(keyName))
            {
                keyprop = new keyProperties(_SupportedDKMs_AS_KEY[keyName]); 
                 BitmapItem bi = GetChildKeyboardBitmap();
                 if (bi != null)
                 {

                     keyprop.Rct = new Rectangle(keyprop.Rct.X + bi.rect.X,
                                                             keyprop.Rct.Y + bi.rect.Y,
                                                             keyprop.Rct.Width,
                                                             keyprop.Rct.Height);
                 }
                return true;
            }
         
            if (_SupportedDKMs_AS_DKM.ContainsKey(keyName))
            {
                keyprop = new keyProperties(_SupportedDKMs_AS_DKM[keyName]);
                BitmapItem bi = GetChildSwitchBladeDKMBitmap();
                if (bi != null)
                {

                    keyprop.Rct = new Rectangle(keyprop.Rct.X + bi.rect.X,
                                                            keyprop.Rct.Y + bi.rect.Y,
                                                            keyprop.Rct.Width,
                                                            keyprop.Rct.Height);
                }
                return true;
            }
           


            return false;
        }


        
        /// <summary>
        /// Returns the bitmap named by KBDKEYLIST's windowid, excluding the parent image, or null
        /// when there is no windowid or no match. First throws if there is no loaded document or no
        /// KBDKEYLIST element.
        /// </summary>
        public BitmapItem GetChildKeyboardBitmap()
        {
            string parentName = "";
            BitmapItem bitmapParent = GetParentKeyboardBitmap();
            if (bitmapParent != null) { parentName = bitmapParent.Name; }

            XElement xe = _xDoc.Descendants("KBDKEYLIST").First();
            if (xe.Attribute("windowid") != null)
            {
                string windowid = xe.Attribute("windowid").Value;
                foreach (BitmapItem item in _bitmapItemList)
                {               
                    if (windowid == item.Name && parentName != item.Name) { return item; } 
                }               
            }

            return null;
        }
        /// <summary>
        /// Requires a DKMKEYLIST element with a windowid attribute; without them First or .Value
        /// throws.
        /// </summary>
        public BitmapItem GetChildSwitchBladeDKMBitmap()
        {
            XElement xe = _xDoc.Descendants("DKMKEYLIST").First();
            string windowid = xe.Attribute("windowid").Value;
            foreach (BitmapItem item in _bitmapItemList)
            {
                if (windowid == item.Name) { return item; }
            }
            return null;
        }
        /// <summary>
        /// Returns the first bitmap without a windowid, in document order.
        /// </summary>
        public BitmapItem GetParentKeyboardBitmap()
        {
            foreach (BitmapItem item in _bitmapItemList)
            {
                if (item.WindowID.Length == 0) { return item; }
            }
            return null;
        }




        
        /// <summary>
        /// A RECT takes precedence; only when it is absent are POINT elements read. The points are
        /// appended to kp's existing list in document order.
        /// </summary>
        void GetKeyDimensions(System.Xml.Linq.XElement xe , ref keyProperties kp)
        {


            if (xe.Element("RECT") != null)
            {
                kp.Rct = new Rectangle(Convert.ToInt32(xe.Element("RECT").Attribute("left").Value),           //left
                                       Convert.ToInt32(xe.Element("RECT").Attribute("top").Value),            //top
                                       Convert.ToInt32(xe.Element("RECT").Attribute("right").Value),          //width - write as incremental - instead of "320"  =>   "6+314" => x+width
                                       Convert.ToInt32(xe.Element("RECT").Attribute("bottom").Value));        //heigth - write as incremental - instead of "210"  =>  "6+204" => y+height
            }
            else
            {
                foreach (XElement point in xe.Descendants("POINT"))
                {
                  kp.PointsList.Add(new System.Drawing.Point(Convert.ToInt32(point.Attribute("x").Value),
                                                             Convert.ToInt32(point.Attribute("y").Value)));
                }
            }
            
        }


    }
}
