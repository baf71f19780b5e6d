using System;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.IO;
using Ixtelin.DataTracking.Common;
using Ixtelin.DataTracking.Logs;

namespace Ixtelin.DataTracking.Common
{
    /// <summary>
    /// Stores descriptor information of a device
    /// </summary>
    [Serializable]
    [XmlRoot("DeviceDescriptorFile")]
    public class DeviceDescriptorFile
    {
        /// <summary>
        /// Product Id
        /// </summary>
        [XmlElement("pid")]
        public int PID = 0;
        /// <summary>
        /// Edition Id
        /// </summary>
        [XmlElement("eid")]
        public int EID = 0;
        /// <summary>
        /// Layout
        /// </summary>
        [XmlElement("layout")]
        public int Layout = 0;
        /// <summary>
        /// Has keymap support?
        /// </summary>
        [XmlElement("hasKeymapSupport")]
        public int HasKeymapSupport = 0;
        /// <summary>
        /// File Path
        /// </summary>
        [XmlIgnore]
        public string FilePath = "";
        /// <summary>
        /// Display Name
        /// </summary>
        [XmlElement("displayname")]
        public string DisplayName = "";
        /// <summary>
        /// Home Directory
        /// </summary>
        [XmlElement("homedirectory")]
        public string HomeDirectory = "";
        /// <summary>
        /// Device Type
        /// </summary>
        [XmlElement("devicetype")]
        public RzDeviceType DeviceType = RzDeviceType.None;

        /// <summary>
        /// Empty Constructor
        /// </summary>
        public DeviceDescriptorFile()
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filepath">Full Path to the file</param>
        /// <returns>void</returns>
        public DeviceDescriptorFile(string filepath)
        {
            // FilePath is XmlIgnore, so it is never written to the file or read back from it; only
            // this constructor and the fallback in Load set it.
            FilePath = filepath;
        }
        /// <summary>
        /// Loads the Particular File Path
        /// </summary>
        /// <param name="filepath">Full Path to the file</param>
        /// <returns>void</returns>
        public static DeviceDescriptorFile Load(string filepath)
        {
            // ret stays null when the file is missing or cannot be read; the finally block
            // replaces it, so Load never returns null.
            DeviceDescriptorFile ret = null;
            try
            {
                // A missing file is not treated as an error: nothing is logged and a default
                // instance is returned.
                if (File.Exists(filepath))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(DeviceDescriptorFile));
                    using (StreamReader reader = new StreamReader(filepath))
                    {
                        // A deserialized instance keeps FilePath as the empty initializer, because
                        // the field is XmlIgnore.
                        ret = (DeviceDescriptorFile)serializer.Deserialize(reader);
                        
                    }
                }
            }
            catch (Exception e)
            {
                ZallaRio.WriteLine("ERROR: Failed to load : " + filepath + " : " + e.Message);
            }
            finally
            {
                // Runs on both the success and the exception path; the fallback keeps every field
                // initializer (zeros, empty strings, None) and only records the requested path.
                if (ret == null)
                {
                    // return a default
                    ret = new DeviceDescriptorFile();
                    ret.FilePath = filepath;
                }
            }
            return ret;
        }
        /// <summary>
        /// Saves File to the particular Path specified
        /// </summary>
        /// <remarks>Make sure that directory path exists</remarks>
        /// <param name="filepath">Full Path to the file</param>
        /// <returns></returns>
        public bool Save(string filepath)
        {
            try
            {
                // Serializes into an in-memory document first, so a serialization error throws
                // before anything touches the target file.
                XDocument doc = new XDocument();
                XmlSerializer serializer = new XmlSerializer(typeof(DeviceDescriptorFile));
                System.Xml.XmlWriter writer = doc.CreateWriter();
                serializer.Serialize(writer, this);

                // The writer must be closed before doc.Save so that the document holds the
                // complete serialized content.
                writer.Close();
                doc.Save(filepath);
                return true;
            }
            catch (Exception)
            {
                // The exception is swallowed; callers learn of the failure only through the false
                // result.
                ZallaRio.WriteLine("ERROR: Failed to save settings file: " + filepath);
                return false;
            }
        }
        /// <summary>
        /// Saves File to the particular Path specified during Constructor
        /// </summary>
        /// <remarks>Make sure that directory path exists, use the class constructor to pass fullpath</remarks>
        /// <returns>true or false</returns>
        public bool Save()
        {
            // Uses the path given to the constructor, which is empty after the parameterless
            // constructor.
            return Save(FilePath);
        }

    }
}
