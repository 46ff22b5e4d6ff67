/*
 * Creates a TRRTC header for a tax-return year and fills it with zero-valued calculation rows. The
 * public overload loads the tracked year and throws if it is missing. It then gathers display data
 * and writes a log event. Finally it hands off to the private overload, passing the company
 * category's TypeVersion as the calculation group, "API" as the item title and zero as the item
 * count. The private overload saves the header, then, for each requested item, finds or creates a
 * named calculation item and adds one row without a category plus one row per company income
 * category. Each overload logs entry and exit around its work, timed by its own stopwatch, in a
 * try/finally.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Web.UI;

using System.Data.Entity;
using System.Threading.Tasks;

using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model;
using RenveFen.Utilities;
using RenveFen.Data;
using System.Data;

using RenveFen.Tracer.Serilog.Adapters;
using TRRTCHeader = RenveFen.Framework.Model.Entities.TRRTCHeader;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;

namespace RenveFen.Logic
{
    public static partial class TRRTCLogic
    {
        /// <summary>
        /// Static logger for the class, set once when the type is initialised.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(TRRTCLogic));

        /// <summary>
        /// Returns a new GridResult built from the caller's user ID and roles, after the header has
        /// been created and saved.
        /// </summary>
        internal static async Task<GridResult> CreateRTCXML(IRenveFenDbContext db, int trYearID, LockInfo lockInfo, string[] roles)
        {
            var sw = Stopwatch.StartNew();
            LogParameters("Enter", sw, new[] { "db", "trYearID", "lockInfo", "roles" }, new object[] { db, trYearID, lockInfo, roles });

            try
            {
                log.Info("Using Linq");

                var trYear = DatabaseSelector.TrackTr(db, trYearID);

                // A missing year stops the call before anything is written, and the finally block
                // still logs the exit.
                if (trYear == null)
                {
                    throw new Exception("TRyear = Null");
                }

                var trRTCCalcGroups = await db.CalculationGroup.Where(g => g.GroupType == (int)CalculationGroupType.TRRTC).ToListAsync();
                var companyIncomeCategories = trYear.Company.CompanyIncomeCategory.ToList();

                var thisCompany = trYear.Company;

                var typeName = thisCompany.CompanyCat.TaxReturnName;

                trYear.SetTaxYears(out int currentYear, out int previousYear, out int yearBeforePreviousYear);

                var timestampKey = CreateNewTimestampKeyRTC(db, trYear.TransactionID);

                var title = GetDisplayText(trYear, typeName);

                TaxReturnClassName taxReturnClassName = TaxReturnClass.GetForType<TRRTCHeader>();

                LogLogic.CreateLogEvent("New TR Created via API/XML: '{0}'", 0, title);

                var gridResult = new GridResult(lockInfo.UserID, roles);

                // With itemCount 0 the private overload's loop never runs, so this call creates
                // only the header.
                await CreateRTCXML(db, calculationGroupID: trYear.Company.CompanyCat.TypeVersion, lockInfo: lockInfo, trYearID: trYearID, itemTitle: "API", itemCount: 0);

                return gridResult;
            }
            finally
            {
                LogParameters("Exit", sw, new[] { "db", "trYearID", "lockInfo", "roles" }, new object[] { db, trYearID, lockInfo, roles });
            }
        }

        private async static Task CreateRTCXML(
            IRenveFenDbContext db
            , int calculationGroupID
            , LockInfo lockInfo
            , int trYearID
            , string itemTitle, int itemCount
            )
        {
            var sw = Stopwatch.StartNew();
            LogParameters("Enter", sw, new[] { "db", "calculationGroupID", "lockInfo", "trYearID", "itemTitle", "itemCount" }, new object[] { db, calculationGroupID, lockInfo, trYearID, itemTitle, itemCount });

            try
            {
                var trrtc = new TRRTCHeader()
                {
                    DateCreated = DateTime.Now,
                    CreatedByUserID = lockInfo.UserID,

                    DateModified = DateTime.Now,
                    ModifiedByUserID = lockInfo.UserID,

                    TransactionID = trYearID
                };

                RenveFenObjectCreator.CreateTRRTC(db, trrtc);
                RenveFenObjectCreator.DoOtherTRRTCstuff(db, trrtc);

                db.TRRTCHeader.Add(trrtc);

                // The header is saved before the loop because every item row copies
                // trrtc.TRRTCHeaderID.
                await db.SaveChangesAsync();

                var thisCompany = DatabaseSelector.TrackTr(db, trYearID).Company;
                var companyIncomeCategories = thisCompany.CompanyIncomeCategory.OrderBy(x => x.CompanyIncomeCategoryID).ToList();
                // This list is loaded once, and the name lookups below search it in memory. Items
                // created in the loop are not added to it, and each pass builds a different name,
                // so no later pass looks for them.
                var calculationItems = db.CalculationItem.Where(ci => ci.CalculationGroupID == calculationGroupID).ToList();

                int i = 0;
                while (i < itemCount)
                {
                    // Names are 1-based. With itemTitle "API" and itemCount 2, the passes look for
                    // "API 1" and then "API 2".
                    var newName = itemTitle + " " + (i + 1);

                    // If several items in the group share the name, the first one in the list is
                    // reused.
                    var newItem = calculationItems.FirstOrDefault(ci => ci.DisplayText == newName);

                    if (newItem == null)
                    {
                        newItem = new CalculationItem();
                        newItem.CalculationGroupID = calculationGroupID;
                        newItem.DisplayText = newName;
                        // Sequence starts at 100000 and rises with i, so items created on the
                        // first two passes get 100000 and 100001.
                        newItem.Sequence = 100000 + i;
                        newItem.ForTemplate = false;
                        newItem.CreatedByUserID = lockInfo.UserID;
                        newItem.DateCreated = DateTime.Now;
                        newItem.ModifiedByUserID = lockInfo.UserID;
                        newItem.DateModified = newItem.DateCreated;

                        db.CalculationItem.Add(newItem);

                        // Saved at once so that newItem.CalculationItemID can be copied into the
                        // rows below.
                        db.SaveChanges();
                    }

                    // This row has no CompanyIncomeCategoryID. The loop below adds one more per
                    // category, in ascending category ID order. For 2 items and 3 categories that
                    // makes 2 × (1 + 3) = 8 rows.
                    var fields = new TRRTCItem();
                    fields.CalculationGroupID = calculationGroupID;
                    fields.CalculationItemID = newItem.CalculationItemID;
                    fields.NewCalculationValue = 0;
                    fields.CreatedByUserID = lockInfo.UserID;
                    fields.DateCreated = DateTime.Now;
                    fields.ModifiedByUserID = lockInfo.UserID;
                    fields.DateModified = fields.DateCreated;
                    fields.TRRTCHeaderID = trrtc.TRRTCHeaderID;

                    db.TRRTCItem.Add(fields);

                    db.SaveChanges();

                    foreach (var companyIncomeCategory in companyIncomeCategories)
                    {
                        var categoryFields = new TRRTCItem();
                        categoryFields.CalculationGroupID = calculationGroupID;
                        categoryFields.CalculationItemID = newItem.CalculationItemID;
                        categoryFields.CompanyIncomeCategoryID = companyIncomeCategory.CompanyIncomeCategoryID;
                        categoryFields.NewCalculationValue = 0;
                        categoryFields.CreatedByUserID = lockInfo.UserID;
                        categoryFields.DateCreated = DateTime.Now;
                        categoryFields.ModifiedByUserID = lockInfo.UserID;
                        categoryFields.DateModified = categoryFields.DateCreated;
                        categoryFields.TRRTCHeaderID = trrtc.TRRTCHeaderID;

                        db.TRRTCItem.Add(categoryFields);

                        db.SaveChanges();
                    }

                    i++;
                }
            }
            finally
            {
                // Runs on both success and exception, so a failure after the entry log still
                // produces an exit log with the elapsed stopwatch.
                LogParameters("Exit", sw, new[] { "db", "calculationGroupID", "lockInfo", "trYearID", "itemTitle", "itemCount" }, new object[] { db, calculationGroupID, lockInfo, trYearID, itemTitle, itemCount });
            }
        }
    }
}
