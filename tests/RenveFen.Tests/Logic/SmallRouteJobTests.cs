/*
 * Three xUnit tests drive ProvHeaderLogic routes against a fresh in-memory FakeRenveFenDbContext,
 * each seeded with its own provisional-tax rows and passed the once-off editor lock from
 * RouteJobTests.Editor("PH"), then read the rows back. Sorting by ID or estimation type turns the
 * results into fixed sequences that can be compared whole, so one assertion covers both the rows
 * that change and the rows that stay.
 */
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using Xunit;
using Company = RenveFen.Framework.Model.Entities.Company;
using ProvHeaderColValue = RenveFen.Framework.Model.Entities.ProvHeaderColValue;
using ProvHeaderValue = RenveFen.Framework.Model.Entities.ProvHeaderValue;

namespace RenveFen.Tests.Logic
{
    public class SmallRouteJobTests
    {
        // ProvHeader/UpdateUseInEstimate: only the header's value row of the given estimation type takes the flag,
        // and the once-off lock is released.
        [Fact]
        public async Task ProvUseInEstimateFlagsTheEstimationTypesRowOnly()
        {
            var db = new FakeRenveFenDbContext();
            // Header 4 is linked up to company 1 through period 3 and tax year 2, with UseRoyalty
            // set false on that company.
            db.Company.Add(new Company { CompanyID = 1, UseRoyalty = false });
            db.ProvTaxYear.Add(new ProvTaxYear { ProvTaxYearID = 2, CompanyID = 1 });
            db.ProvTaxPeriod.Add(new ProvTaxPeriod { ProvTaxPeriodID = 3, ProvTaxYearID = 2 });
            db.ProvHeader.Add(new ProvHeader { ProvHeaderID = 4, ProvTaxPeriodID = 3 });
            db.ProvHeaderValue.Add(new ProvHeaderValue { ProvHeaderValueID = 10, ProvHeaderID = 4, ProvEstimationTypeID = 1 });
            db.ProvHeaderValue.Add(new ProvHeaderValue { ProvHeaderValueID = 11, ProvHeaderID = 4, ProvEstimationTypeID = 2 });
            // Row 12 has estimation type 2 but belongs to header 5, so it fails only the header
            // filter; a route that matched on type alone would flag it too.
            db.ProvHeaderValue.Add(new ProvHeaderValue { ProvHeaderValueID = 12, ProvHeaderID = 5, ProvEstimationTypeID = 2 });

            await ProvHeaderLogic.UpdateUseInEstimate(db, 4, 2, true, RouteJobTests.Editor("PH"));

            // In ID order 10, 11, 12, only row 11 matches both header 4 and type 2, which gives
            // false, true, false.
            Assert.Equal(new[] { false, true, false }, db.ProvHeaderValue.OrderBy(x => x.ProvHeaderValueID).Select(x => x.UseInEstimate));
            Assert.Empty(db.Lock);
        }

        // ProvHeader/UpdateProvHeaderColValue with the royalty section: the column gets its missing royalty rows
        // (estimation types 1 to 3) and every royalty row takes the value; the column's unsectioned row keeps its own.
        [Fact]
        public async Task ProvColumnRoyaltyValueFillsTheThreeRoyaltyRowsOnly()
        {
            var db = new FakeRenveFenDbContext();
            db.ProvHeaderCol.Add(new ProvHeaderCol { ProvHeaderColID = 7, ProvHeaderID = 4 });
            // Rows 1 and 2 share column 7 and estimation type 1 and differ only by Section, so the
            // route has to match on Section to leave row 2 alone.
            db.ProvHeaderColValue.Add(new ProvHeaderColValue { ProvHeaderColValueID = 1, ProvHeaderColID = 7, ProvEstimationTypeID = 1, Section = "Royalty Tax", Value = 5m });
            db.ProvHeaderColValue.Add(new ProvHeaderColValue { ProvHeaderColValueID = 2, ProvHeaderColID = 7, ProvEstimationTypeID = 1, Section = null, Value = 6m });

            await ProvHeaderLogic.UpdateProvHeaderColValue(db, 7, 50m, "Royalty Tax", RouteJobTests.Editor("PH"));

            // Only type 1 had a royalty row, so types 2 and 3 must have been added; row 1 goes
            // from 5 to 50 and the two new rows start at 50.
            var royalty = db.ProvHeaderColValue.Where(x => x.Section == "Royalty Tax").OrderBy(x => x.ProvEstimationTypeID).ToList();
            Assert.Equal(new[] { 1, 2, 3 }, royalty.Select(x => x.ProvEstimationTypeID));
            Assert.All(royalty, x => Assert.Equal(50m, x.Value));
            // The unsectioned row still holds its seeded 6, not 50.
            Assert.Equal(6m, db.ProvHeaderColValue.Single(x => x.Section == null).Value);
        }

        // ProvHeader/DeleteProvHeaderCol: the column and its values go, the header's other columns are numbered 1..n
        // again, and the once-off lock is released.
        [Fact]
        public async Task ProvColumnDeleteRemovesItsValuesAndRenumbersTheRest()
        {
            var db = new FakeRenveFenDbContext();
            // Sequences 1, 2, 3; deleting column 7, which holds sequence 1, should move 8 and 9
            // down to 1 and 2.
            db.ProvHeaderCol.Add(new ProvHeaderCol { ProvHeaderColID = 7, ProvHeaderID = 4, Sequence = 1 });
            db.ProvHeaderCol.Add(new ProvHeaderCol { ProvHeaderColID = 8, ProvHeaderID = 4, Sequence = 2 });
            db.ProvHeaderCol.Add(new ProvHeaderCol { ProvHeaderColID = 9, ProvHeaderID = 4, Sequence = 3 });
            // Only column 7's value should go; column 8's value of 6 should remain.
            db.ProvHeaderColValue.Add(new ProvHeaderColValue { ProvHeaderColValueID = 1, ProvHeaderColID = 7, Value = 5m });
            db.ProvHeaderColValue.Add(new ProvHeaderColValue { ProvHeaderColValueID = 2, ProvHeaderColID = 8, Value = 6m });

            await ProvHeaderLogic.DeleteProvHeaderCol(db, 7, RouteJobTests.Editor("PH"));

            // AsEnumerable switches to LINQ to Objects, so the ordering and the tuple projection
            // run in memory.
            Assert.Equal(new[] { (8, 1), (9, 2) }, db.ProvHeaderCol.AsEnumerable().OrderBy(x => x.ProvHeaderColID).Select(x => (x.ProvHeaderColID, x.Sequence)));
            Assert.Equal(8, db.ProvHeaderColValue.Single().ProvHeaderColID);
            Assert.Empty(db.Lock);
        }
    }
}
