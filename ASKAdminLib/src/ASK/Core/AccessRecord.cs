using System;
using System.Collections.Generic;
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

            // A limited level carries the value ranges of its codeplug fields; an empty end reads
            // back as null.
            foreach (XmlNode rangeSetElement in recordElement.SelectNodes("FieldValueRangeRecSet"))
            {
                FieldValueRangeRecSet rangeSet = new FieldValueRangeRecSet(ushort.Parse(rangeSetElement["FieldID"].InnerText.Trim()));
                foreach (XmlNode rangeElement in rangeSetElement.SelectNodes("AccessFieldValueRange"))
                {
                    AccessFieldValueRange range = new AccessFieldValueRange();
                    range.FieldID = rangeSet.FieldID;
                    range.Minimum = ReadRangeValue(rangeElement["Minimum"]);
                    range.Maximum = ReadRangeValue(rangeElement["Maximum"]);
                    rangeSet.Add(range);
                }
                FieldValueRanges.Add(rangeSet);
            }
        }

        #endregion

        #region Properties

        public string Name { get; set; }

        /// <summary>
        /// Written as FieldCode; a value of ASK.Interface.AccessLevelNames marks a shared level.
        /// </summary>
        public int PrimaryKey { get; private set; }

        public bool ReadOnly { get; private set; }

        /// <summary>
        /// One set of value ranges for each codeplug field that a limited level limits.
        /// </summary>
        public List<FieldValueRangeRecSet> FieldValueRanges { get; } = new List<FieldValueRangeRecSet>();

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
            foreach (FieldValueRangeRecSet rangeSet in FieldValueRanges)
            {
                recordData += "\t\t<FieldValueRangeRecSet>\n";
                recordData += "\t\t\t<FieldID> " + rangeSet.FieldID + " </FieldID>\n";
                foreach (AccessFieldValueRange range in rangeSet)
                {
                    recordData += "\t\t\t<AccessFieldValueRange>\n";
                    recordData += "\t\t\t\t<Minimum> " + range.Minimum + " </Minimum>\n";
                    recordData += "\t\t\t\t<Maximum> " + range.Maximum + " </Maximum>\n";
                    recordData += "\t\t\t</AccessFieldValueRange>\n";
                }
                recordData += "\t\t</FieldValueRangeRecSet>\n";
            }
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

        #region Private methods

        private static uint? ReadRangeValue(XmlNode valueElement)
        {
            string value = valueElement.InnerText.Trim();
            if (value == string.Empty)
            {
                return null;
            }
            return uint.Parse(value);
        }

        #endregion
    }
}
