using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// Helper methods to support removing related entities in a join table
    /// </summary>
    public static partial class ModifyHelper
    {
        /// <summary>
        /// Remove all CTLItems related to the specified company.
        /// Use this to clear out ctl item rows before removing a company.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="companyId"> companyId</param>
        public static void DeleteCTLItemsByCompany(this IRenveFenDbContext db, int companyId)
        {
            // CTL items carry no company column, so the company is reached through their
            // CTLHeader; items whose header belongs to another company are not selected.
            var qRemove = from itli in db.CTLItem
                          join itlh in db.CTLHeader on itli.CTLHeaderID equals itlh.CTLHeaderID
                          where itlh.CompanyID == companyId
                          select itli;
            // The query is deferred until enumerated, so it selects whatever rows match at that
            // point, not when it was built.
            db.RemoveRange(qRemove, db.CTLItem);
        }

        /// <summary>
        /// Remove all CalcReviewComments for the specified company. 
        /// Use this pre to re-processing calculations.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="companyId"> companyId</param>
        public static void DeleteCalcReviewCommentsByCompany(this IRenveFenDbContext db, int companyId)
        {
            // Review comments are matched by tax period, not by company, so an inner join through
            // CalcHeader is needed. A comment whose TaxPeriodId has no CalcHeader for this company
            // is kept.
            var qRemove = from crc in db.CalcReviewComment
                          join tch in db.CalcHeader on crc.TaxPeriodId equals tch.TaxPeriodId
                          where tch.CompanyId == companyId
                          select crc;
            db.RemoveRange(qRemove, db.CalcReviewComment);
        }

        /// <summary>
        /// Remove all CalcComments for the specified company. 
        /// Use this pre to re-processing calculations.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="companyId"> companyId</param>
        public static void DeleteCalcCommentsByCompany(this IRenveFenDbContext db, int companyId)
        {
            // Same tax-period join as review comments: only periods with a CalcHeader of this
            // company are matched, and shared periods can repeat a row.
            var qRemove = from cc in db.CalcComment
                          join tch in db.CalcHeader on cc.TaxPeriodId equals tch.TaxPeriodId
                          where tch.CompanyId == companyId
                          select cc;
            db.RemoveRange(qRemove, db.CalcComment);
        }

        /// <summary>
        /// Remove all CalcDocumentItems for the specified company. 
        /// Use this pre to re-processing calculations.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="companyId"> companyId</param>
        public static void DeleteCalcDocumentItemsByCompany(this IRenveFenDbContext db, int companyId)
        {
            // Items are matched by their own TaxPeriodId, not through their CalcDocument.
            var qRemove = from cdi in db.CalcDocumentItem
                          join tch in db.CalcHeader on cdi.TaxPeriodId equals tch.TaxPeriodId
                          where tch.CompanyId == companyId
                          select cdi;
            db.RemoveRange(qRemove, db.CalcDocumentItem);
        }

        /// <summary>
        /// Remove all CalcDocuments for the specified company. 
        /// Use this pre to re-processing calculations.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="companyId"> companyId</param>
        public static void DeleteCalcDocumentsByCompany(this IRenveFenDbContext db, int companyId)
        {
            // Documents are matched through CalcHeader by tax period, as the other calculation
            // tables are.
            var qRemove = from cd in db.CalcDocument
                          join tch in db.CalcHeader on cd.TaxPeriodId equals tch.TaxPeriodId
                          where tch.CompanyId == companyId
                          select cd;
            db.RemoveRange(qRemove, db.CalcDocument);
        }
    }
}
