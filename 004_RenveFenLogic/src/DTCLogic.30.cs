using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
	public static partial class DTCLogic
	{
		public static async Task<string> GetAdjustmentXML(IRenveFenDbContext db, int calcHeaderID, long itemID, bool inFC, DTCOBAdjustType adjustmentType, decimal openingCA, decimal openingTB, LockInfo lockInfo, string[] roles)
		{
			var (dtObject, dtDetail) = await CreateAdjustmentXML(db, calcHeaderID, itemID, inFC, adjustmentType, openingCA, openingTB, lockInfo, roles);
			// Both grids are wrapped in one "u" root and written without indentation, so the
			// client receives a single compact XML string.
			return new XmlList("u") { dtObject, dtDetail }.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
		}
		public static async Task<string> GetDTMappingXML(IRenveFenDbContext db, int taxPeriodID, LockInfo lockInfo, string[] roles)
		{
			var (dtMapping, dtMappingDetail) = await CreateDTMappingXML(db, taxPeriodID, lockInfo, roles);
			return new XmlList("u") { dtMapping, dtMappingDetail }.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
		}
		public static async Task<string> GetDTOBXML(IRenveFenDbContext db, int taxPeriodID, bool showFC, LockInfo lockInfo, string[] roles)
		{
			var (DTOB, DTOBDetail) = await CreateDTOBXML(db, taxPeriodID, showFC, lockInfo, roles);
			return new XmlList("u") { DTOB, DTOBDetail }.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
		}
		public static async Task<string> GetDTViewOBXML(IRenveFenDbContext db, int taxPeriodID, bool showFC, LockInfo lockInfo, string[] roles)
		{
			var (DTOB, DTOBDetail) = await CreateDTViewOBXML(db, taxPeriodID, showFC, lockInfo, roles);
			return new XmlList("u") { DTOB, DTOBDetail }.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
		}
#if NOT_YET_COMPILING // CreateDTXML (the DTC grid) exists under no name: DTCLogic.4.cs's copy only wraps a 5-argument GetDTXML declared nowhere (another model: db.CalculationHeader, LockInfo.TaxPeriodID, GridResult.Data); TRDTCLogic.3.cs's is another model's mining-income grid, and the DTOB/ViewOB/status/rate/split/adjustment builders give other grids. It is not written: the client DTCControl needs a DTCCalcOptions (FirstCalculation, NewJNMethodValid) that no server code fills, per-cell DTFCAInfo that no server code makes, and opening/movement/closing/journal columns whose layout nothing in the repo gives
		public static async Task<string> GetDTXML(IRenveFenDbContext db, int taxPeriodId, bool forceRecalculate, bool showFunctionalCurrency, LockInfo lockInfo, string[] roles)
		{
			// Without forceRecalculate the grid shows whatever was last stored, which may predate
			// edits made since the last calculation.
			if (forceRecalculate)
			{
				// The calculation is keyed by calc header, so the header for the period is looked
				// up first; the journal step below is keyed by the tax period itself.
				var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodId);
				// DTC is recalculated before the journals for this period, so the journal
				// calculation runs on the freshly calculated figures rather than on the previous
				// results.
				await CalculationLogic.CalculateDTC(db, calcHeader.Id, lockInfo);
                await CalculationLogic.CalculateJournal(db, taxPeriodId, lockInfo);
            }
			var (dtDT, dtDetail) = await CreateDTXML(db, taxPeriodId, showFunctionalCurrency, lockInfo, roles);

            return new XmlList("u") { dtDT, dtDetail }.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
		}
#endif

		/// <summary>
		/// Unlike the other grid methods, this one returns the built list as is, with no "u"
		/// wrapper, and takes no lock or role information.
		/// </summary>
		public static async Task<string> GetLinkXML(IRenveFenDbContext db, int calcHeaderId, int calculationGroupId)
		{
			var xmlList = await CreateLinkXML(db, calcHeaderId, calculationGroupId);
			return xmlList.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
		}
#if NOT_YET_COMPILING // CreateAdjustmentHistoryXML exists nowhere
		public static async Task<string> GetAdjustmentHistoryXML(IRenveFenDbContext db, int calcHeaderID, long itemID, bool currentYear, decimal rate, LockInfo lockInfo, string[] roles)
		{
			var (dtHistory, dtDetail) = await CreateAdjustmentHistoryXML(db, calcHeaderID, itemID, currentYear, rate, lockInfo, roles);
					return new XmlList("u") { dtHistory, dtDetail }.ToXML().ToString(System.Xml.Linq.SaveOptions.DisableFormatting);
		}
#endif
	}
}
