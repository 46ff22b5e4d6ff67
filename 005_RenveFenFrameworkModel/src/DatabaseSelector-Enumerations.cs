/*
 * Reads DD_Enumerations rows through extension methods on an IRenveFenDbContext. The list query
 * returns untracked records, optionally narrowed to one customer; the single lookup returns an
 * entity tracked by the context.
 */
using DevExpress.Docs;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Transactions;
using System.Linq;
using RenveFen.Tracer;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
{
	public static partial class DatabaseSelector
    {
		#region Selecting/Tracking records from [DD_Enumerations]

        public static List<DDEnumeration> SelectDDEnumerations(this IRenveFenDbContext db, string customername = null)
        {
            string queryString = DDEnumeration_SELECT_ALL;
            if (customername != null)
            {
                // The appended text starts with "and", so DDEnumeration_SELECT_ALL must already
                // end in a WHERE condition.
                queryString += " and [CustomerName] = @customerName";
                return db.Database.SqlQuery<DDEnumeration>(queryString, new SqlParameter("@customerName", customername)).ToList();
            }

            return db.Database.SqlQuery<DDEnumeration>(queryString).ToList();
        }

		public static DDEnumeration TrackDDEnumeration(this IRenveFenDbContext db, string customerName, string Name)
        {
            // SingleOrDefault throws if more than one row matches. When none match, the caller
            // gets a new, empty DDEnumeration instead of null.
            return (db.DDEnumeration.SqlQuery(DDENUMERATION_SELECT, customerName, Name)).SingleOrDefault() ?? new DDEnumeration();
        }
		#endregion
    }
}
