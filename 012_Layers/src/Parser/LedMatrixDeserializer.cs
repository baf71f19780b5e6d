/*
 * Loads LedKeyMatrix.xml from the shared bin folder into two maps: grid positions to key ids, and,
 * for each keyboard layout, grid positions to replacement positions. Both maps are filled in one
 * pass over the children of the first LedKeyMatrix element, matching LedKey and LedKeyOverrides by
 * exact name and ignoring other children. Any exception is printed to the console and turns into a
 * false result, keeping whatever entries were already added.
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
    public static class RzLedMatrixDeserializer
    {

        public static bool Read(Dictionary<LEDMATRIX, string> ledMatrixMap, Dictionary<KBLAYOUTID, Dictionary<LEDMATRIX, LEDMATRIX>> ledMatrixOverridesMap)
        {
            bool success = true;
            try
            {
                //Load xml into document:
                String filename = System.IO.Path.Combine(PathDefines.GetBinFolder(), PathDefines.LEDMATRIX_FILE);
                XDocument xDoc = XDocument.Load(filename);

                // Only this map is cleared. The overrides map is added to as it stands, so the
                // caller must pass it without the layouts in the file, or Add throws on a repeated
                // layout and Read returns false.
                ledMatrixMap.Clear();

                //Iterate through the LedKeyMatrix component
                LEDMATRIX leDMATRIX, derivedLED;
                IEnumerable<XElement> keyboardElements = xDoc.Descendants(XMLDefines.XMLE_LEDKEYMATRIX).First().Elements();
                
                foreach (XElement xe in keyboardElements)
                {
                    //Check for all LedKey elements:
                    if (xe.Name == XMLDefines.XMLE_LEDKEY_CC)
                    {
                        derivedLED = new LEDMATRIX();
                        derivedLED.X = Convert.ToInt32(xe.Attribute(XMLDefines.XMLA_COLUMN).Value);
                        derivedLED.Y = Convert.ToInt32(xe.Attribute(XMLDefines.XMLA_ROW).Value);

                        // kbddefid wins when both attributes are present. A LedKey with neither is
                        // skipped without error, and a repeated row and column pair makes Add
                        // throw.
                        if (xe.Attribute(XMLDefines.XMLA_KBDEFID) != null)
                        {
                            // attributes are from an older XML
                            ledMatrixMap.Add(derivedLED, xe.Attribute(XMLDefines.XMLA_KBDEFID).Value);
                        }

                        else if (xe.Attribute(XMLDefines.XMLA_MAPPINGID) != null)
                        {
                            // newer XML file with mappingid.
                            ledMatrixMap.Add(derivedLED, xe.Attribute(XMLDefines.XMLA_MAPPINGID).Value);
                        }


                    }

                    //Check for all LedKeyOverrides elements:
                    if (xe.Name == XMLDefines.XMLE_LEDKEYOVERRIDES)
                    {
                        //Determine Layout Type:
                        KBLAYOUTID iLayoutID = KBLAYOUTID.KB_LAYOUT_NULL;
                        // Parsed as hexadecimal, so layout="10" gives 16.
                        uint uiLayoutID = Convert.ToUInt32(xe.Attribute(XMLDefines.XMLA_LAYOUT).Value, 16);
                        // A value not defined in KBLAYOUTID falls back to KB_LAYOUT_NULL, so two
                        // undefined layouts collide on that key and the second one fails the read.
                        if (Enum.IsDefined(typeof(KBLAYOUTID), uiLayoutID))
                        {
                            iLayoutID = (KBLAYOUTID)uiLayoutID;
                        }
                                                
                        //Create a new Dictionary for this keyboard layout:
                        Dictionary<LEDMATRIX, LEDMATRIX> ledMatrixOverrides = new Dictionary<LEDMATRIX, LEDMATRIX>();

                        //Go through all keys and create overrides:
                        foreach (XElement xc in xe.Elements())
                        {
                            derivedLED = new LEDMATRIX();
                            leDMATRIX = new LEDMATRIX();
                            derivedLED.X = Convert.ToInt32(xc.Attribute(XMLDefines.XMLA_COLUMN).Value);
                            derivedLED.Y = Convert.ToInt32(xc.Attribute(XMLDefines.XMLA_ROW).Value);
                            leDMATRIX.X = Convert.ToInt32(xc.Attribute(XMLDefines.XMLA_OVERRIDECOL).Value);
                            leDMATRIX.Y = Convert.ToInt32(xc.Attribute(XMLDefines.XMLA_OVERRIDEROW).Value);

                            // Maps the key's own row and column to the override position. For
                            // example, row="1" column="5" overriderow="1" overridecol="6" sends
                            // X=5,Y=1 to X=6,Y=1.
                            ledMatrixOverrides.Add(derivedLED, leDMATRIX);
                        }
                        ledMatrixOverridesMap.Add(iLayoutID, ledMatrixOverrides);
                    }
                }
            }
            catch (Exception e)
            {
                System.Console.WriteLine("ERROR: Led Matrix Deserializer: " + e.Message);
                success = false;
            }

            return success;
        }
    }
}
