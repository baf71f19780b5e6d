using System;
using System.Linq;
using System.Globalization;
using System.Xml.Linq;
using Ixtelin.DataTracking.Common.Stats;
using Ixtelin.DataTracking.Common.Utils;
using Ixtelin.DataTracking.Common;
using System.IO;
using System.Collections.Generic;

namespace Ixtelin.DataTracking
{
    /// <summary>
    /// Writes the per-game cache XML of one device or the local stats XML with its period elements.
    /// State is held in fields between calls, so each document build replaces the last.
    /// </summary>
    public class XMLStatsWriter
    {
        private DefaultProfile _dprofile = new DefaultProfile();
        private XDocument _doc;//XML document
        private string _csfilename;

        
        private StatsData _stData;

        private PropParser _propertiesParser = new PropParser();

        public StatsData Application
        {
            get { return _stData; }
            set
            {
                _stData = value;
            }
        }
        /// <summary>
        /// Getter on csfilename
        /// </summary>
        public string Csfilename
        {
            get { return _csfilename; }
        }





        /// <summary>
        /// Written once per device, edition and layout folder. An existing descriptor is never
        /// overwritten, and a missing DeviceName writes nothing.
        /// </summary>
        private void CreateDeviceDescriptorFile(StatsData stdata, RzDeviceType devicetype, bool hasKeymapSupport)
        {
            if (null == stdata || string.IsNullOrEmpty(stdata.DeviceName))
                return;

            string relpath = Path.Combine(stdata.DeviceName, stdata.EditionID.ToString(), stdata.KeyboardLayout.ToString());
            string abspath = Path.Combine(DataFolderManager.GetLocalFolder(), FileDefinitions.STATSFOLDERNAME, relpath);
            string filepath = Path.Combine(abspath, FileDefinitions.DEVICEDESCRIPTORXML);

            //abort if file already exists
            if (File.Exists(filepath))
                return;

            Directory.CreateDirectory(abspath);

            DeviceDescriptorFile dd = new DeviceDescriptorFile(filepath);
            dd.DisplayName = stdata.DisplayName;
            dd.HomeDirectory = stdata.DeviceName;
            dd.PID = stdata.PID;
            dd.EID = stdata.EditionID;
            dd.Layout = stdata.KeyboardLayout;
            dd.DeviceType = devicetype;
            dd.HasKeymapSupport = hasKeymapSupport ? 1 : 0;
            dd.Save();
        }

        //used to generate a new XML document for first time applications
        public string CreateXMLDoc(StatsData stData)
        {
            // Same folder shape as the descriptor, e.g. DeviceName/2/1 for edition 2 and layout 1.
            // The returned path is relative to the cache stats folder.
            string relpath = Path.Combine(stData.DeviceName, stData.EditionID.ToString(), stData.KeyboardLayout.ToString());
            // Two game names that become the same safe name share one file, and the later write
            // replaces it.
            string filename = SafeFileName.GenerateSafeFilename(stData.AppName) + ".xml";

            string cachepath = Path.Combine(DataFolderManager.GetCacheFolder(), FileDefinitions.STATSFOLDERNAME, relpath);
            Directory.CreateDirectory(cachepath);
            string tempPath = Path.Combine(cachepath, filename);

            _csfilename = tempPath;
            _stData = stData;
            // Profile and properties must be loaded before the buttons, keys and DKMs are written,
            // since those are filtered against them.
            _dprofile.LoadProfile(stData.DeviceName);
            _propertiesParser.Load(stData.DeviceName, stData.PID.ToString());

            CreateDeviceDescriptorFile(stData, _dprofile.GetDeviceType(), _dprofile.HasKeymapSupport());

            //create a blank xml document
            _doc = new XDocument(
                new XDeclaration("1.0", "utf-8", "yes")
                );

            //get the current date and time
            DateTime dtNow = DateTime.UtcNow;

            //write the application info
            addApplication(dtNow);

            // addToday always adds the TODAY element, so the check below passes here.
            addToday();
            if (_doc.Descendants(XmlDefinitions.TODAY).Any())
            {
                XElement tmpelement = _doc.Descendants(XmlDefinitions.TODAY).First();
                addButtons(tmpelement);
                addKeys(tmpelement);
                // addDKM reuses a DKMLIST already in the document instead of making a second one.
                addDKM(tmpelement);
                addMap(tmpelement);// add mouse map
            }
            save();

            return Path.Combine(relpath, filename);//return relative path of the file
        }

