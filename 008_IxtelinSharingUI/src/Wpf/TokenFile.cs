/*
 * Stores one network's four token strings as XML through XmlSerializer. Save creates or truncates
 * the file at path. Load reads it back and throws when the file is missing, since it opens with
 * FileMode.Open.
 */
using System.IO;
using System.Xml.Serialization;

namespace Ixtelin.Sharing.UI.Wpf
{
    /// <summary>
    /// The tokens of one network, kept between sessions.
    /// </summary>
    public class TokenFile
    {
        public string AccessToken { get; set; }

        public string AccessTokenSecret { get; set; }

        public string Others1 { get; set; }

        public string Others2 { get; set; }

        public static void Save(TokenFile tokenfile, string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                new XmlSerializer(typeof(TokenFile)).Serialize(stream, tokenfile);
            }
        }

        public static TokenFile Load(string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return (TokenFile)new XmlSerializer(typeof(TokenFile)).Deserialize(stream);
            }
        }
    }
}
