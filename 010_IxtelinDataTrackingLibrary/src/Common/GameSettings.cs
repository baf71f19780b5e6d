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
    /// Crop rectangle for Game
    /// </summary>
    public class CropRect
    {
        /// <summary>
        /// left margin
        /// </summary>
        [XmlAttribute("left")]
        public double left = 188.0D;
        /// <summary>
        /// top margin
        /// </summary>
        [XmlAttribute("top")]
        public double top = 106.0D;
        /// <summary>
        /// width
        /// </summary>
        [XmlAttribute("width")]
        public double width = 376.0D;
        /// <summary>
        /// height
        /// </summary>
        [XmlAttribute("height")]
        public double height = 212.0D;
    }

    /// <summary>
    /// Stores Settings for Game
    /// </summary>
    [Serializable]
    [XmlRoot("GameUiSettings")]
    public class GameSettings
    {
        /// <summary>
        /// Heatmap opacity
        /// </summary>
        [XmlElement("heatmapopacity")]
        public double HeatmapOpacity = 0.7;
        /// <summary>
        /// Heatmap frequency
        /// </summary>
        [XmlElement("heatmapfrequency")]
        public double HeatmapFrequency = 0.1;
        /// <summary>
        /// Mouse map opacity
        /// </summary>
        [XmlElement("mousemapopacity")]
        public double MouseMapOpacity = 0.7;
        /// <summary>
        /// Mouse map color
        /// </summary>
        [XmlElement("mousemapcolor")]
        public double MouseMapColor = 0;
        /// <summary>
        /// Keystroke frequency
        /// </summary>
        [XmlElement("keystrokefrequency")]
        public double KeystrokeFrequency = 0;
        /// <summary>
        /// cropRect
        /// </summary>
        [XmlElement("CropRect")]
        public CropRect cropRect = new CropRect();

        /// <summary>
        /// Loads the Particular File Path
        /// </summary>
        /// <param name="filepath">Full Path to the file</param>
        /// <returns>void</returns>
        public static GameSettings Load(string filepath)
        {
            // ret stays null until deserialization succeeds; the finally block replaces it, so
            // Load never returns null.
            GameSettings ret = null;
            try
            {
                // A missing file is not logged; a default instance is returned.
                if (File.Exists(filepath))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(GameSettings));
                    using (StreamReader reader = new StreamReader(filepath))
                    {
                        // XmlSerializer builds the object through the field initializers first, so
                        // elements absent from the file keep their defaults, e.g. HeatmapOpacity
                        // 0.7 and a CropRect of 188, 106, 376, 212.
                        ret = (GameSettings)serializer.Deserialize(reader);
                    }
                }
            }
            catch (Exception)
            {
                // Unlike Save, this message leaves out the exception text.
                ZallaRio.WriteLine("ERROR: Failed to load settings file: " + filepath);
            }
            finally
            {
                // Also covers a missing file, which never enters the deserialization block.
                if (ret == null)
                {
                    // return a default
                    ret = new GameSettings();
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
                // Serializes into an in-memory document first, so a serialization error leaves the
                // existing file untouched.
                XDocument doc = new XDocument();
                XmlSerializer serializer = new XmlSerializer(typeof(GameSettings));
                System.Xml.XmlWriter writer = doc.CreateWriter();
                serializer.Serialize(writer, this);

                // Close the writer before saving so that the document is complete.
                writer.Close();
                doc.Save(filepath);
                return true;
            }
            catch (Exception e)
            {
                ZallaRio.WriteLine("ERROR: Failed to save settings file: " + filepath + " : " + e.Message);
                return false;
            }
        }
    }
}
