using AutoMapper;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Web.Security;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Enumerations;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Logic.Licencing;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using User = RenveFen.Framework.Model.Entities.User;
using CICRate = RenveFen.Framework.Model.Entities.CICRate;

namespace RenveFen.Logic
{
	/// <summary>
	/// Handles any logic pertinent to the "Manager" parts of the
	/// software, inclusive of Users, Activities, Users Groups, etc...
	/// </summary>
	public static partial class ManagerLogic
	{
		private static LoggerAdapter tracer = LogManagerAdapter.GetLogger(typeof(ManagerLogic));

		public async static Task<GridResult> CreateUserXML(IRenveFenDbContext db, int requestingUserID)
		{
			if (tracer.IsTraceEnabled())
			{
				tracer.TraceEnter(new Tuple<string, string>("traceLevel", "2"));
			}
			try
			{
				// Get the list of all users...
				List<User> users = await db.User.Include(x => x.CreatedByUser).Include(x => x.ModifiedByUser).OrderBy(u => u.UserName).ToListAsync().ConfigureAwait(false);
				// Get the roles...
				List<string> roles = Roles.GetAllRoles().ToList();
				// MoreLINQ Move(from, count, to) shifts one role to the front, so "RenveFen User"
				// becomes the first role column and "CarbonX User" the second after the next call;
				// the remaining roles keep their relative order.
				roles = roles.Move(roles.IndexOf("RenveFen User"), 1, 0).ToList();
				roles = roles.Move(roles.IndexOf("CarbonX User"), 1, 1).ToList();
				// Call the function...
				Dictionary<int, string[]> roleMapping = GetRoleMapping(users);
				string encodingSchemaData = await GetReferenceCodeValue(db, "UserJsonSchemaData"); // the value of ManagerLogic.UserJsonSchemaDataReferenceCode, declared only in the other-version ManagerLogic.cs
				SchemaData SchemaLayout = new SchemaData()
				{
					EncodedSchemaData = encodingSchemaData,
				};

				// Only a requester holding "Super Administrator" sees other super administrators
				// and that role's column.
				bool userIsSuperAdmin = Roles.GetRolesForUser((await DatabaseSelector.SelectUser(db, requestingUserID)).UserName).Contains("Super Administrator");
				List<User> finalToUseUserList = new List<User>();
				foreach (User u in users)
				{
					if(!userIsSuperAdmin)
					{
						string[] userRoles = roleMapping[u.UserID];
						// A user is hidden only when "Super Administrator" is their sole role; a
						// super administrator who also holds another role stays listed for
						// everyone.
						if(userRoles.Length == 1)
						{
							if(userRoles[0] == "Super Administrator")
							{
								continue;
							}
						}
					}
					finalToUseUserList.Add(u);
				}
				if(!userIsSuperAdmin)
				{
					// The role is dropped after the user filter, so its column is never built and
					// its cells are never filled for a non-super requester.
					roles.Remove("Super Administrator");
				}

				ColumnList columns = new ColumnList();

				int columnIndex = 0;
				// Columns are registered by name, and the cells below find them through
				// ColumnIndex, so a cell's key must match its column's name exactly.
				columns.AddColumn<string>(columnIndex++, "Username", 100, Column.ColumnTypes.Text, 100, 100, "Username", (string)null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
				columns.AddColumn<string>(columnIndex++, "FirstName", 100, Column.ColumnTypes.Text, 100, 100, "First Name", (string)null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
				columns.AddColumn<string>(columnIndex++, "LastName", 100, Column.ColumnTypes.Text, 100, 100, "Last Name", (string)null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);

				foreach (string role in roles)
				{
					columns.AddColumn<string>(columnIndex++, role, 100, Column.ColumnTypes.Image, 100, 100, role, "blank", null, null, true, null, DataGridViewColumnSortMode.NotSortable);
				}

				// Authentication is the last column, after one image column per role.
				columns.AddColumn<string>(columnIndex++, "AllowedAuthentication", 100, Column.ColumnTypes.Text, 100, 100, "Allowed Authentication", (string)null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);

				RowList rows = new RowList();
				CellList cells = new CellList();
				int rowIndex = 0;

				for (int i = 0; i < finalToUseUserList.Count; i++)
				{
					User user = finalToUseUserList[i];

					cells = new CellList();
					cells.AddCell(columns.ColumnIndex("Username"), user.UserName);
					cells.AddCell(columns.ColumnIndex("FirstName"), user.FirstName);
					cells.AddCell(columns.ColumnIndex("LastName"), user.LastName);
					foreach (string role in roles)
					{
						// A held role shows "tick_yellow" when it counts against the licence for
						// that user's role set, "tick" when it does not, and "blank" when the user
						// lacks it.
						cells.AddCell(
							columns.ColumnIndex(role),
							roleMapping[user.UserID].Contains(role) ? (LicencedFeatureBasedOnCount.DoesRoleCountForLicence(roleMapping[user.UserID], role) ? "tick_yellow" : "tick") : "blank"
						);
					}
					// An empty flag set is shown as the word "None" rather than an empty cell.
					cells.AddCell(columns.ColumnIndex("AllowedAuthentication"),
						user.AllowedAuthentication != AuthenticationProviderFlags.None ? user.AllowedAuthentication.ToString() : "None"
						);

					// The copy carries the full user record in the row's grouped data; the
					// password is blanked so it never travels with the grid.
					RenveFen.Data.User userY = new RenveFen.Data.User().CopyFrom(user);
					userY.CreatedBy = user.CreatedByUser.ToString();
					userY.ModifiedBy = user.ModifiedByUser.ToString();
					userY.Password = String.Empty;
					if (!roleMapping.ContainsKey(user.UserID))
					{
						roleMapping[user.UserID] = new string[0];
					}
					else
					{
						// Roles are joined with commas, for example "Admin,Clerk" for two roles.
						userY.Roles = roleMapping[user.UserID].Aggregate((role, next) => role + "," + next);
					}
					AddDelete ad = new AddDelete()
					{
						Add = true,
						Delete = true
					};

					XmlList groupedInformation = new XmlList("d");
					groupedInformation.Add(userY);
					groupedInformation.Add(ad);
					rows.AddRow(rowIndex++, null, true, null, true, null, null, null, null, null, cells, null, groupedInformation);
				}

				// Setup print data
				PrintData printData = new PrintData();
				RenveFenStyleList styles = new RenveFenStyleList();
				XmlList data = new XmlList("d");
				data.Add(SchemaLayout);

				RenveFen.Data.Grid.Grid grid = new RenveFen.Data.Grid.Grid()
				{
					PrintData = printData,
					Styles = styles,
					Columns = columns,
					Rows = rows
				};

				GridResult result = new GridResult(data, grid);
				if (tracer.IsTraceEnabled())
				{
					tracer.TraceLeave(new Tuple<string, string>("traceLevel", "2"));
				}
				return result;
			}
			catch (Exception e)
			{
				if (tracer.IsTraceEnabled())
				{
					tracer.TraceLeave(new Tuple<string, string>("traceLevel", "2"), e);
				}
				throw;
			}
		}
		public static async Task DeleteCompanyIncomeCategory(IRenveFenDbContext db, int cicID, LockInfo lockInfo)
		{
			if (tracer.IsTraceEnabled())
			{
				tracer.TraceEnter(new Tuple<string, string>("traceLevel", "1"));
			}
			try
			{
				// The screen lock must be held before anything is deleted; if it cannot be taken,
				// this throws and nothing is removed.
				await AccessLogic.GetLockOrFail(db, lockInfo);
				try
				{
					// Rates are removed before their income category in the same save, so no rate
					// is left pointing at a deleted category.
					foreach (CICRate cic in db.TrackCICRatesByIncomeCategory(cicID))
					{
						db.CICRate.Remove(cic);
					}
					var comp_ic = db.TrackCompanyIncomeCategory(cicID);
					db.CompanyIncomeCategory.Remove(comp_ic);
					await db.SaveChangesAsync();
				}
				finally
				{
					// A once-off lock is released even when the delete fails; other locks stay
					// held for the caller.
					if (lockInfo.OnceOff)
					{
						await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
					}
				}
			}
			catch (Exception e)
			{
				if (tracer.IsTraceEnabled())
				{
					tracer.TraceLeave(new Tuple<string, string>("traceLevel", "1"), e);
				}
				throw;
			}
			if (tracer.IsTraceEnabled())
			{
				tracer.TraceLeave(new Tuple<string, string>("traceLevel", "1"));
			}
		}
#if OTHER_VERSION // another copy of this member is built from ManagerLogic.DeleteSetupRecords.cs
		public static async Task DeleteCompanyUserGroup(IRenveFenDbContext db, int companyUserGroupID, LockInfo lockInfo)
		{
			if (tracer.IsTraceEnabled())
			{
				tracer.TraceEnter(new Tuple<string, string>("traceLevel", "1"));
			}
			try
			{
				await AccessLogic.GetLockOrFail(db, lockInfo);
				try
				{
					// Project and plant assignments for the group are removed together in one
					// save, so either both sets go or neither does.
					foreach (CompanyUserProject cup in db.TrackCompanyUserProjectByCUGProject(companyUserGroupID))
					{
						db.CompanyUserProject.Remove(cup);
					}
					foreach (CompanyUserPlant cup in db.TrackCompanyUserPlantsByCUGPlant(companyUserGroupID))
					{
						db.CompanyUserPlant.Remove(cup);
					}
					await db.SaveChangesAsync();
				}
				finally
				{
					// As with income categories, only a once-off lock is released here, whether or
					// not the save succeeded.
					if (lockInfo.OnceOff)
					{
						await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
					}
				}
			}
			catch (Exception e)
			{
				if (tracer.IsTraceEnabled())
				{
					tracer.TraceLeave(new Tuple<string, string>("traceLevel", "1"), e);
				}
				throw;
			}
			if (tracer.IsTraceEnabled())
			{
				tracer.TraceLeave(new Tuple<string, string>("traceLevel", "1"));
			}

		}
#endif
	}
}
