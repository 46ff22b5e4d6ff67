/*
 * Helpers for building calculation overview data. GetOverviewData returns an already completed
 * task whose result is null. The private extensions turn state-history and user lists into
 * dictionaries keyed by the requested names or ids, keeping the first match in enumeration order.
 * FormatForDisplay renders a user with a change date.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data.Entity;
using System.Threading.Tasks;

using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data.DTO;
using RenveFen.Data.Extensions;
using System.Data.Entity.Core.EntityClient;
using System.Xml.Linq;
using System.Xml.Xsl;
using System.Web.UI.WebControls;
using RenveFen.Utilities;
using System.Web;
using RenveFen.Data;
using RenveFen.Data.Grid;
using System.Web.WebSockets;
using RenveFen.Utilities.Extensions;
using Serilog;
using System.Data.Entity.Migrations;
using System.Transactions;
using System.Xml.Schema;
using Serilog.Events;
using User = RenveFen.Framework.Model.Entities.User;

namespace RenveFen.Logic.Calculations.Global
{
	public static partial class GlobalLogic
	{
        /// <param name="db">Db Context</param>
        /// <param name="currentUserId"></param>
        /// <returns></returns>
        public static Task<List<OverviewDataDto>> GetOverviewData(IRenveFenDbContext db, int currentUserId)
        {
            // Completes synchronously and yields null rather than an empty list.
            return Task.FromResult<List<OverviewDataDto>>(null);
        }

        /// <summary>
        /// Format User object to a string for display selected changeDateTime
        /// </summary>
        /// <param name="user"></param>
        /// <param name="changeDateTime"></param>
        /// <returns></returns>
        static string FormatForDisplay(this User user, DateTime changeDateTime)
        {
            var result = string.Empty;
            // A null user or a negative UserID gives an empty string, so the -1 placeholder that
            // GetUsersByIds maps to EmptyUser displays as nothing.
            if (user != null && user.UserID > -1)
            {
                // The date shows as a two-digit day, abbreviated month name and four-digit year;
                // with no format provider the month name follows the current culture.
                result = string.Format("{0} {1} ({2:dd MMM yyyy})", user.FirstName, user.LastName, changeDateTime);
            }
            return result;
        }
        /// <summary>
        /// Distinct historyStateNames and gets their first CalculationStateHistory object.
        /// </summary>
        /// <param name="calulationStateHistory"></param>
        /// <param name="stateNames"></param>
        /// <returns>Distinct historyStateNames with their first CalculationStateHistory object</returns>
        static Dictionary<string, CalculationStateHistory> GetFirstStateHistoryByStateNames(this IEnumerable<CalculationStateHistory> calulationStateHistory, IEnumerable<string> stateNames)
        {
            // Duplicate names are collapsed so each needs only one match, and the list shrinks as
            // names are found.
            var remainingStateNames = stateNames.Distinct().ToList();
            var result = new Dictionary<string, CalculationStateHistory>();
            foreach (var stateHistory in calulationStateHistory)
            {
                // Remove succeeds only the first time a name is met. For history A(Draft),
                // B(Draft), C(Approved) and names Draft, Approved, the result is Draft→A and
                // Approved→C, and the loop stops after C.
                if (remainingStateNames.Remove(stateHistory.NewState.StateName))
                {
                    result.Add(stateHistory.NewState.StateName, stateHistory);
                    if (remainingStateNames.Count == 0)
                    {
                        break;
                    }
                }
            }
            // Unmatched names map to the shared EmptyCalculationStateHistory, so every requested
            // name becomes a key.
            foreach (var stateName in remainingStateNames)
            {
                result.Add(stateName, EmptyCalculationStateHistory);
            }
            return result;
        }

        static Dictionary<int, User> GetUsersByIds(this List<User> users, IEnumerable<int> userIds)
        {
            var remainingUserIds = userIds.Distinct().ToList();
            // Seeding -1 lets lookups for the placeholder id always succeed.
            var result = new Dictionary<int, User> { { -1, EmptyUser } };
            foreach (var user in users)
            {
                if (remainingUserIds.Remove(user.UserID))
                {
                    result.Add(user.UserID, user);
                    if (remainingUserIds.Count == 0)
                    {
                        break;
                    }
                }
            }

            // Ids with no matching user are not added, so indexing the result with one throws
            // KeyNotFoundException.
            return result;
        }
    }
}
