using System;
using System.Xml;

namespace ASK.Core
{
    /// <summary>
    /// One access level: its name and primary key, kept as the &lt;Record&gt; XML that
    /// AzAccessLevel.Data stores.
    /// </summary>
    public class AccessRecord
    {
        #region Constructor

        /// <summary>
        /// Reads a &lt;Record&gt; element, as stored in AzAccessLevel.Data or carried by an exported key.
        /// </summary>
        /// <param name="recordElement">The Record element</param>
        /// <param name="readOnly">Whether the record may not be edited</param>
        public AccessRecord(XmlNode recordElement, bool readOnly)
        {
            // Values are written padded with spaces, so they are trimmed on the way back.
            Name = recordElement["AccessName"].InnerText.Trim();
            PrimaryKey = int.Parse(recordElement["FieldCode"].InnerText.Trim());
            ReadOnly = readOnly;
        }

        #endregion

        #region Properties

        public string Name { get; set; }

        /// <summary>
        /// Written as FieldCode; a value of ASK.Interface.AccessLevelNames marks a shared level.
        /// </summary>
        public int PrimaryKey { get; private set; }

        public bool ReadOnly { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// The record in the layout of AddDefaultAccessLevels. The name is written as it is; a
        /// caller that stores it escapes '&amp;' and '&lt;' first.
        /// </summary>
        /// <returns></returns>
        public string ToXMLString()
        {
            String recordData = "";
            recordData += "\t<Record>\n";
            recordData += "\t\t<AccessName> " + Name + " </AccessName>\n";
            recordData += "\t\t<FieldCode> " + PrimaryKey + " </FieldCode>\n";
            recordData += "\t</Record>\n";
            return recordData;
        }

        /// <summary>
        /// The kind of key access this level grants, from its primary key.
        /// </summary>
        public KeyAccessLevelType GetKeyAccessLevelType()
        {
            if (PrimaryKey == (int)ASK.Interface.AccessLevelNames.UNLIMITEDWITHOUTWRITEPROTECT)
                return KeyAccessLevelType.kFullWriteProtect;
            if (PrimaryKey == (int)ASK.Interface.AccessLevelNames.UNLIMITED)
                return KeyAccessLevelType.kNergal;
            return KeyAccessLevelType.kLimited;
        }

        #endregion
    }
}
