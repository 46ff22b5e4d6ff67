using System;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Custom;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Logic.Helpers;
#nullable enable
namespace RenveFen.Logic
{
	public static partial class CalculationLogic
	{
		#region Get Designated Entity CTC
		public async static Task<string> GetAllReviewCommentXML(IRenveFenDbContext db, int taxPeriodID, string[] roles)
		{
			(var refRowdata, var gridResult) = await CreateAllReviewCommentXML(db, taxPeriodID, roles);

			// The root element is named "u", with the reference row data added before the grid
			// result, so consumers reading the package see them in that order.
			XmlList reviewcomments = new XmlList("u");
			reviewcomments.Add(refRowdata);
			reviewcomments.Add(gridResult);

			// Formatting is disabled so the package stays compact, with no indentation or line
			// breaks added between elements.
			string strToReturn = reviewcomments.ToXML().ToString(SaveOptions.DisableFormatting);

			return strToReturn;
		}

#if NOT_YET_COMPILING // the two designated-entity members wait on GetCTCDesignatedEntityData (CalculationLogic.GetCTCDesignatedEntityData.cs, another model: Company.IsActive, DesignatedEntityCalcAssessableLossIncomeCategoryData.IncomeCategoryId...) and GetCTCDesignatedEntityAssessableLossLimitationData / AssessableLossLimitationCalculator (CalculationLogic.ReviewCommentsAndCombinedCtcValues.cs, Helpers/AssessableLossLimitationCalculator.cs, listed out)
		/// <summary>
		/// Only the calculated figures are returned; the designated entity source data loaded
		/// alongside them is discarded.
		/// </summary>
		public async static Task<AssessableLossLimitationCalculator.AssessableLossLimitationCompanyData> GetCTCDesignatedEntityAssessableLossLimitationDataStandalone(IRenveFenDbContext db, int taxPeriodId, LockInfo lockInfo)
		{
			(_, var assessableLossData) = await GetCTCDesignatedEntityAssessableLossLimitationDataStandaloneWithSourceData(db, taxPeriodId, lockInfo);

			return assessableLossData;
		}

		/// <summary>
		/// Returns the loaded designated entity data together with the figures calculated from it,
		/// so callers can show both.
		/// </summary>
		public async static Task<Tuple<CTCDesignatedEntityData, AssessableLossLimitationCalculator.AssessableLossLimitationCompanyData>> GetCTCDesignatedEntityAssessableLossLimitationDataStandaloneWithSourceData(IRenveFenDbContext db, int taxPeriodId, LockInfo lockInfo)
		{
			// Both caches are created fresh with a null second argument, so no cached items are
			// shared between calls.
			CTCDesignatedEntityData designatedEntityData = await GetCTCDesignatedEntityData(db, taxPeriodId, lockInfo);

			return new Tuple<CTCDesignatedEntityData, AssessableLossLimitationCalculator.AssessableLossLimitationCompanyData>(
				designatedEntityData,
				GetCTCDesignatedEntityAssessableLossLimitationData(
					designatedEntityData.TargetCalcHeader.Id,
					designatedEntityData.TargetRtcHeaderId,
					designatedEntityData.AssessableLossIncomeCategoryData,
					new CalcItemCache<CTCItem>(db, null),
					new CalcItemCache<RTCItem>(db, null)));
		}
#endif
		#endregion
	}
}
