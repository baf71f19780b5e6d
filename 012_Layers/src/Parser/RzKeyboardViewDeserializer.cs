/*
 * Reads a product's keyboard layout XML and fills the RzKeyboardInfo given to the constructor with
 * the background image, its size and each key's name, ids and shape. LoadKeyboardLayout builds the
 * path from the info's ProductName and KBLayoutFile and walks the children of the first
 * KEYBOARDITEM element. For each KBDKEYLED it calls GetKeyDimensions to read either a rectangle or
 * a list of points. The result is true only when an image file name and at least one key were
 * found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using Ixtelin.ChromaCoreManager.Common;
using System.Drawing;


namespace Ixtelin.ChromaCoreManager.Parser
{
    public class RzKeyboardViewDeserializer
    {
       private XDocument _xDoc;
       private RzKeyboardInfo _kbInfo;

        public RzKeyboardViewDeserializer(RzKeyboardInfo kbInfo)
        {
            _kbInfo = kbInfo;
        }

        public Boolean LoadKeyboardLayout()
        {
            Boolean success = true;
            try
            {
                //Load xml into document:
                String filename = System.IO.Path.Combine(PathDefines.GetDeviceDataDirectory(_kbInfo.ProductName, PathDefines.UIXML_PATH), 
                                                         PathDefines.LAYOUTS_PATH,
                                                         _kbInfo.KBLayoutFile);
                // The file loads before KeyInfoList is cleared, so a missing or unreadable file
                // leaves the previous keys in place.
                _xDoc = XDocument.Load(filename);
                _kbInfo.KeyInfoList.Clear();
                    
                //Check that it is valid:
                if (_xDoc.Descendants(XMLDefines.XMLE_KEYBOARDITEM).Any() == false)
                {
                    // This early return comes after the clear, so a file without KEYBOARDITEM
                    // leaves the key list empty.
                    return false;
                }

                //Iterate through the KEYBOARDITEM component
                IEnumerable<XElement> keyboardElements = _xDoc.Descendants(XMLDefines.XMLE_KEYBOARDITEM).First()
                                                                                            .Elements();
                foreach (XElement xe in keyboardElements)
                {
                    //Check for matching element (e.g. Background image:)
                    if (xe.Name == XMLDefines.XMLE_BKFILE)
                        _kbInfo.KBImageFile = xe.Value;
    
                    //Check for the background element dimensions:
                    if (xe.Name == XMLDefines.XMLE_RECT)
                    {
                        // Taken from the top-level RECT, not a key's own RECT. A missing right or
                        // bottom attribute makes .Value throw on null, which fails the whole load.
                        _kbInfo.KBWidth = RzConverter.SafeStringToInt(xe.Attribute(XMLDefines.XMLA_RIGHT).Value, 0);
                        _kbInfo.KBHeight = RzConverter.SafeStringToInt(xe.Attribute(XMLDefines.XMLA_BOTTOM).Value, 0);
                    }

                    //Check for all LedKey elements:
                    if (xe.Name == XMLDefines.XMLE_KBDKEYLED)
                    {
                        //Create new key:
                        RzKeyInfo keyInfo = new RzKeyInfo();
                        keyInfo.KeyName = xe.Attribute(XMLDefines.XMLA_NAME).Value;
                        // Absent ids become empty strings rather than null.
                        keyInfo.KBDefID = xe.Attribute(XMLDefines.XMLA_KBDEFID) != null ? xe.Attribute(XMLDefines.XMLA_KBDEFID).Value : "";
                        keyInfo.MappingID = xe.Attribute(XMLDefines.XMLA_MAPPINGID) != null ? xe.Attribute(XMLDefines.XMLA_MAPPINGID).Value : "";
                        
                        //Get all coordinates pertaining to this key:
                        GetKeyDimensions(xe, ref keyInfo);
                        
                        //Add to Key:
                        _kbInfo.KeyInfoList.Add(keyInfo);
                    }
                }

                //Checking
                if (_kbInfo.KBImageFile.Equals("") || _kbInfo.KeyInfoList.Count == 0)
                {
                    // KBImageFile is not reset at the start, so a file lacking BkFile can pass
                    // this check using the image name from an earlier load.
                    success = false;
                }
            }
            catch (Exception)
            {
                System.Console.WriteLine("LoadKeyboardLayout(): Error");
                success = false;
            }
    
            return success;
        }
        
        private void GetKeyDimensions(XElement xe, ref RzKeyInfo keyInfo)
        {
            // A key uses the rectangle form only when it has a RECT child and no POINT child. With
            // both, the points are used; with neither, the key gets no geometry. System.Drawing's
            // Rectangle constructor takes x, y, width and height, so the right and bottom
            // attributes are stored as Width and Height.
            if (xe.Element(XMLDefines.XMLE_RECT) != null && xe.Element(XMLDefines.XMLE_POINT) == null)
            {
                // Check for Rect Format.
                keyInfo.Rect = new Rectangle(Convert.ToInt32(xe.Element(XMLDefines.XMLE_RECT).Attribute(XMLDefines.XMLA_LEFT).Value),
                                                Convert.ToInt32(xe.Element(XMLDefines.XMLE_RECT).Attribute(XMLDefines.XMLA_TOP).Value),
                                                Convert.ToInt32(xe.Element(XMLDefines.XMLE_RECT).Attribute(XMLDefines.XMLA_RIGHT).Value),
                                                Convert.ToInt32(xe.Element(XMLDefines.XMLE_RECT).Attribute(XMLDefines.XMLA_BOTTOM).Value));
            }
            else
            {
                //Check for Point Format.
                IEnumerable<XElement> points = xe.Descendants(XMLDefines.XMLE_POINT);
                // Descendants finds POINT elements at any depth below the key, and they are
                // appended in document order.
                foreach (var pt in points)
                {
                    keyInfo.PointList.Add(new Point(Convert.ToInt32( pt.Attribute(XMLDefines.XMLA_X).Value), 
                                                    Convert.ToInt32(pt.Attribute(XMLDefines.XMLA_Y).Value)));
                }
            }
        }

    }
}
