/*
 * Loads the keyboard layout list for one device edition from an XML file and looks up a layout's
 * item string by its name. Load must succeed before GetLayoutXML can return anything other than an
 * empty string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Ixtelin.DataTracking.Logs;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Common.Utils;

namespace Ixtelin.DataTracking.FrontEnd
{
    public class LayoutListParser
    {
      Dictionary<string, KBLAYOUT> _SupportedLayouts = new Dictionary<string, KBLAYOUT>();

      XDocument _xDoc;
      
      public bool Load(string devName, DeviceDescriptor dd)
      {
        // Example: ID "1234" and EditionID "2" give 1234_2_ followed by the layouts file name,
        // inside devName's XML folder.
        var filename = dd.ID + "_" + dd.EditionID + "_" + FileDefinitions.LAYOUTSXML;
        var folderpath = Path.Combine(ResourcesManager.GetResourcesDevicesFolder(), devName, FileDefinitions.XMLFOLDERNAME, filename);

        try
        {
          _SupportedLayouts.Clear();
          _xDoc = XDocument.Load(folderpath);


          // Each KBLAYOUT element is read through its attributes and keyed by name. A duplicate or
          // missing name throws, and the catch turns that into a false return while the dictionary
          // stays empty.
          _SupportedLayouts = _xDoc.Descendants("KBLAYOUT").Select(item => new KBLAYOUT()
          { name = (string)item.Attribute("name"),
            kbdlayout = (string)item.Attribute("kbdlayout"),
            kbditems = (string)item.Attribute("kbditems")
          }).ToDictionary(k => k.name);
        }
        catch (Exception)
        {
          ZallaRio.WriteLine("LayoutListParser Load  [" + folderpath + ": failed ]");
          return false;
        }


        return true;
      }
      
      public string GetLayoutXML(KEYBOARDLAYOUT kblayout)
      {
        // The enum value's name is the dictionary key, so it must equal a name attribute exactly,
        // letter case included.
        var key = kblayout.ToString();
        
        if (_SupportedLayouts.ContainsKey(key))
        {
          return _SupportedLayouts[key].kbditems;

        }

        return "";
      }


    }
}
