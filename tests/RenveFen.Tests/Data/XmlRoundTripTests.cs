/*
 * Checks that company groups written out as XML read back with the same field values, and that the
 * facility DTO carries the expected display-column attribute.
 */
using System.Reflection;
using System.Xml.Linq;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Utilities;
using Xunit;

namespace RenveFen.Tests.Data
{
    public class XmlRoundTripTests
    {
        // Job 19 (company groups): the server sends groups as XML, the client reads them back into the same objects.
        [Fact]
        public void GroupListWrittenAsXmlReadsBackTheSameFields()
        {
            var groups = new XmlList<Group>("groups");
            // The first group sets every field checked below, and its "&" must be escaped and
            // unescaped in XML; the second leaves them at their defaults.
            groups.Add(new Group { ID = 4, Name = "Mining & Co", IsCBCGroup = true, StartingRate = 27.5m, SortMode = GroupSortMode.ByMineNumber, DesignatedEntityCompanyID = 9 });
            groups.Add(new Group { ID = 5, Name = "Retail" });
            var xml = groups.ToXML().ToString();

            var read = new XmlList<Group>("groups");
            // The XPath assumes the root element is named "groups", the name the written list was
            // created with.
            read.AssignFromXML(new XPathDocument(new System.IO.StringReader(xml)).CreateNavigator().Select("/groups/*"));

            Assert.True(read.IsPopulated);
            Assert.Equal(2, read.Count);
            var first = read[0];
            // Comparing two object arrays checks all six fields in one assertion, each by Equals,
            // so 27.5m must read back as a decimal.
            Assert.Equal(new object[] { 4, "Mining & Co", true, 27.5m, GroupSortMode.ByMineNumber, (int?)9 },
                         new object[] { first.ID, first.Name, first.IsCBCGroup, first.StartingRate, first.SortMode, first.DesignatedEntityCompanyID });
            Assert.Null(read[1].DesignatedEntityCompanyID);
        }

        // CarbonX facilities: the DTO names the columns a facility list shows, its name first.
        [Fact]
        public void FacilityListShowsTheNameColumn()
        {
            var attribute = typeof(FacilityDto).GetCustomAttribute<DisplayColumnsAttribute>();

            // Array equality is positional, so this also checks that Name comes first.
            Assert.Equal(new[] { "Name", "FacilityCommissioningDate", "ValidFrom" }, attribute.ColumnNames);
            Assert.Null(attribute.DisplayLabel);
        }
    }
}
