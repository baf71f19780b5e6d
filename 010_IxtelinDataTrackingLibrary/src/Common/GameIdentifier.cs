using System;

namespace Ixtelin.DataTracking.Common
{
    /// <summary>
    /// Identifies a game by name and entry guid
    /// </summary>
    public class GameIdentifier
    {
        /// <summary>
        /// Entry Guid
        /// </summary>
        public Guid EntryGuid = Guid.Empty;
        /// <summary>
        /// Game Name
        /// </summary>
        public string Name = "";

        /// <summary>
        /// Empty Constructor
        /// </summary>
        public GameIdentifier()
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Game Name</param>
        /// <param name="guid">Entry Guid</param>
        public GameIdentifier(string name, Guid guid)
        {
            Name = name;
            EntryGuid = guid;
        }
        /// <summary>
        /// Compares names, ignoring case
        /// </summary>
        /// <param name="id">Other identifier</param>
        /// <returns>True if names match</returns>
        public bool Equals(GameIdentifier id)
        {
            // Only Name is compared, so identifiers with different EntryGuid values but names
            // differing only in case count as equal. This overloads rather than overrides
            // object.Equals, so hashing collections do not use it. id must not be null.
            return string.Equals(Name, id.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
