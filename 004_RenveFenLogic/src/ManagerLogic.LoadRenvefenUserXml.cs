/*
 * Builds the user management grid for the logged-in user, one row per user showing login name,
 * name, email, company name, status and a role column. It first loads the current user's
 * companies, the logged-in user, all users and all user relations, and it narrows the user list to
 * Partner Admin and Partner users when the logged-in user is a Partner Admin. For each listed user
 * it resolves the company name, derives a role and an editable flag from the logged-in user's
 * roles and relations, and attaches a copy of the user with add and delete flags as the row's
 * data. Every row is selected and visible, and the row whose ID matches day.Adam.Administrator.ID
 * is disabled.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model;
using RenveFen.Utilities;
using Company = RenveFen.Framework.Model.Entities.Company;

namespace RenveFen.Logic
{
    /// <summary>
    ///  Manager Logic
    /// </summary>
    public static partial class ManagerLogic
    {
        /// <summary> 
        /// Load the Renvefen User grid data
        /// </summary>
        /// <param name="db">data context</param>
        /// <param name="currentUserID">current logged in user</param>
        /// <returns>GridResult</returns>
        public static async Task<GridResult> LoadRenvefenUserXml(RenveFen.Framework.Model.IRenveFenDbContext db, int currentUserID)
        {
            // Companies are loaded for the current user, so only those companies can supply a name
            // in the Company Name column.
            List<Company> Companies = await DatabaseSelector.SelectCompanies(db, currentUserID);

            Framework.Model.Entities.RenveFenUser logInUser = await DatabaseSelector.SelectRenveFenUser(db, currentUserID);

            // All users are loaded first and then filtered in memory; users holding neither role
            // are dropped only when the logged-in user is a Partner Admin, and otherwise every
            // user is listed.
            List<Framework.Model.Entities.RenveFenUser> RenveFenUsers = await DatabaseSelector.SelectRenveFenUsers(db);
            if (logInUser.IsInRole("Partner Admin"))
            {
                RenveFenUsers = RenveFenUsers.Where(tu => tu.IsInRole("Partner Admin") || tu.IsInRole("Partner")).ToList();
            }

            // All relations are loaded once here and searched in memory for each row below.
            List<RenveFenUserRelation> RenveFenUserRelations = await DatabaseSelector.SelectAllRenveFenUserRelations(db);

            Framework.Model.Entities.RenveFenUser renveFenUser = await DatabaseSelector.SelectRenveFenUser(db, currentUserID);
            // The user's selected language code is looked up to build referenceName, which is
            // "Description" followed by that code with its first letter capitalised.
            Framework.Model.Entities.ReferenceCode Language = await DatabaseSelector.SelectReferenceCode(db, renveFenUser.SelectedLanguageCodeID);
            string referenceName = "Description" + Language.Code.CapitaliseFirstLetter();

            ColumnList columns = new ColumnList();
            // index++ numbers the eight columns 0 to 7, and the cells below look each column up by
            // its name argument, such as "LoginName", rather than by its header text, such as
            // "Login Name".
            int index = 0;
            columns.AddColumn<string>(index++, "Login Name", 100, Column.ColumnTypes.String, width: 100, name: "LoginName", sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<string>(index++, "Name", 100, Column.ColumnTypes.String, width: 150, name: "Name", sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<string>(index++, "Email", 100, Column.ColumnTypes.String, width: 200, name: "Email", sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<string>(index++, "Company Name", 100, Column.ColumnTypes.String, width: 200, name: "CompanyName", sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<string>(index++, "User Status", 100, Column.ColumnTypes.String, width: 100, name: "StatusCode", sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<string>(index++, "Role", 100, Column.ColumnTypes.List, width: 100, name: "Role", sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<bool>(index++, "Editable", 100, Column.ColumnTypes.Boolean, width: 75, name: "Editable", sortMode: DataGridViewColumnSortMode.NotSortable);
            columns.AddColumn<bool>(index++, "Delete", 100, Column.ColumnTypes.Boolean, width: 75, name: "Delete", sortMode: DataGridViewColumnSortMode.NotSortable);

            RowList rows = new RowList();
            CellList rowCells;

            int rowIndex = 0;
            foreach (var RenveFenUser in RenveFenUsers)
            {
                rowCells = new CellList();
                rowCells.AddCell(columns.ColumnIndex("LoginName"), RenveFenUser.LogonName);
                rowCells.AddCell(columns.ColumnIndex("Name"), RenveFenUser.Name);
                rowCells.AddCell(columns.ColumnIndex("Email"), RenveFenUser.Email);
                // A user whose SelectedCompanyID matches no company returned for the current user
                // gets an empty company name.
                rowCells.AddCell(columns.ColumnIndex("CompanyName"), Companies.FirstOrDefault(c => c.Id == RenveFenUser.SelectedCompanyID)?.CompanyName ?? "");
                // The status is shown with its first letter capitalised, with an empty string as
                // the fallback.
                rowCells.AddCell(columns.ColumnIndex("StatusCode"), RenveFenUser.Status.CapitaliseFirstLetter() ?? "");
                // The Role cell is always added with an empty string.
                rowCells.AddCell(columns.ColumnIndex("Role"), "");

                // Role names come from the logged-in user's roles, each resolved through
                // SelectRole to its Description; they do not depend on the row's user, so every
                // row gets the same array.
                string[] roleNames = logInUser.Roles
                    .Select(
                        r => DatabaseSelector.SelectRole(db, r.RoleID).Description
                    )
                    .ToArray();

                // Precedence is Partner Admin, then Tax Preparer, then Tax Evaluator. A logged-in
                // user with none of these roles gets null.
                string logInUserRole = new string[] {
                    "Partner Admin",
                    "Tax Preparer",
                    "Tax Evaluator"
                }.FirstOrDefault(roleName => roleNames.Contains(roleName));

                //Boolean flag that should keep track of wether the logged in user
                //is able to edit the selected renvefen user record.
                bool editable = true;

                //If the selected user is found in the RenveFenUserRelation table as a child
                //of the logged in user, or the record is the logged in user's own and they
                //have the Admin role, flag editable as false.
                if ((RenveFenUserRelations.Find(t => t.ParentRenveFenUserID == logInUser.ID &&
                    t.ChildRenveFenUserID == RenveFenUser.ID)) != null ||
                    RenveFenUser.ID == logInUser.ID &&
                    logInUserRole == "RenveFen Admin")
                {
                    editable = false;
                }

                // CopyFrom fills a grid-side RenveFenUser from the entity and returns it, and that
                // copy is what the row's data carries.
                RenveFen.Data.Grid.RenveFenUser tpUser = InitHelper.CopyFrom(new RenveFen.Data.Grid.RenveFenUser(), RenveFenUser);
                RenveFen.Data.AddDelete addDelete = new RenveFen.Data.AddDelete()
                {
                    Add = true,
                    Delete = true
                };

                // Unlike the reference grids, this XmlList has no name and is passed as the row's
                // data rather than as its children.
                XmlList xml = new XmlList()
                {
                    tpUser,
                    addDelete
                };

                // Every row starts selected and visible; only the row for day.Adam.Administrator
                // is created disabled, and all others are enabled.
                rows.AddRow(
                    rowIndex++,
                    selected: true,
                    hidden: false,
                    cells: rowCells,
                    data: xml,
                    enable: (RenveFenUser.ID == day.Adam.Administrator.ID) ? false : true);
            }

            PrintData printData = new PrintData();

            RenveFenStyleList printStyles = new RenveFenStyleList();    // Add default styles for the report
            // The top-level XmlList is empty, so user records travel only in the row data.
            XmlList xmlData = new XmlList();
            RenveFen.Data.Grid.Grid reportGrid = new RenveFen.Data.Grid.Grid()
            {
                PrintData = printData,
                Styles = printStyles,
                Columns = columns,
                Rows = rows
            };

            var result = new GridResult(xmlData, reportGrid);

            return result;
        }
    }
}