        /// <summary>
        /// Values are rounded to 2 decimals on _stData itself, so the StatsData keeps the rounded
        /// values afterwards. The invariant culture keeps '.' as the decimal sign on every locale.
        /// </summary>
        private void addMap(XElement item, Boolean isEmpty = false)
        {
            if (null != item)
            {
                XElement mouse = new XElement(XmlDefinitions.MOUSEDISTANCE);
                _stData.MouseDistance.TotalDistanceX = Math.Round(_stData.MouseDistance.TotalDistanceX, 2);
                mouse.Add(new XElement(XmlDefinitions.TOTALDISTANCEX, ((isEmpty) ? 0d : _stData.MouseDistance.TotalDistanceX).ToString("G", CultureInfo.InvariantCulture)));
                _stData.MouseDistance.TotalDistanceY = Math.Round(_stData.MouseDistance.TotalDistanceY, 2);
                mouse.Add(new XElement(XmlDefinitions.TOTALDISTANCEY, ((isEmpty) ? 0d : _stData.MouseDistance.TotalDistanceY).ToString("G", CultureInfo.InvariantCulture)));
                _stData.MouseDistance.WheelRotation = Math.Round(_stData.MouseDistance.WheelRotation, 2);
                mouse.Add(new XElement(XmlDefinitions.WHEELROTATION, ((isEmpty) ? 0d : _stData.MouseDistance.WheelRotation).ToString("G", CultureInfo.InvariantCulture)));
                item.Add(mouse);
                _stData.KeysDistance = Math.Round(_stData.KeysDistance, 2);
                item.Add(new XElement(XmlDefinitions.KEYSDISTANCE, ((isEmpty) ? 0d : _stData.KeysDistance).ToString("G", CultureInfo.InvariantCulture)));
                item.Add(new XElement(XmlDefinitions.PROFILES, (isEmpty) ? 0 : _stData.Profiles));
                item.Add(new XElement(XmlDefinitions.MACROS, (isEmpty) ? 0 : _stData.Macros));
                item.Add(new XElement(XmlDefinitions.KEYMAPS, (isEmpty) ? 0 : _stData.Keymaps));
                
            }
        }

        //writes the application and guid info to the document
        private void addApplication(DateTime dtNow)
        {
            XElement application = new XElement(XmlDefinitions.APPLICATION);
            application.Add(new XElement(XmlDefinitions.GUID, _stData.GUID));
            application.Add(new XElement(XmlDefinitions.APPLICATIONNAME, _stData.AppName));
            // 24-hour time without a zone marker; CreateXMLDoc passes UTC.
            XElement timestamp = new XElement(XmlDefinitions.TIMESTAMP, dtNow.ToString("yyyy-MM-dd HH:mm:ss"));
            XElement lastplayed = new XElement(XmlDefinitions.LASTPLAYED, dtNow.ToString("yyyy-MM-dd HH:mm:ss"));
            application.Add(timestamp);
            application.Add(lastplayed);
            _doc.Add(application);
        }

        private void addToday()
        {
            XElement application = _doc.Element(XmlDefinitions.APPLICATION);//handle
            XElement device = new XElement(XmlDefinitions.TODAY);
            application.Add(device);
        }

        private void addButtons(XElement item, Boolean isEmpty = false)
        {
            if (null != item)//assert that device node exists
            {
                XElement buttonlist = new XElement(XmlDefinitions.BUTTONLIST);
                int ButtonToStat;
                foreach (Button button in _stData.ButtonList)
                {
                    // Device ids 8 and 9 (scroll up and down) are tagged 0x09 and 0x0A in the
                    // profile; other ids keep their number.
                    if (button.Id == 8)
                    {
                        ButtonToStat = 9;
                    }
                    else if (button.Id == 9)
                    {
                        ButtonToStat = 10;
                    }
                    else
                    {
                        ButtonToStat = button.Id;
                    }

                    // Two uppercase hex digits, e.g. 10 gives "0x0A".
                    string buttontag = string.Format("0x{0, 0:X2}", ButtonToStat);
                    // Buttons the profile does not list are left out, and the whole list is left
                    // out when none remain.
                    if (_dprofile.IsSupportedButton(buttontag))
                    {
                        XAttribute attButton = new XAttribute(XmlDefinitions.ID, buttontag);
                        XElement xelemButton = new XElement(XmlDefinitions.BUTTON, (isEmpty) ? 0 : button.Value);
                        xelemButton.Add(attButton);
                        buttonlist.Add(xelemButton);
                    }
                }

                if (!buttonlist.IsEmpty)
                    item.Add(buttonlist);
            }
        }

