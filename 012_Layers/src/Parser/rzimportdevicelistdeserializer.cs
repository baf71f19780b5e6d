/*
 * Fills a caller's list with the text of each child of the first import-device-list element in a
 * file in the bin folder, and returns false and writes to the console on any failure.
 */
using System;
using Ixtelin.ChromaCoreManager.Common;
using System.IO;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

namespace Ixtelin.ChromaCoreManager.Parser
{
    class RzImportDeviceListDeserializer
    {
        public static bool Read(List<string> deviceList)
        {
            bool result = true;
            try
            {
                string filePath = Path.Combine(PathDefines.GetBinFolder(), PathDefines.IMPORTDEVICELIST_FILE);
                XDocument doc = XDocument.Load(filePath);
                // The list is cleared only after the file loads, so an unreadable file keeps the
                // old contents, but a file lacking the list element leaves it empty.
                deviceList.Clear();
                foreach (XElement e in doc.Descendants(XMLDefines.XMLE_IMPORTDEVICELIST).First().Elements())
                {
                    deviceList.Add(e.Value);
                }
            }
            catch (Exception)
            {
                Console.WriteLine("Read(): Error");
                result = false;
            }

            return result;
        }
    }
}
