/*
 * Fills a caption-to-keys map from LedKeyPresets.xml in the shared bin folder. Read loads the
 * whole file first, then clears the caller's map and refills it from each Preset element. It
 * returns false on any error instead of throwing.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using Ixtelin.ChromaCoreManager.Common;
using static Ixtelin.ChromaCoreManager.Common.KeyboardDefines;

namespace Ixtelin.ChromaCoreManager.Parser
{
    public class RzLedKeyPresetsDeserializer
    {

        public static bool Read(Dictionary<string, List<LEDMATRIX>> ledKeyPresetsMap)
        {
            bool success = true;
            try
            {
                //Load xml into document:
                String filename = System.IO.Path.Combine(PathDefines.GetBinFolder(), PathDefines.LEDKEYPRESETS_FILE);
                XDocument xDoc = XDocument.Load(filename);

                // Cleared only after the file has loaded, so a missing or malformed file leaves
                // the previous contents in place, while a failure further on leaves the map partly
                // filled.
                ledKeyPresetsMap.Clear();

                //Iterate through the LedKeyPresets component
                string key = "";
                LEDMATRIX keyValue;
                List<LEDMATRIX> keyValues;
                // First throws when the file has no LedKeyPresets element, which ends the read
                // with false.
                IEnumerable<XElement> keyboardElements = xDoc.Descendants(XMLDefines.XMLE_LEDKEYPRESETS).First().Elements();

                foreach (XElement xe in keyboardElements)
                {
                    //Check for all Preset elements:
                    if (xe.Name == XMLDefines.XMLE_PRESETS)
                    {
                        key = xe.Attribute(XMLDefines.XMLA_CAPTION).Value;
                        keyValues = new List<LEDMATRIX>();

                        //Check for all LedKey elements:
                        foreach (XElement xc in xe.Elements())
                        {
                            // Every child of a Preset is read as a key whatever its name, and a
                            // child missing row or column fails the whole read. For example,
                            // row="2" column="3" gives X=3, Y=2.
                            keyValue = new LEDMATRIX();
                            keyValue.X = Convert.ToInt32(xc.Attribute(XMLDefines.XMLA_COLUMN).Value);
                            keyValue.Y = Convert.ToInt32(xc.Attribute(XMLDefines.XMLA_ROW).Value);
                            keyValues.Add(keyValue);
                        }
                        // A repeated caption makes Add throw, so captions in the file must be
                        // unique.
                        ledKeyPresetsMap.Add(key, keyValues);
                    }
                }
            }
            catch (Exception)
            {
                System.Console.WriteLine("Read(): Error");
                success = false;
            }

            return success;
        }
    }
}
