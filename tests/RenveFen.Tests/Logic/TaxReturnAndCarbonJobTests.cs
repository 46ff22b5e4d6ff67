using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using RenveFen.Data;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using RenveFen.Logic.CarbonX;
using Xunit;

namespace RenveFen.Tests.Logic
{
    public class TaxReturnAndCarbonJobTests
    {
        // Job 55 (tax return DT mapping, TRDTC/MapItems): under the dialog's screen lock, each chosen TR CT item is mapped to the chosen TR DT item at 100%, and the route saves the mappings itself.
        [Fact]
        public async Task TrDtMappingMapsEachChosenCtItemToTheDtItemInFull()
        {
            var db = new FakeRenveFenDbContext();
            var li = await SaveJobTests.HeldScreenLock(db, "TR");
            var saves = SaveJobTests.SavesOnceChanged(db, () => db.TRDTCMapping.Count() == 2);

            await TRDTCLogic.MapItems(db, 8, 5, new List<MapInfo> { new MapInfo { ID = 11 }, new MapInfo { ID = 12 } }, li);

            Assert.Equal(new[] { "5>11 100/100", "5>12 100/100" },
                db.TRDTCMapping.OrderBy(m => m.TRCTCItemID).Select(m => $"{m.TRDTCItemID}>{m.TRCTCItemID} {m.Percentages1:0}/{m.Percentages2:0}"));
            Assert.True(saves() > 0);
        }

        // Job 56 (CarbonX manager, CarbonXYear/DeleteItem -> TaxYearService.DeleteItemAsync): a year whose company years hold periods is refused; another is deleted with its company and device year rows.
        [Fact]
        public async Task CarbonTaxYearWithPeriodsIsKeptAndOneWithoutIsDeletedWithItsRows()
        {
            var db = new FakeRenveFenDbContext();
            var withPeriods = new carbonx_CompanyYear { Id = 1, YearId = 1, carbonx_Period = new List<carbonx_Period> { new carbonx_Period { Id = 1 } } };
            var empty = new carbonx_CompanyYear { Id = 2, YearId = 2, carbonx_Period = new List<carbonx_Period>() };
            var values = new carbonx_DeviceYearValues { Id = 3, YearId = 2 };
            db.carbonx_CompanyYear.Add(withPeriods);
            db.carbonx_CompanyYear.Add(empty);
            db.carbonx_DeviceYearValues.Add(values);
            db.carbonx_Year.Add(new carbonx_Year { Id = 1, carbonx_CompanyYear = new List<carbonx_CompanyYear> { withPeriods }, carbonx_DeviceYearValues = new List<carbonx_DeviceYearValues>() });
            db.carbonx_Year.Add(new carbonx_Year { Id = 2, carbonx_CompanyYear = new List<carbonx_CompanyYear> { empty }, carbonx_DeviceYearValues = new List<carbonx_DeviceYearValues> { values } });
            var years = new TaxYearService(db, null, null);

            Assert.Equal(DeleteObjectResult.ForeignKeyConstraint, await years.DeleteItemAsync(new YearDto { Id = 1 }));
            Assert.Equal(DeleteObjectResult.Deleted, await years.DeleteItemAsync(new YearDto { Id = 2 }));

            Assert.Equal(1, db.carbonx_Year.Single().Id);
            Assert.Same(withPeriods, db.carbonx_CompanyYear.Single());
            Assert.Empty(db.carbonx_DeviceYearValues);
        }

        // Job 56 (CarbonX manager, CarbonXYear/AddOrUpdateItem -> TaxYearService.AddOrUpdateItemsAsync): a new year that encloses a stored year of the same data provider overlaps it and is refused.
        [Fact]
        public async Task CarbonTaxYearEnclosingAStoredYearIsRefused()
        {
            var db = new FakeRenveFenDbContext();
            db.carbonx_Year.Add(new carbonx_Year { Id = 1, DataProviderId = 4, Description = "2024", StartDate = new DateTime(2024, 3, 1), EndDate = new DateTime(2024, 9, 30) });
            var mapper = new MapperConfiguration(c => c.AddProfile<CarbonXMappingProfile>()).CreateMapper();
            var years = new TaxYearService(db, mapper, new DeviceService(db, mapper));

            await Assert.ThrowsAsync<ArgumentException>(() => years.AddOrUpdateItemsAsync(new[] { new YearDto { DataProviderId = 4, StartDate = new DateTime(2024, 1, 1) } }, false));

            Assert.Equal(1, db.carbonx_Year.Single().Id);
        }

        // Job 56 (CarbonX manager, CarbonXYear/AddOrUpdateItem): a device reference key edited in the year editor is saved on the year's stored device row; no row is put in its place.
        [Fact]
        public async Task CarbonTaxYearSaveKeepsTheEditedDeviceKeyOnItsStoredRow()
        {
            var db = new FakeRenveFenDbContext();
            var values = new carbonx_DeviceYearValues { Id = 3, YearId = 1, DeviceId = 5, ReferenceTableNCVKey = "7" };
            var year = new carbonx_Year { Id = 1, DataProviderId = 4, Description = "2024", StartDate = new DateTime(2024, 1, 1), EndDate = new DateTime(2024, 12, 31), carbonx_DeviceYearValues = new List<carbonx_DeviceYearValues> { values } };
            db.carbonx_DeviceYearValues.Add(values);
            db.carbonx_Year.Add(year);
            var mapper = new MapperConfiguration(c => c.AddProfile<CarbonXMappingProfile>()).CreateMapper();
            var years = new TaxYearService(db, mapper, new DeviceService(db, mapper));
            var edited = new YearDto { Id = 1, DataProviderId = 4, StartDate = new DateTime(2024, 1, 1) };
            edited.DeviceYearValues.Add(new DeviceYearValuesDto { Id = 3, YearId = 1, DeviceId = 5, ReferenceTableNCVKey = "8" });

            await years.AddOrUpdateItemsAsync(new[] { edited }, false);

            Assert.Same(values, year.carbonx_DeviceYearValues.Single());
            Assert.Equal("8", values.ReferenceTableNCVKey);
        }
    }
}