        private void addKeys(XElement item, Boolean isEmpty = false)
        {
            if (null != item)//assert that device node exists
            {
                XElement keylist = new XElement(XmlDefinitions.KEYLIST);

                XElement dkmlist = new XElement(XmlDefinitions.DKMLIST);

                foreach (Key key in _stData.KeyList)
                {
                    sKeyState keystate = new sKeyState();
                    // Scan code plus flags (0, 2 or 4) give the HID key string; null means no
                    // mapping, and the key is skipped.
                    keystate.m_Scancode = (ushort)key.Scancode;
                    keystate.m_Extended = (ushort)key.Flags;
                    //check if the key exists in keyDefinition profile
                    string tempKey = KeyCodeGenerator.getHIDInfo(keystate);
                    if (null != tempKey)
                    {
                        // A key is written when the properties list it as a DKM key or the profile
                        // supports it; both paths write the same element.
                        DKMItem dkm = _propertiesParser.GetSupported_DKM_as_KEY(tempKey);
                        if (null != dkm)
                        {
                            XAttribute attKey = new XAttribute(XmlDefinitions.ID, tempKey);
                            XElement xelemKey = new XElement(XmlDefinitions.KEY, (isEmpty) ? 0 : key.Value);
                            xelemKey.Add(attKey);
                            keylist.Add(xelemKey);
                        }
                        else
                        {
                            if (_dprofile.IsSupportedKey(tempKey))
                            {
                                XAttribute attKey = new XAttribute(XmlDefinitions.ID, tempKey);
                                XElement xelemKey = new XElement(XmlDefinitions.KEY, (isEmpty) ? 0 : key.Value);
                                xelemKey.Add(attKey);
                                keylist.Add(xelemKey);
                            }
                        }
                    }
                }

                if (!keylist.IsEmpty)
                    item.Add(keylist);

                if (!dkmlist.IsEmpty)
                    item.Add(dkmlist);
            }
        }


        private void addDKM(XElement item, Boolean isEmpty = false)
        {
            if (null != item)//assert that device node exists
            {
                Boolean dkmSupported = false;

                XElement dkmlist;

                //is the dkmlist part of the document already?
                if (_doc.Descendants(XmlDefinitions.DKMLIST).Any())
                {
                    dkmlist = _doc.Descendants(XmlDefinitions.DKMLIST).First();
                }
                else
                {
                    dkmlist = new XElement(XmlDefinitions.DKMLIST);
                }

                foreach (DKM dkm in _stData.DKMList)
                {
                    // Only DKMs the device properties support are written, with ids formatted like
                    // buttons.
                    DKMItem tempDKM = _propertiesParser.GetSupported_DKM_as_DKM(dkm.Id);
                    if (null != tempDKM)
                    {
                        string dkmstring = string.Format("0x{0, 0:X2}", dkm.Id);
                        XAttribute attDKM = new XAttribute(XmlDefinitions.ID, dkmstring);
                        XElement xelemDKM = new XElement(XmlDefinitions.DKM, (isEmpty) ? 0 : dkm.Value);
                        xelemDKM.Add(attDKM);
                        dkmlist.Add(xelemDKM);
                        dkmSupported = true;
                    }
                }

                if (!dkmlist.IsEmpty)
                {
                    if (dkmSupported)
                        item.Add(dkmlist);
                }
            }
        }

        //saves the document
        private void save()
        {
            XDocumentSafe.SafeSave(_doc, _csfilename);
        }

