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
    /// Stores User Preferences for ZenmeMexUI
    /// </summary>
	[Serializable]
	[XmlRoot("StatsSettings")]
    public class ZenmeMexSettings
    {
		/// <summary>
		/// Units
		/// </summary>
		[XmlElement("units")]
		public MetricsType Units;

		/// <summary>
		/// Static Member Loader
		/// </summary>
		/// <param name="filepath"></param>
		/// <returns></returns>
		public static ZenmeMexSettings Load(string filepath)
		{
			// Unlike the other settings loaders, this returns null when the file is missing or
			// cannot be deserialized, so callers must handle null.
			ZenmeMexSettings settings = null;
			try
			{
				if( File.Exists( filepath ) )
				{
					XmlSerializer serializer = new XmlSerializer( typeof( ZenmeMexSettings ) );
					using( StreamReader reader = new StreamReader( filepath ) ) 
					{
						// If the units element is absent, Units keeps the enum's zero value,
						// because the field has no initializer.
						settings = (ZenmeMexSettings)serializer.Deserialize( reader );
					}
				}
			}
			catch(Exception)
			{
				// The exception is swallowed and its message is not logged; the null result is the
				// only signal.
				ZallaRio.WriteLine("ZenmeMexSettings load failed");
			}
			return settings;
		}

		/// <summary>
		/// Save Current instance , should be used to save settings
		/// </summary>
		/// <param name="filepath"></param>
		/// <returns></returns>
		public bool Save( string filepath )
		{
			try
			{
				// Serializes into an in-memory document first, so a serialization error leaves the
				// existing file untouched.
				XDocument doc = new XDocument();
				XmlSerializer serializer = new XmlSerializer(typeof(ZenmeMexSettings));
				System.Xml.XmlWriter writer = doc.CreateWriter();
				serializer.Serialize(writer, this);

				// Close the writer before saving so that the document is complete.
				writer.Close();
				doc.Save(filepath);
				return true;
			}
			catch (Exception)
			{
				ZallaRio.WriteLine("ZenmeMexSettings save failed");
				return false;
			}
		}
    }
}
