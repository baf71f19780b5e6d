/*
 * Flattens a device master list into one PluginDevice per edition and writes the result as a
 * PluginInfo XML document. Each record takes its name from the edition's menu name, its PID from
 * the device Id and its Id from the edition Id. The detail and image fields are set to empty, and
 * HomeDirectory, SKU and DisplayName keep their empty defaults. Serialization goes through
 * XmlSerializer into an XDocument, whose writer must be closed before Save so the document is
 * complete. A null or empty list writes no file.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

namespace Ixtelin.DataTracking
{
    class DeviceInfoSupplementaryFileUtil
    {
        public static void DumpDeviceInfoToSupplementaryFile(List<DeviceInfo_DeviceItem> masterlist, string path)
        {
            if (masterlist == null || masterlist.Count() == 0)
                return;

            PluginInfo info = new PluginInfo();
            foreach (DeviceInfo_DeviceItem item in masterlist)
            {
                foreach(DeviceInfo_EditionItem edition in item.Editions)
                {
                    PluginDevice device = new PluginDevice();
                    
                    //        <Name>mamba TE Wireless</Name>
                    device.Name = edition.MenuName;

                    //        <PID>67</PID>
                    device.PID = item.Id;

                    //        <Id>0</Id>
                    device.Id = edition.EditionId;
            
                    //        <Details></Details>
                    device.Details = "";

                    //        <FolderName>Test Device</FolderName>
                    device.FolderName =  "";

                    //        <ImageFileName>layout.png</ImageFileName>
                    device.ImageFileName = "";

                    //        <ThumbFileName>layoutsmall.png</ThumbFileName>
                    device.ThumbFileName = "";

            
                    // FolderName is set here, but XmlIgnore keeps it out of the written file.
                    info.Devices.Add(device);
                            
                }

            }

            XDocument xdoc = new XDocument();
            XmlSerializer xs = new XmlSerializer(typeof(Ixtelin.DataTracking.PluginInfo));
            XmlWriter xw = xdoc.CreateWriter();
            xs.Serialize(xw, info);
            xw.Close();
            xdoc.Save(path);

        }
    }
}