        //used to generate the local stats xml document
        public void CreateLocalStatsXML(StatsData stData, String xmlPath, double totalHours, DateTime dtNow)
        {
            _csfilename = xmlPath;
            _stData = stData;
            //create a blank xml document
            _doc = new XDocument(
                new XDeclaration("1.0", "utf-8", "yes")
                );

            //write the application info
            addApplication(dtNow);

            XElement application = _doc.Element("Application");//handle

            application.Add(new XElement(XmlDefinitions.TOTALHOURS, totalHours.ToString("G", CultureInfo.InvariantCulture)));

            foreach (String time in periodTags)
            {
                Boolean isEmpty = true;
                if (time.Equals("Today") || time.Equals("ThisWeek") || time.Equals("Month1") || time.Equals("ThisYear") || time.Equals("AllTime") || time.Equals("LastSession"))
                    isEmpty = false;
                XElement timeElement = new XElement(time);
                addElements(timeElement, isEmpty);
                // Month1..Month6 go under one Months element, created on first use.
                if (time.Contains("Month"))
                {
                    XElement Months = application.Element("Months");
                    if (Months == null)
                    {
                        Months = new XElement("Months");
                        application.Add(Months);
                    }
                    Months.Add(timeElement);
                }
                else
                {
                    application.Add(timeElement);
                }
            }
            save();
        }
        private void addElements(XElement item, Boolean isEmpty = false)
        {
            if (null != item)
            {
                //write the special stats
                XElement time = new XElement(XmlDefinitions.TOTALHOURS, (isEmpty) ? 0 : _stData.TotalHours);
                XElement count = new XElement(XmlDefinitions.TOTALGAMES, (isEmpty) ? 0 : _stData.TotalGames);
                item.Add(time);
                item.Add(count);

                XElement buttonlist = new XElement(XmlDefinitions.BUTTONLIST);

                //write the button stats
                foreach (Button button in _stData.ButtonList)
                {
                    // The raw id is written here, without the 8/9 remap used for the cache XML.
                    string buttontag = string.Format("0x{0, 0:X2}", button.Id);
                    XAttribute attButton = new XAttribute(XmlDefinitions.ID, buttontag);
                    XElement xelemButton = new XElement(XmlDefinitions.BUTTON, (isEmpty) ? 0 : button.Value);
                    xelemButton.Add(attButton);
                    buttonlist.Add(xelemButton);
                }

                if (!buttonlist.IsEmpty)
                    item.Add(buttonlist);

                //write the key stats
                {
                    XElement keylist = new XElement(XmlDefinitions.KEYLIST);
                    foreach (Key key in _stData.KeyList)
                    {
                        //check if the key exists in keyDefinition profile
                        if ("" != KeyCodeGenerator.GetKeyLabel(key.Keystring))
                        {
                            XAttribute attKey = new XAttribute(XmlDefinitions.ID, key.Keystring);
                            XElement xelemKey = new XElement(XmlDefinitions.KEY, (isEmpty) ? 0 : key.Value);
                            xelemKey.Add(attKey);
                            keylist.Add(xelemKey);
                        }
                    }
                    if (!keylist.IsEmpty)
                        item.Add(keylist);


                    //write the DKM Stats (a.k.a function keys on the keyboard i.e. Profile key, Fn keys and other special keys
                    {

                        XElement dkmlist = new XElement(XmlDefinitions.DKMLIST);

                        foreach (DKM dkm in _stData.DKMList)
                        {
                            string dkmstring = string.Format("0x{0, 0:X2}", dkm.Id);
                            XAttribute attDKM = new XAttribute(XmlDefinitions.ID, dkm.Keystring);
                            XElement xelemDKM = new XElement(XmlDefinitions.DKM, (isEmpty) ? 0 : dkm.Value);
                            xelemDKM.Add(attDKM);
                            dkmlist.Add(xelemDKM);
                        }

                        if (!dkmlist.IsEmpty)
                            item.Add(dkmlist);
                    }
                    addMap(item, isEmpty);
                }
            }
        }

        /// <summary>
        /// Write stats element for given period into existing xml.
        /// </summary>
        /// <param name="stData">stData</param>
        /// <param name="doc">doc</param>
        /// <param name="period">Period tag</param>
        /// <param name="isEmpty">Is an Empty element?</param>
        public void updateElements(StatsData stData, XDocument doc, String period, Boolean isEmpty = false)
        {
            // Replaces the contents of the first element named period, attributes included. First
            // throws when there is none.
            _stData = stData;

            XElement timeElement = doc.Descendants(period).First();

            timeElement.RemoveAll();

            addElements(timeElement, isEmpty);
        }

        /// <summary>
        /// Update last update timestamp in local stats xml.
        /// </summary>
        /// <param name="dtNow"></param>
        /// <param name="doc"></param>
        public void updateLastUpdate(DateTime dtNow, XDocument doc)
        {
            XElement application = doc.Element("Application");
            // Creates the LastUpdate element or replaces its value.
            application.SetElementValue("LastUpdate", dtNow.ToString("yyyy-MM-dd HH:mm:ss").ToString());
        }

        /// <summary>
        /// Update last played timestamp in local stats xml.
        /// </summary>
        /// <param name="dtNow"></param>
        /// <param name="doc"></param>
        public void updateLastPlayed(DateTime dtNow, XDocument doc)
        {
            XElement application = doc.Element("Application");
            application.SetElementValue(XmlDefinitions.LASTPLAYED, dtNow.ToString("yyyy-MM-dd HH:mm:ss").ToString());
        }

        /// <summary>
        /// This order is the element order in the written document.
        /// </summary>
        private List<String> periodTags = new List<string>() { "LastSession", "Today", "Yesterday", "ThisWeek", "Month1", "Month2", "Month3", "Month4", "Month5", "Month6", "ThisYear", "AllTime" };
    }
}
