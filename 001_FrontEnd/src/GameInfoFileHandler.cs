using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Ixtelin.DataTracking.Common;      // this cannot refer to FrontEnd !!!
using Ixtelin.DataTracking.Logs;

namespace Ixtelin.DataTracking
{
    class GameInfoFileHandler
    {
        private string                      _FilePath   = "";
        private XDocument                   _Document;
        IEnumerable<GameInfoFileItem>       _GameItems;

        /// <summary>
        /// Constructor
        /// </summary>
        public GameInfoFileHandler()
        {
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~GameInfoFileHandler()
        {
        }

        /// <summary>
        /// Loads an external, user editable GameInfo.xml for game image matching
        /// </summary>
        /// <param name="filepath">Path of the xml file</param>
        public void Load(string filepath)
        {
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                // Any DOCTYPE makes the reader throw, and the catch below handles it. With a null
                // resolver, no external resources are fetched while reading this user-editable
                // file.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                using (XmlReader reader = XmlReader.Create(filepath, settings))
                {
                    _Document = XDocument.Load(reader);
                }

                // The query runs lazily. Each enumeration walks the document again and creates new
                // item objects, and missing child elements come back as null strings.
                _GameItems = from c in _Document.Descendants("gameitem")
                                select new GameInfoFileItem()
                                {
                                    entryguid           = (string)c.Element("entryguid"),
                                    displayname         = (string)c.Element("displayname"),
                                    serverimage         = (string)c.Element("serverimage")
                                };
            }
            catch (Exception)
            {
                // On failure, _Document and _GameItems keep their previous values. After Refresh,
                // which unloads them first, they stay null.
                ZallaRio.WriteLine("ERROR: GameInfoHandler load failed");
            }
            // The path is recorded even when loading fails, so Refresh retries the same file.
            _FilePath = filepath;
        }

        /// <summary>
        /// Try to match game signatures
        /// </summary>
        /// <param name="item"></param>
        /// <returns>the matching signature object, or null</returns>
        public GameInfoFileItem FindMatchingSignature(GameItem item)
        {
            GameInfoFileItem match = null;

            if (_GameItems!=null)
            { 
                foreach (GameInfoFileItem gameitem in _GameItems)
                {
                    // try to match
                    if (string.Compare(gameitem.entryguid, item.GameGuid.ToString(), true) == 0)
                    {
                        match = gameitem;
                        break;
                    }
                }
            }
            return match;
        }

        /// <summary>
        /// Match game signatures in the user game items list with user defined game info
        /// </summary>
        /// <param name="items"></param>
        public void      MatchSignatures(List<GameItem> items)
        {
        }

        /// <summary>
        /// Unload user supplied game info file
        /// </summary>
        public void     Unload()
        {
            _Document = null;
            _GameItems = null;
        }

        /// <summary>
        /// Reload the last loaded file
        /// </summary>
        public void     Refresh()
        {
            // Unload runs first, so a failed reload leaves no game info loaded.
            Unload();
            Load(_FilePath);
        }
    }

    class GameInfoFileItem
    {
        /// <summary>
        /// Any of these fields is null when its element is absent from the file.
        /// </summary>
        public string           entryguid;                      // entry guid -> game guid
        public string           displayname;                    // name of game
        public string           serverimage;                    // image file to use for the game
	}
}
