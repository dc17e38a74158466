/*
 * Checks that an AccessRecord keeps the value ranges of its codeplug fields, first when
 * ToXMLString's output is read back through the AccessRecord constructor, then when
 * SecurityDocument saves an edited system key permission and reloads the access levels from the
 * database. Both tests build the same ranges with LimitedRecord and check them with AssertRanges.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ASK.Core;
using AzMan.EntityModel;
using Xunit;

namespace ASKAdminLib.Tests
{
    /// <summary>
    /// An access record with the value ranges of its codeplug fields, in its XML and saved with its key.
    /// </summary>
    public class AccessRecordTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so azman.db is deleted before every test;
        /// File.Delete does nothing when the file is absent.
        /// </summary>
        public AccessRecordTests()
        {
            File.Delete("azman.db");
        }

        private static AccessRecord ReadRecord(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return new AccessRecord(doc.DocumentElement, false);
        }

        /// <summary>
        /// Field 5 gets a closed range, one reaching the largest uint, and one with no bounds set;
        /// field 7 gets a set with no ranges. AssertRanges therefore covers null bounds, the top of
        /// the range and an empty set.
        /// </summary>
        private static AccessRecord LimitedRecord(string name)
        {
            AccessRecord rec = ReadRecord("<Record><AccessName>" + name + "</AccessName><FieldCode>2</FieldCode></Record>");
            FieldValueRangeRecSet unitIds = new FieldValueRangeRecSet(5);
            unitIds.Add(new AccessFieldValueRange { Minimum = 0, Maximum = 20 });
            unitIds.Add(new AccessFieldValueRange { Minimum = 30, Maximum = 0xFFFFFFFF });
            unitIds.Add(new AccessFieldValueRange());
            rec.FieldValueRanges.Add(unitIds);
            rec.FieldValueRanges.Add(new FieldValueRangeRecSet(7));
            return rec;
        }

        private static void AssertRanges(AccessRecord rec)
        {
            Assert.Equal(new ushort[] { 5, 7 }, rec.FieldValueRanges.Select(s => s.FieldID));
            FieldValueRangeRecSet unitIds = rec.FieldValueRanges[0];
            Assert.Equal(new uint?[] { 0, 30, null }, unitIds.Select(r => r.Minimum));
            Assert.Equal(new uint?[] { 20, 0xFFFFFFFF, null }, unitIds.Select(r => r.Maximum));
            Assert.All(unitIds, r => Assert.Equal(5, r.FieldID));
            Assert.Empty(rec.FieldValueRanges[1]);
        }

        [Fact]
        public void ToXMLString_ReadsBackWithTheFieldRanges()
        {
            AccessRecord rec = ReadRecord(LimitedRecord("Level").ToXMLString());

            Assert.Equal("Level", rec.Name);
            Assert.Equal(2, rec.PrimaryKey);
            AssertRanges(rec);
        }

        [Fact]
        public void UpdateSystemKeyPermissionToDB_SavesTheEditedLevelWithItsRanges()
        {
            SecurityDocument.LoadAccessLevelsFromDB();
            AccessRecord rec = ReadRecord("<Record><AccessName>1A2_0000_Access Level</AccessName><FieldCode>2</FieldCode></Record>");
            AzSystemKeyPermission key = SecurityDocument.AddSystemKeyPermissionToDB("1A2_0000", 0x1A2, 0, rec, true, null, 0, "0000");

            // The access-level editor hands back the key's record with the ranges of its checked fields.
            AccessRecord edited = SecurityDocument.GetAccessRecord(rec.Name);
            edited.FieldValueRanges.AddRange(LimitedRecord(rec.Name).FieldValueRanges);
            SecurityDocument.UpdateSystemKeyPermissionToDB(key, "1A2_0000", edited, true, null);

            AssertRanges(SecurityDocument.GetAccessRecord(rec.Name));
            // The same check runs again after LoadAccessLevelsFromDB, so it must also hold for the
            // record that the reload gives.
            SecurityDocument.LoadAccessLevelsFromDB();
            AssertRanges(SecurityDocument.GetAccessRecord(rec.Name));
        }
    }
}
