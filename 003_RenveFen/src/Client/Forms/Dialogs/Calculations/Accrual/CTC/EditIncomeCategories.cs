/*
 * Shows a company's income categories in a list view and lets the user add, edit, delete and
 * reorder them. On load and after every change, LoadXML asks the server for an XML document of
 * categories and per-category rates, and PopulateIncomeCategories rebuilds the list from it, so
 * local state is replaced rather than patched. Each mutating server call sends LockInfo, which the
 * Load handler fills in first. The caller must set the public properties before the form loads,
 * because Load reads them immediately. Selection changes decide which buttons are enabled, and
 * CheckWhetherIncomeCategoriesShouldBeEditable can then turn off add, edit and delete for a
 * division that belongs to a tax payer group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.XtraEditors;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.CTC
{
    using Group = RenveFen.Data.Group;
	public partial class EditIncomeCategories : AutoCloseBaseForm
	{
		/// <summary>
		/// Rates keyed by CompanyIncomeCategoryID, read from "cics/cicrl" and replaced on every
		/// LoadXML; edit uses an entry only when AllowRate is true.
		/// </summary>
		private Dictionary<int, CICRate> ThisCICRates;
		/// <summary>
		/// Categories in the order the server returns them from "cics/cicl"; list rows follow this
		/// order, and the move buttons are enabled from row indexes.
		/// </summary>
		private List<CompanyIncomeCategory> ThisIncomeCategories;
		/// <summary>
		/// Fetched from the server on every LoadXML; together with CompanyIsDivision it decides
		/// whether editing is blocked.
		/// </summary>
		private bool _isDesignatedEntitiesEnabled;

		private static LoggerAdapter logger = LogManagerAdapter.GetLogger( typeof( EditIncomeCategories ) );

        public EditIncomeCategories()
		{
			try
			{
				InitializeComponent();
			}
			catch( Exception exc )
			{
				Program.HandleError( exc );
			}
		}

		/// <summary>
		/// Like the other inputs below, this has a public setter and a private getter, so the
		/// caller supplies it and only this form reads it.
		/// </summary>
		public int CurrentCompanyID { private get; set; }

        public int CurrentCalculationID { private get; set; }

        public int CurrentTaxPeriodID { private get; set; }

        /// <summary>
        /// IDs of the categories whose rows are marked Checked; Contains is called once per
        /// category, so this must be set whenever the server returns any categories.
        /// </summary>
        public List<int> CurrentIncomeCategories { private get; set; }

        public decimal CurrentTaxRate { private get; set; }

		public decimal CurrentGoldMiningTaxRate { private get; set; }

        public string PercentageFormat { private get; set; }

        public bool AllowRate { private get; set; }

		/// <summary>
		/// When false, the Royalty column is removed at load; it is also passed on to each
		/// CICOptions dialog.
		/// </summary>
		public bool AllowRoyalty { get; set; }

		/// <summary>
		/// Only read when the company is a division and designated entities are enabled;
		/// SingleOrDefault throws if more than one group has IsTaxPayer set.
		/// </summary>
		public List<Group> CompanyGroups { get; set; }

		public bool CompanyIsDivision { get; set; }

        private void EditIncomeCategories_Load( object sender, EventArgs e )
		{
			try
			{
				// LockInfo is filled in before any server call because every add, update, delete,
				// rate and move request sends it.
				LockInfo.CalculationType = "Company";
				LockInfo.ItemID = CurrentCompanyID;
				LockInfo.Screen = "EditCTICs";
				if( !AllowRoyalty )
				{
					// The column is removed before the rows are built; each row still gets its
					// Refined/Unrefined subitem, which then has no column to show in.
					lvIncomeCategories.Columns.Remove( colRoyalty );
				}
				// LoadXML must run first, since PopulateIncomeCategories reads the fields it
				// fills.
				LoadXML();
				PopulateIncomeCategories();
			}
			catch( Exception exc )
			{
				Program.HandleError( exc );
				// If loading fails, the error is reported and the dialog closes instead of showing
				// an empty list.
				Close();
			}
		}

        private void LoadXML()
		{
			LoadCompanyIncomeCateoriesXML();
		}

        private void LoadCompanyIncomeCateoriesXML()
        {
            try
            {
	            // The server returns the XML as a string for this company and calculation header,
	            // which is read through a StringReader.
	            XPathDocument xpathDocument = new XPathDocument( new System.IO.StringReader( Client.Helpers.Utils.ServerPostCall<string>( "CTC/GetCompanyIncomeCategoryListXML", new Dictionary<string, object>
	            {
                    { "CompanyID", CurrentCompanyID },
		            { "CalcHeaderID", CurrentCalculationID }
	            } ) ) );
	            XPathNavigator allPathNavigator = xpathDocument.CreateNavigator();
				ThisIncomeCategories = allPathNavigator.ParseAndCreateListFromXML<CompanyIncomeCategory>( "cics/cicl" );
				ThisCICRates = allPathNavigator.ParseAndCreateDictionaryFromXML<int, CICRate>( cicr => cicr.CompanyIncomeCategoryID, "cics/cicrl" );
                // Made on every reload, so a change to this setting on the server takes effect
                // after the next add, edit, delete or move.
                _isDesignatedEntitiesEnabled = Client.Helpers.Utils.ServerPostCall<bool>( "Manager/IsDesignatedEntitiesEnabled" );
	        }
            catch( Exception ex )
            {
                throw;
            }
        }

        private void PopulateIncomeCategories()
        {
            try
            {
	            PopulateCompanyIncomeCategories();
                // Passing true shows a warning each time the list is rebuilt; the selection
                // handler calls with the default false, so clicking rows raises no messages.
                CheckWhetherIncomeCategoriesShouldBeEditable( true );
	        }
            catch( Exception ex )
            {
                throw;
            }
        }

        private void CheckWhetherIncomeCategoriesShouldBeEditable( bool showMessageBoxes = false )
        {
            try
            {
	            // Only a division is checked, and only when the designated entities feature is on;
	            // every other case leaves the buttons as they are.
	            if( CompanyIsDivision && _isDesignatedEntitiesEnabled )
	            {
		            var taxPayerGroup = CompanyGroups.SingleOrDefault( cg => cg.IsTaxPayer );
		            if( taxPayerGroup != null )
		            {
			            if( showMessageBoxes )
			            {
				            // The warning depends on whether the tax payer group already has a
				            // designated entity; either way, add, edit and delete are disabled
				            // below.
				            if( taxPayerGroup.DesignatedEntityCompanyID != null )
				            {
					            XtraMessageBox.Show( "You can not edit income categories on a division if the division belongs to a group marked as a Tax Payer.\n" +
					                                 "Kindly unmark the group as a tax payer, which will remove the designated entity in order to be able to edit income categories\n" +
					                                 $"The Division belongs to the following Tax Payer group:'{taxPayerGroup.Name}'",
						                "Can't edit income categories on division in a tax payer group", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				            }
				            else
				            {
					            XtraMessageBox.Show( $"Kindly select a designated entity for the group on the Company Groups screen.\n" +
					                                 $"The Division belongs to the following Tax Payer group:'{taxPayerGroup.Name}'",
						                "Select a designated entity for tax payer group", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				            }
			            }

                        // The move buttons are not touched here, so reordering stays available.
                        btnDelete.Enabled = false;
			            btnEdit.Enabled = false;
                        btnAdd.Enabled = false;
		            }
	            }
	        }
            catch( Exception ex )
            {
                // Errors are reported here and not rethrown, so a failed check does not stop the
                // list from loading.
                Program.HandleError( ex );
            }
        }
       
		private void PopulateCompanyIncomeCategories()
        {
            try
            {
	            ListViewItem firstItem = null;
				// BeginUpdate stops redrawing while rows are rebuilt; EndUpdate sits in finally so
				// drawing resumes even if building a row throws.
				lvIncomeCategories.BeginUpdate();
	            try
	            {
		            lvIncomeCategories.Items.Clear();
		            // With no categories, no row will be selected and the selection handler won't
		            // run, so the buttons that need a selection are disabled here.
		            if( ThisIncomeCategories.Count > 0 )
		            {
                        foreach( CompanyIncomeCategory cic in ThisIncomeCategories )
                        {
                            ListViewItem item = new ListViewItem()
                            {
                                Text = cic.Description
                            };
                            item.SubItems.Add( cic.Sequence.ToString() );
                            // For example, MineNumber 3 with IsNewMine set and MineType Producing
                            // gives "Mine 3 (New) (G)"; MineType None gives an empty cell.
                            if( cic.MineType != MineTypeEnum.None )
                            {
                                StringBuilder sbMineInfo = new StringBuilder(
                                    string.Format( "Mine {0}", cic.MineNumber ) );
                                if( cic.IsNewMine )
                                {
                                    sbMineInfo.Append( " (New)" );
                                }
                                if( cic.MineType == MineTypeEnum.Producing )
                                {
                                    sbMineInfo.Append( " (G)" );
                                }
                                item.SubItems.Add( sbMineInfo.ToString() );
                            }
                            else
                            {
                                item.SubItems.Add( string.Empty );
                            }
                            if( cic.IsIsolated )
                            {
                                item.SubItems.Add( "Yes" );
                            }
                            else
                            {
                                item.SubItems.Add( string.Empty );
                            }
                            // When IsRefined is null, no fifth subitem is added and the Royalty
                            // cell stays blank.
                            if( cic.IsRefined.HasValue )
                            {
                                if( cic.IsRefined.Value )
                                {
                                    item.SubItems.Add( "Refined" );
                                }
                                else
                                {
                                    item.SubItems.Add( "Unrefined" );
                                }
                            }
                            // The edit, delete and move handlers read the category back from Tag
                            // to get its ID.
                            item.Tag = cic;
                            if( CurrentIncomeCategories.Contains( cic.ID ) )
                            {
                                item.Checked = true;
                            }
                            if( firstItem == null )
                            {
                                firstItem = item;
                            }
                            lvIncomeCategories.Items.Add( item );
                        }
                    }
                    else
                    {
			            btnDelete.Enabled = false;
			            btnTop.Enabled = false;
			            btnUp.Enabled = false;
			            btnDown.Enabled = false;
			            btnBottom.Enabled = false;
                        btnEdit.Enabled = false;
	                }
	            }
	            finally
	            {
                    lvIncomeCategories.EndUpdate();
	            }
	            if( firstItem != null )
	            {
                    // Selecting the first row after EndUpdate raises SelectedIndexChanged, which
                    // sets the button states for that row.
                    firstItem.Selected = true;
                }
            }
            catch( Exception ex )
            {
                throw;
            }
		}

		private void EditCompanyIncomeCategoryItem()
		{
            try
            {
	            // Assumes a selected row; both callers reach this only when btnEdit is enabled,
	            // which the selection handler allows only with a selection.
	            var cic = lvIncomeCategories.SelectedItems[0].Tag as CompanyIncomeCategory;
	            CICOptions cicoptions = new CICOptions
	            {
		            TaxRate = CurrentTaxRate,
		            GoldminingTaxRate = CurrentGoldMiningTaxRate,
		            AllowRate = AllowRate,
		            AllowRoyalty = AllowRoyalty,
		            PercentageFormat = PercentageFormat,
		            CurrentCompanyIncomeCategory = cic
	            };
	            // The stored rate is offered only when rates are allowed and one exists for this
	            // category; otherwise the dialog starts from the current tax and gold mining
	            // rates.
	            if( AllowRate && ThisCICRates.ContainsKey( cic.ID ) )
	            {
		            cicoptions.CurrentCICRate = ThisCICRates[ cic.ID ];
	            }
	            else
	            {
		            cicoptions.CurrentCICRate = new CICRate()
		            {
			            TaxRate = CurrentTaxRate,
			            GoldminingTaxRate = CurrentGoldMiningTaxRate
		            };
	            }
	            // On OK, the dialog's values are copied onto the cached category object before it
	            // is posted, so the server receives the edited fields.
	            if( cicoptions.ShowDialog( this ) == DialogResult.OK )
	            {
                    cic.Description = cicoptions.CategoryDescription;
                    cic.MineType = cicoptions.MineType;
                    cic.MineNumber = cicoptions.MineNumber;
                    cic.IsNewMine = cicoptions.IsNewMine;
                    cic.IsIsolated = cicoptions.IsIsolated;
                    cic.IsRefined = cicoptions.IsRefined;
                    Client.Helpers.Utils.ServerPostCall<string>( "Manager/UpdateCompanyIncomeCategory", new Dictionary<string, object>
                    {
                        { "CompanyIncomeCategory", cic },
                        { "CalcHeaderID", CurrentCalculationID },
                        { "LockInfo", LockInfo }
                    } );
                    // SetCICRate is always posted on edit: with the dialog's rates when AllowRate
                    // is true, otherwise with the current rates.
                    decimal taxRate = CurrentTaxRate;
		            decimal gmTaxRate = CurrentGoldMiningTaxRate;
		            if( AllowRate )
		            {
			            taxRate = cicoptions.TaxRate;
			            gmTaxRate = cicoptions.GoldminingTaxRate;
		            }
	                Client.Helpers.Utils.ServerPostCall<string>( "CTC/SetCICRate", new Dictionary<string, object>
	                {
		                { "CalcHeaderID", CurrentCalculationID },
		                { "CICID", cic.ID },
		                { "Rate", taxRate },
		                { "GoldMiningRate", gmTaxRate },
		                { "LockInfo", LockInfo }
	                } );
                    // After reloading, the tax period calculation is refreshed so the rate change
                    // shows up in it.
                    LoadXML();
                    PopulateIncomeCategories();
		            Program.DoCalculationRefresh( "TP", CurrentTaxPeriodID );
                }
            }
            catch( Exception ex )
            {
                throw;
            }
		}

		private void btnAdd_ItemClick( object sender, DevExpress.XtraBars.ItemClickEventArgs e )
		{
			try
			{
				AddCompanyIncomeCategory();
			}
			catch( Exception exc )
			{
				Program.HandleError( exc );
			}
		}

		private void AddCompanyIncomeCategory()
		{
            try
            {
	            // The new category has no ID yet; the server returns it from the add call, and
	            // that ID is used for the rate call below.
	            CompanyIncomeCategory cic = new CompanyIncomeCategory { CompanyID = CurrentCompanyID, Code = "CTC" };
	            CICOptions cicoptions = new CICOptions
	            {
		            TaxRate = CurrentTaxRate,
		            AllowRate = AllowRate,
		            GoldminingTaxRate = CurrentGoldMiningTaxRate,
		            AllowRoyalty = AllowRoyalty,
		            PercentageFormat = PercentageFormat
	            };
                if( cicoptions.ShowDialog( this ) == DialogResult.OK )
                {
                    cic.Description = cicoptions.CategoryDescription;
                    cic.MineType = cicoptions.MineType;
                    cic.MineNumber = cicoptions.MineNumber;
                    cic.IsNewMine = cicoptions.IsNewMine;
                    cic.IsIsolated = cicoptions.IsIsolated;
                    cic.IsRefined = cicoptions.IsRefined;
                    int cicId = Client.Helpers.Utils.ServerPostCall<int>( "Manager/AddCompanyIncomeCategory", new Dictionary<string, object> { { "CompanyIncomeCategory", cic }, { "LockInfo", LockInfo } } );
                    // Unlike edit, add posts a rate only when rates are allowed.
                    if( AllowRate )
                    {
	                    Client.Helpers.Utils.ServerPostCall<string>( "CTC/SetCICRate", new Dictionary<string, object>
	                    {
		                    { "CalcHeaderID", CurrentCalculationID },
		                    { "CICID", cicId },
		                    { "Rate", cicoptions.TaxRate },
		                    { "GoldMiningRate", cicoptions.GoldminingTaxRate },
		                    { "LockInfo", LockInfo }
	                    } );
                    }
		            LoadXML();
		            PopulateIncomeCategories();
		        }
            }
            catch( Exception ex )
            {
                // Errors are reported here, so the btnAdd handler's own catch handles only
                // failures that escape this method.
                Program.HandleError( ex );
            }
        }

		private void btnDelete_ItemClick( object sender, DevExpress.XtraBars.ItemClickEventArgs e )
		{
			try
			{
				// Any answer other than No goes on to delete the selected category.
				if( XtraMessageBox.Show( "Delete selected income category?", "Delete Income Category?", MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.No )
				{
					return;
				}
                try
                {
                    // The finally block reloads even when the delete call fails, so the list
                    // always shows what the server now holds.
                    var cic = lvIncomeCategories.SelectedItems[ 0 ].Tag as CompanyIncomeCategory;
                    Client.Helpers.Utils.ServerPostCall<string>( "Manager/DeleteCompanyIncomeCategory", new Dictionary<string, object> { { "ID", cic.ID }, { "LockInfo", LockInfo } } );
                }
                finally
                {
                    LoadXML();
                    PopulateIncomeCategories();
                }
            }
			catch( Exception exc )
			{
				Program.HandleError( exc );
			}
		}

		private void btnEdit_ItemClick( object sender, DevExpress.XtraBars.ItemClickEventArgs e )
		{
			try
			{
				EditCompanyIncomeCategoryItem();
			}
			catch( Exception exc )
			{
				Program.HandleError( exc );
			}
		}

		private void btnTop_Click( object sender, EventArgs e )
		{
			try
			{
				// The server does the reordering from the ID alone; the reload then shows the new
				// Sequence values and order.
				var cic = lvIncomeCategories.SelectedItems[ 0 ].Tag as CompanyIncomeCategory;
				Client.Helpers.Utils.ServerPostCall<string>( "Manager/MoveCompanyIncomeCategoryToTop", new Dictionary<string, object> { { "CompanyIncomeCategoryID", cic.ID }, { "LockInfo", LockInfo } } );
                LoadXML();
				PopulateIncomeCategories();
			}
			catch( Exception exc )
			{
				Program.HandleError( exc );
			}
		}

		private void btnUp_Click( object sender, EventArgs e )
		{
			try
			{
				var cic = lvIncomeCategories.SelectedItems[ 0 ].Tag as CompanyIncomeCategory;
				Client.Helpers.Utils.ServerPostCall<string>( "Manager/MoveCompanyIncomeCategoryUp", new Dictionary<string, object> { { "CompanyIncomeCategoryID", cic.ID }, { "LockInfo", LockInfo } } );
                LoadXML();
				PopulateIncomeCategories();
			}
			catch( Exception exc )
			{
				Program.HandleError( exc );
			}
		}

		private void btnDown_Click( object sender, EventArgs e )
		{
			try
			{
				var cic = lvIncomeCategories.SelectedItems[ 0 ].Tag as CompanyIncomeCategory;
                Client.Helpers.Utils.ServerPostCall<string>( "Manager/MoveCompanyIncomeCategoryDown", new Dictionary<string, object> { { "CompanyIncomeCategoryID", cic.ID }, { "LockInfo", LockInfo } } );
                LoadXML();
				PopulateIncomeCategories();
			}
			catch( Exception exc )
			{
				Program.HandleError( exc );
			}
		}

		private void btnBottom_Click( object sender, EventArgs e )
		{
			try
			{
				var cic = lvIncomeCategories.SelectedItems[0].Tag as CompanyIncomeCategory;
                Client.Helpers.Utils.ServerPostCall<string>( "Manager/MoveCompanyIncomeCategoryToBottom", new Dictionary<string, object> { { "CompanyIncomeCategoryID", cic.ID }, { "LockInfo", LockInfo } } );
                LoadXML();
				PopulateIncomeCategories();
			}
			catch( Exception exc )
			{
				Program.HandleError( exc );
			}
		}

		private void btnClose_Click( object sender, EventArgs e )
		{
			// btnClose also has DialogResult OK and is both the accept and cancel button, so Enter
			// and Escape close the dialog too.
			Close();
		}

		private void lvIncomeCategories_SelectedIndexChanged( object sender, EventArgs e )
		{
			try
			{
				// Example with four rows: index 0 disables Top and Up and enables Down and Bottom;
				// index 3 does the reverse; index 1 enables all four.
				var blnFlag = lvIncomeCategories.SelectedItems.Count > 0;
				btnDelete.Enabled = blnFlag;
				btnEdit.Enabled = blnFlag;
				if( blnFlag )
				{
					var lastIndex = lvIncomeCategories.Items.Count - 1;
					var selectedItem = lvIncomeCategories.SelectedItems[ 0 ];
					btnTop.Enabled = ( selectedItem.Index != 0 );
					btnUp.Enabled = ( selectedItem.Index > 0 );
					btnDown.Enabled = ( selectedItem.Index < lastIndex );
					btnBottom.Enabled = !( selectedItem.Index == lastIndex );
				}
				else
				{
					btnTop.Enabled = false;
					btnUp.Enabled = false;
					btnDown.Enabled = false;
					btnBottom.Enabled = false;
				}
				// Runs after delete and edit have been re-enabled so that a blocked division turns
				// them off again; it shows no message here.
				CheckWhetherIncomeCategoriesShouldBeEditable();
			}
			catch( Exception exc )
			{
				Program.HandleError( exc );
			}
		}

		private void lvIncomeCategories_ItemActivate( object sender, EventArgs e )
		{
			try
			{
				// Activating a row (double-click or Enter) edits only when the Edit button is
				// enabled, so a blocked division or an empty selection cannot reach the edit
				// dialog.
				if( btnEdit.Enabled )
				{
					EditCompanyIncomeCategoryItem();
				}
			}
			catch( Exception exc )
			{
				Program.HandleError( exc );
			}
		}
	}
}
