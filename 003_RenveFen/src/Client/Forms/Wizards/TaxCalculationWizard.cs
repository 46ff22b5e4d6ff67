/*
 * Drives a two-step Windows Forms wizard for a company's tax calculations: the user either opens
 * an existing calculation or creates a new tax period with its calculations. On load it fetches
 * one XML document from the server and turns it into a TreeItem hierarchy of groups, companies,
 * templates, tax years, periods and calculations. It also builds a group-to-companies lookup, and
 * the three cascading drop-downs and the calculation list then read only from these in-memory
 * structures. Step 1 checks templates, period order and approval state, then prefills dates and
 * tax rate; Step 2 validates the new period and posts it to the server. Each drop-down level
 * detaches its own change handler while rebinding and calls the next level directly. Results leave
 * through NewCalculationCompanyID and NewCalculationID, or by handing an opened calculation to the
 * main form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using DevExpress.XtraEditors;
using RenveFen.Client.Forms.Dialogs.General;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers.Objects;
using RenveFen.Client.Helpers;
using RenveFen.Client.Properties;
using RenveFen.Data;
using RenveFen.Logic.Licencing;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities;
using Xml = RenveFen.Utilities.Xml;

namespace RenveFen.Client.Forms.Wizards
{
	/// <summary>
	/// One window holds both steps as overlaid group boxes, grpStep1 and grpStep2, switched by
	/// visibility. The same btnFinish button serves as Next, Finish and Open depending on the step,
	/// the selection and the user's roles.
	/// </summary>
	public class TaxCalculationWizard : AutoCloseBaseForm
	{

		#region Props

		/// <summary>
		/// Records which group box is showing. btnFinish_Click dispatches on it, Step1 advances it
		/// to Step2, and btnBack_Click returns it to Step1.
		/// </summary>
		private enum WizardStep
		{
			Step1 = 1,
			Step2
		}

		private WizardStep CurrentStep;
		/// <summary>
		/// The whole in-memory tree built by LoadLists. Every FindNodes lookup and every Parent hop
		/// below depends on its fixed shape: ROOT, ALL COMPANIES, company, TAX YEARS, year, TAX
		/// PERIODS, period, CALCULATIONS, calculation.
		/// </summary>
		private TreeItem DataTree;
		/// <summary>
		/// Companies keyed by group ID, with -1 for the All entry and 0 for Ungrouped. A company in
		/// several groups appears in several lists.
		/// </summary>
		private Dictionary<int, List<RenveFen.Data.Company>> CompanyGroupHash;
		private TaxPeriod _currentTaxPeriod;
		private CurrentCalculation _currentCalculation;
		private int? _newCalculationCompanyID;
		private int? _newCalculationID;
		/// <summary>
		/// Company to preselect by name in the company drop-down; it is set only through
		/// PresetWizardChoices.
		/// </summary>
		private Company preload_company;
		private IContainer components;


		/// <summary>
		/// The period the new one must follow. This is the selected year's latest period, or the
		/// previous year's closing period, or a fresh TaxPeriod whose ID is 0 when neither exists.
		/// Step2 tests for ID 0 to mean there is no such period.
		/// </summary>
		private TaxPeriod CurrentTaxPeriod
		{
			get { return this._currentTaxPeriod; }
			set { this._currentTaxPeriod = value; }
		}
		/// <summary>
		/// The first calculation of the period chosen by Step1, kept from its approval check.
		/// </summary>
		private CurrentCalculation PreviousCalculation
		{
			get { return this._currentCalculation; }
			set { this._currentCalculation = value; }
		}
		/// <summary>
		/// Server-supplied format string, used with the invariant culture whenever a tax rate is
		/// written into txtTaxRate.
		/// </summary>
		private string NumberFormat = string.Empty;

		/// <summary>
		/// This and NewCalculationID are set only just before Close, after Step2 creates a
		/// calculation. A null value once the form has closed therefore means nothing was created.
		/// </summary>
		public int? NewCalculationCompanyID
		{
			get { return this._newCalculationCompanyID; }
			private set { this._newCalculationCompanyID = value; }
		}
		public int? NewCalculationID
		{
			get { return this._newCalculationID; }
			private set { this._newCalculationID = value; }
		}
		#endregion

		#region Constructor
		/// <summary>
		/// Only builds the controls and wires their events; data loading waits for the Load event.
		/// </summary>
		public TaxCalculationWizard()
		{
			InitializeComponent();
		}
		#endregion

		#region Event Handlers

		/// <summary>
		/// Runs the first population. Any failure is reported and the form closed, because nothing
		/// in the wizard works without DataTree.
		/// </summary>
		private void TCWizard_Load(object sender, EventArgs e)
		{
			using (FrameworkTrace.LogMethod("2"))
			{
				try
				{
					Program.CursorWait();
					CurrentStep = WizardStep.Step1;

					// Get Initial Data
					LoadLists();
				}
				catch (Exception ex)
				{
					Program.HandleError(ex);
					Close();
				}
				finally
				{
					Program.CursorNormal();
				}
			}
		}
		#endregion

		#region Methods

		#region Creational/Initialisation

		/// <summary>
		/// Builds the tree from the XML. Top-level groups from tc/gl go under ALL GROUPS and
		/// companies from tc/col go under ALL COMPANIES. Each company gets four fixed label
		/// children, filled from its ctl, cjl, gl and tyl lists, with periods from tpl and
		/// calculations from ccl nested below. Other methods find these labels by their exact
		/// strings, so renaming one here breaks those lookups.
		/// </summary>
		private TreeItem CreateObjectTree(XPathNavigator xmlTree)
		{
			using (FrameworkTrace.LogMethod("2", xmlTree))
			{
				try
				{
					TreeItem root = new TreeItem("ROOT");
					TreeItem allGroups = root.AppendChild("ALL GROUPS");
					TreeItem allCompanies = root.AppendChild("ALL COMPANIES");

					//Add User Groups:
					Group grp = new Group();
					foreach (XPathNavigator gNav in xmlTree.Select("tc/gl/" + grp.XmlElementName))
					{
						grp = Xml.XmlHelpers.CreateFromXML<Group>(gNav);
						allGroups.AppendChild(grp);
					}

					//Add Client Companies:
					Company comp = new Company();
					foreach (XPathNavigator coNav in xmlTree.Select("tc/col/" + comp.XmlElementName))
					{
						comp = Xml.XmlHelpers.CreateFromXML<Company>(coNav);
						TreeItem coNode = allCompanies.AppendChild(comp);
						TreeItem groupsNode = coNode.AppendChild("GROUPS");
						TreeItem calcTemplateNode = coNode.AppendChild("CALC TEMPLATES");
						TreeItem jnlTemplateNode = coNode.AppendChild("JNL TEMPLATES");
						TreeItem taxYearsNode = coNode.AppendChild("TAX YEARS");

						//	Add Calculation Templates:
						CalculationTemplate ct = new CalculationTemplate();
						foreach (XPathNavigator ctNav in coNav.Select("ctl/" + ct.XmlElementName))
						{
							ct = Xml.XmlHelpers.CreateFromXML<CalculationTemplate>(ctNav);
							calcTemplateNode.AppendChild(ct);
						}

						//	Add Journal Templates:
						CompanyJournal jt = new CompanyJournal();
						foreach (XPathNavigator jtNav in coNav.Select("cjl/" + jt.XmlElementName))
						{
							jt = Xml.XmlHelpers.CreateFromXML<CompanyJournal>(jtNav);
							jnlTemplateNode.AppendChild(jt);
						}

						//Add Company Groups:
						grp = new Group();
						foreach (XPathNavigator gNav in coNav.Select("gl/" + grp.XmlElementName))
						{
							grp = Xml.XmlHelpers.CreateFromXML<Group>(gNav);
							groupsNode.AppendChild(grp);
						}

						//	Add Tax Years:
						TaxYear ty = new TaxYear();
						foreach (XPathNavigator tyNav in coNav.Select("tyl/" + ty.XmlElementName))
						{
							ty = Xml.XmlHelpers.CreateFromXML<TaxYear>(tyNav);
							// AppendChild returns the new node, so the chain appends the tax year
							// and then its TAX PERIODS label under it; tpsNode is that label, not
							// the year.
							TreeItem tpsNode = taxYearsNode.AppendChild(ty).AppendChild("TAX PERIODS");

							// Add Tax Periods
							TaxPeriod tp = new TaxPeriod();
							foreach (XPathNavigator tpNav in tyNav.Select("tpl/" + tp.XmlElementName))
							{
								tp = Xml.XmlHelpers.CreateFromXML<TaxPeriod>(tpNav);
								TreeItem callsNode = tpsNode.AppendChild(tp).AppendChild("CALCULATIONS");

								//	Add Tax Calcs:
								CurrentCalculation cc = new CurrentCalculation();
								foreach (XPathNavigator ccNav in tpNav.Select("ccl/" + cc.XmlElementName))
								{
									cc = Xml.XmlHelpers.CreateFromXML<CurrentCalculation>(ccNav);
									callsNode.AppendChild(cc);
								}
							}
						}
					}
					return root;
				}
				catch (Exception ex)
				{
					FrameworkTrace.LogException(ex);
					throw;
				}
				finally { }
			}
		}

		/// <summary>
		/// Builds the group lookup from the tree. A company with no groups goes into list 0, and a
		/// grouped company goes into the list for each of its group IDs. A company goes into -1
		/// unless at least one of its groups has ExcludeFromAllCompaniesList. For example, a
		/// company in groups 5 and 7, where 7 is excluded, lands in lists 5 and 7 but not -1; an
		/// ungrouped company lands in both 0 and -1.
		/// </summary>
		private static Dictionary<int, List<RenveFen.Data.Company>> CreateCompanyGroupHash(TreeItem data)
		{
			using (FrameworkTrace.LogMethod("2", data))
			{
				try
				{
					// Seeding -1 and 0 keeps those lists present even when empty, so the fixed All
					// and Ungrouped drop-down entries always find a list.
					Dictionary<int, List<RenveFen.Data.Company>> ht = new Dictionary<int, List<RenveFen.Data.Company>>
				{
				{-1,new List<RenveFen.Data.Company>()},
				{0, new List<RenveFen.Data.Company>()}
				};

					TreeItem allCompsNode = data.FindNodes("ALL COMPANIES").First();
					// Companies are enumerated starting from the label's first child. A null first
					// child means there are no companies, and the two seeded empty lists are
					// returned.
					if (allCompsNode.FirstChild != null)
					{
						foreach (TreeItem compNode in allCompsNode.FirstChild)
						{
							RenveFen.Data.Company comp = compNode.Data as RenveFen.Data.Company;
							bool skipToAll = false;
							TreeItem cgsNode = compNode.FindNodes("GROUPS").First();
							if (cgsNode.FirstChild == null)
							{
								ht[0].Add(comp);
							}
							else
							{
								foreach (TreeItem cgNode in cgsNode.FirstChild)
								{
									Group cg = cgNode.Data as Group;
									// A group key is created the first time the group is seen
									// under a company, so a group that appears only there still
									// gets a list.
									if (!ht.ContainsKey(cg.ID))
										ht[cg.ID] = new List<RenveFen.Data.Company>();

									ht[cg.ID].Add(comp);
									if (cg.ExcludeFromAllCompaniesList)
										skipToAll = true;
								}
							}

							if (skipToAll == false)
								ht[-1].Add(comp);
						}
					}
					return ht;
				}
				catch (Exception ex)
				{
					FrameworkTrace.LogException(ex);
					throw;
				}
				finally { }
			}
		}

		/// <summary>
		/// Rebuilds everything from the server in dependency order: tree, group lookup, number
		/// format, then the group drop-down. Populating the group drop-down cascades to companies,
		/// tax years and the calculation list. btnEditDetails_Click calls this again, after
		/// clearing the data sources, to reload after an edit.
		/// </summary>
		private void LoadLists()
		{
			using (FrameworkTrace.LogMethod("2"))
			{
				try
				{
					// Load Data Tree:
					XPathDocument xmlTreeDoc = new XPathDocument(new StringReader(Utils.ServerPostCall<string>("Global/GetTaxCalcWizardXML")));
					XPathNavigator xmlTree = xmlTreeDoc.CreateNavigator();
					DataTree = CreateObjectTree(xmlTree);

					// Create Company Hash:
					CompanyGroupHash = CreateCompanyGroupHash(DataTree);

					// Get Customer Number Format:
					NumberFormat = Utils.ServerGetCall<string>("Global/CreateNumberFormat");

					// Create Company Group list:
					List<object> temp = new List<object>
				{
				new { GroupID = -1 , GroupName = "All"},
				new { GroupID = 0 , GroupName = "Ungrouped"}
				};

					TreeItem groupsNode = DataTree.FindNodes("ALL GROUPS").First().FirstChild;
					// With no top-level groups an empty list stands in, so only All and Ungrouped
					// are offered.
					IEnumerable<object> groups = groupsNode != null ? groupsNode.Select(n => n.Data) : new List<RenveFen.Data.Group>();
					foreach (RenveFen.Data.Group g in groups)
						temp.Add(new { GroupID = g.ID, GroupName = g.Name });

					// Set Drop-Downs Items:
					ddlCompanyGroup.SelectedIndexChanged -= ddlCompanyGroup_SelectedIndexChanged;

					try
					{

						string filter = Program.MainTCForm.CurrentGroupFilter;
						ddlCompanyGroup.BeginUpdate();
						ddlCompanyGroup.DisplayMember = "GroupName";
						ddlCompanyGroup.ValueMember = "GroupID";
						ddlCompanyGroup.DataSource = temp;
						// Setting Text on a drop-down-list box selects the item whose display text
						// matches, so the main form's current group filter carries over by group
						// name.
						ddlCompanyGroup.Text = filter;
						ddlCompanyGroup.EndUpdate();

						PopulateCompanyList();
					}
					finally
					{
						ddlCompanyGroup.SelectedIndexChanged += ddlCompanyGroup_SelectedIndexChanged;
					}
				}
				catch (Exception ex)
				{
					FrameworkTrace.LogException(ex);
					throw;
				}
				finally { }
			}
		}

		/// <summary>
		/// Errors from user-driven changes are reported and swallowed so the wizard stays open.
		/// </summary>
		private void ddlCompanyGroup_SelectedIndexChanged(object sender, EventArgs e)
		{
			using (FrameworkTrace.LogMethod("2", sender, e))
			{
				try
				{
					PopulateCompanyList();
				}
				catch (Exception ex)
				{
					Program.HandleError(ex);
				}
				finally { }
			}
		}

		/// <summary>
		/// Rebinds the company drop-down for the selected group. The selected value is parsed back
		/// to the integer key, and a key missing from CompanyGroupHash yields an empty list rather
		/// than an error.
		/// </summary>
		private void PopulateCompanyList()
		{

			using (FrameworkTrace.LogMethod("2"))
			{
				try
				{
					if (ddlCompanyGroup.SelectedValue != null)
					{
						int grpID = int.Parse(ddlCompanyGroup.SelectedValue.ToString());

						List<RenveFen.Data.Company> comps = new List<RenveFen.Data.Company>();
						if (CompanyGroupHash.ContainsKey(grpID))
							comps = CompanyGroupHash[grpID];
						var dropDownList = comps.Select(co => new { Name = co.Name, Company = co }).ToList();
						ddlCompany.SelectedIndexChanged -= ddlCompany_SelectedIndexChanged;

						try
						{
							ddlCompany.BeginUpdate();
							ddlCompany.DisplayMember = "Name";
							ddlCompany.ValueMember = "Company";
							ddlCompany.DataSource = dropDownList;
							ddlCompany.EndUpdate();
							// With no companies there is no tax year to take dates from, so both
							// pickers fall back to today and the label to the no-previous-period
							// text.
							if (ddlCompany.Items.Count == 0)
							{
								dtpEndDate.Value = System.DateTime.Now;
								dtpStartDate.Value = System.DateTime.Now;
								lblLastTaxPeriod.Text = "No previous Tax Calculation Periods found.";
							}
							// Called directly because the company handler is detached while
							// binding.
							PopulateTaxYearList();
						}
						finally
						{
							ddlCompany.SelectedIndexChanged += ddlCompany_SelectedIndexChanged;
						}

						// This runs after the handler is reattached, so setting SelectedIndex
						// raises ddlCompany_SelectedIndexChanged and repopulates the tax years for
						// the preset company. Matching is by name and stops at the first match;
						// with no match the default selection stays.
						if (preload_company is object)
						{
							for (var i = 0; i <= dropDownList.Count - 1; i++)
							{
								if (dropDownList[i].Name == preload_company.Name)
								{
									ddlCompany.SelectedIndex = i;
									break;
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					FrameworkTrace.LogException(ex);
					throw;
				}
				finally { }
			}
		}

		private void ddlCompany_SelectedIndexChanged(object sender, EventArgs e)
		{

			using (FrameworkTrace.LogMethod("2", sender, e))
			{
				try
				{
					PopulateTaxYearList();
				}
				catch (Exception ex)
				{
					Program.HandleError(ex);
				}
				finally { }
			}
		}

		/// <summary>
		/// Rebinds the tax-year drop-down for the selected company, then the calculation list. A
		/// null company, as after choosing an empty group, binds an empty year list.
		/// </summary>
		private void PopulateTaxYearList()
		{
			using (FrameworkTrace.LogMethod("2"))
			{
				try
				{
					// Get the TreeItem node for the TaxYears list:
					RenveFen.Data.Company c = (RenveFen.Data.Company)ddlCompany.SelectedValue;
					List<TaxYear> list = new List<TaxYear>();

					if (c is object)
					{
						TreeItem compNode = DataTree.FindNodes(c).First();
						TreeItem taxYears = compNode.FindNodes("TAX YEARS").First().FirstChild;

						// This search covers the whole company subtree, so it finds the TAX
						// PERIODS label of the first tax year. A null result means either the
						// company has no tax year or that year has no period.
						TreeItem taxPeriodNode = compNode.FindNodes("TAX PERIODS").FirstOrDefault()?.FirstChild;

						// Check licence count
						if (taxPeriodNode == null)
						{
							var licenceCounts = Utils.ServerGetCall<LicenceInfoDto>("Access/GetLicenceDetail");
							foreach (LicenceCountDetail licCount in licenceCounts.LicenceCounts)
							{
								if (licCount.Name == "RenveFen User" && licCount.AvailableLicenceCount == 0)
								{
									XtraMessageBox.Show("It look like your licence space has been used up.", "Licence Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
									return;
								}
							}
						}

						if (taxYears is object)
							list = new List<TaxYear>(taxYears.Select(n => n.Data).Cast<TaxYear>());
					}

					var dropDownList = list.Select(ty => new { Name = ty.Description, TaxYear = ty}).ToList();
					ddlTaxYear.SelectedIndexChanged -= ddlTaxYear_SelectedIndexChanged;
					try
					{
						ddlTaxYear.BeginUpdate();
						ddlTaxYear.DisplayMember = "Name";
						ddlTaxYear.ValueMember = "TaxYear";
						ddlTaxYear.DataSource = dropDownList;
						ddlTaxYear.EndUpdate();

						PopulateList();
					}
					finally
					{
						ddlTaxYear.SelectedIndexChanged += ddlTaxYear_SelectedIndexChanged;
					}
				}
				catch (Exception ex)
				{
					FrameworkTrace.LogException(ex);
					throw;
				}
				finally { }
			}
		}

		private void ddlTaxYear_SelectedIndexChanged(object sender, EventArgs e)
		{
			using (FrameworkTrace.LogMethod("2", sender, e))
			{
				try
				{
					PopulateList();
				}
				catch (Exception ex)
				{
					Program.HandleError(ex);
				}
				finally { }
			}
		}

		/// <summary>
		/// Fills lvCalculations for the selected tax year. Users with the Preparer, Reviewer or
		/// Approver role may get an untagged placeholder row for adding a calculation. Every user
		/// then gets one row per calculation in every period, tagged with its CurrentCalculation. A
		/// null Tag is how the other handlers tell the placeholder from a real row.
		/// </summary>
		private void PopulateList()
		{
			using (FrameworkTrace.LogMethod("2"))
			{
				try
				{
					lvCalculations.Items.Clear();
					// Get the TreeItems for the selected tax year
					var sel = (TaxYear)ddlTaxYear.SelectedValue;

					if (sel is object)
					{
						// Get the TreeItem node for the TaxPeriods list:
						TreeItem taxYear = DataTree.FindNodes(sel).First();
						// The first period child is treated as the latest period, here and in
						// Step1.
						TreeItem selNode = taxYear.FindNodes("TAX PERIODS").First().FirstChild;

						btnFinish.Enabled = false;
						if (Program.Roles.Contains("Preparer") || Program.Roles.Contains("Reviewer") || Program.Roles.Contains("Approver"))
						{
							btnFinish.Enabled = true;
							var tp = new TaxPeriod();
							if (selNode is object)
								tp = selNode.Data as TaxPeriod;
							// A placeholder is offered only while the latest period has not
							// reached the tax-year end date. Once a period ends on the year end,
							// no more periods can be added.
							if (!tp.EndDate.Equals(sel.EndDate))
							{
								if (selNode is object)
								{
									TreeItem callsNode = selNode.FindNodes("CALCULATIONS").First().FirstChild;
									// When the latest period has calculations, any one in state
									// Locked suppresses the placeholder. A latest period with no
									// calculations gets no placeholder.
									if (callsNode is object)
									{
										bool check = false;
										foreach (TreeItem node in callsNode)
										{

											if ((node.Data as CurrentCalculation).StateName == "Locked")
											{
												check = true;
												break;
											}
										}

										if (check == false)
										{
											ListViewItem NewItem = new ListViewItem();
											// build listview item data
											NewItem.Text = "Double click to Add New Calculation.";
											NewItem.Font = new Font(FontFamily.GenericSansSerif, 8.0f, FontStyle.Italic);

											// release new listview row to display
											lvCalculations.Items.Add(NewItem);
											// NO rows selected into this NewItem, cos its not a calculation
										}
									}
								}
								else
								{
									// The year has no period yet, so adding the first one is
									// offered.
									ListViewItem NewItem2 = new ListViewItem();
									// build listview item data
									NewItem2.Text = "Double click to Add New Calculation.";
									NewItem2.Font = new Font(FontFamily.GenericSansSerif, 8.0f, FontStyle.Italic);

									// release new listview row to display
									lvCalculations.Items.Add(NewItem2);
								}
							}
						}
						if (selNode is object)
						{
							foreach (TreeItem tpNode in selNode)
							{
								TaxPeriod t = tpNode.Data as TaxPeriod;

								TreeItem callsNode = tpNode.FindNodes("CALCULATIONS").First().FirstChild;
								if (callsNode is object)
								{
									foreach (TreeItem ccNode in callsNode)
									{
										CurrentCalculation cc = ccNode.Data as CurrentCalculation;
										// release new listview row to display
										ListViewItem tmpItem = new ListViewItem();
										tmpItem.Text = t.Description;
										tmpItem.SubItems.Add(cc.StateName);
										// The Start column shows the tax year's start date on
										// every row, while End shows each period's own end date.
										tmpItem.SubItems.Add(sel.StartDate.ToString("d-MMM-yyyy"));
										tmpItem.SubItems.Add(t.EndDate.ToString("d-MMM-yyyy"));
										tmpItem.Tag = cc;
										lvCalculations.Items.Add(tmpItem);
									}
								}
							}
						}

						// Users without a creating role can only open existing rows, so the button
						// is relabelled Open when there is at least one row.
						if(!(Program.Roles.Contains("Preparer") || Program.Roles.Contains("Reviewer") || Program.Roles.Contains("Approver"))  &&  lvCalculations.Items.Count > 0 )
							btnFinish.Text = "Open";
					}
					else
					{
						// With no tax year selected there is nothing to open or create.
						btnFinish.Enabled = false;
					}
				}
				catch (Exception ex)
				{
					FrameworkTrace.LogException(ex);
					throw;
				}
				finally { }
			}
		}

		#endregion
		/// <summary>
		/// Opens CalculationDetails for the selected calculation's period. The period, year and
		/// company are each reached by two Parent hops, which step over the CALCULATIONS, TAX
		/// PERIODS and TAX YEARS labels.
		/// </summary>
		private void btnEditDetails_Click(object sender, EventArgs e)
		{
			using (FrameworkTrace.LogMethod("2", sender, e))
			{
				try
				{
					var selCC = (CurrentCalculation)lvCalculations.SelectedItems[0].Tag;

					TreeItem taxCalcPeriodNode = DataTree.FindNodes(selCC).First().Parent.Parent;
					TreeItem taxYearNode = taxCalcPeriodNode.Parent.Parent;
					TreeItem compNode = taxYearNode.Parent.Parent;

					TaxYear ty = taxYearNode.Data as TaxYear;
					TaxPeriod tp = taxCalcPeriodNode.Data as TaxPeriod;
					Company c = compNode.Data as Company;
					var EditForm = new CalculationDetails();

					// Dates become editable only when neither the year nor the period has a
					// previous sibling, that is, the first-listed year and its first-listed
					// period. The maximum date is then capped at that year's end date.
					if ((taxYearNode.Previous == null) && (taxCalcPeriodNode.Previous == null))
					{
						EditForm.DateEditable = true;
						EditForm.MaxDate = ty.EndDate;
					}

					EditForm.SelectedTaxPeriod = tp;

					if (EditForm.ShowDialog(this) == DialogResult.OK)
					{
						try
						{
							Program.CursorWait();
							// After a confirmed edit, the update is posted under a company lock
							// and other windows are told through the TAX-PERIOD-CHANGED refresh.
							// The wizard then reloads its whole tree so the rows show the new
							// description and end date.
							var lockInfo = Utils.CreateLockInfo(Guid.Empty, "Company", c.ID, "CalcWiz", true);
							Utils.ServerPostCall<string>("Company/UpdateTaxPeriod", new Dictionary<string, object> { { "TaxPeriodID", tp.ID }, { "Description", EditForm.NewDescription }, { "EndDate", EditForm.NewEndDate }, { "LockInfo", lockInfo } });
							Program.DoRefresh(new RefreshData("TaxCalculationWizard-EditDetails")
							{ "TAX-PERIOD-CHANGED" });
							lvCalculations.BeginUpdate();
							lvCalculations.Items.Clear();
							lvCalculations.EndUpdate();
							// Data sources are cleared from the bottom level up before LoadLists
							// rebinds them, so no object from the old tree stays selected.
							ddlTaxYear.DataSource = null;
							ddlCompany.DataSource = null;
							ddlCompanyGroup.DataSource = null;
							LoadLists();
						}
						finally
						{
							Program.CursorNormal();
						}
					}
				}
				catch (Exception ex)
				{
					FrameworkTrace.LogException(ex);
					throw;
				}
				finally { }
			}
		}

		/// <summary>
		/// A tagged selected row is an existing calculation to open; otherwise the button advances
		/// the wizard according to CurrentStep.
		/// </summary>
		private void btnFinish_Click(object sender, EventArgs e)
		{

			using (FrameworkTrace.LogMethod("2", sender, e))
			{
				try
				{
					if ((lvCalculations.SelectedItems.Count > 0) && lvCalculations.SelectedItems[0].Tag is object)
					{
						Open();
					}
					else if (CurrentStep == WizardStep.Step1)
					{
						Step1();
					}
					else if (CurrentStep == WizardStep.Step2)
					{
						Step2();
					}
				}
				catch (Exception ex)
				{
					Program.HandleError(ex);
				}
				finally { }
			}
		}

		/// <summary>
		/// Validates the chosen company and year, then prepares Step 2. Missing calculation
		/// templates are offered first, either copied from a company picked in CompanySelector or
		/// imported as defaults. Missing journal templates are checked the same way only when
		/// calculation templates already exist. The start date, end date and rate are then derived
		/// from the last existing period. Every early return leaves the wizard on Step 1.
		/// </summary>
		private void Step1()
		{
			using (FrameworkTrace.LogMethod("2"))
			{
				try
				{
					if (ddlCompany.SelectedValue == null)
					{
						XtraMessageBox.Show("You must select a company.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					else
					{
						var c = (RenveFen.Data.Company)ddlCompany.SelectedValue;

						TreeItem compNode = DataTree.FindNodes(c).First();
						if (compNode.FindNodes("CALC TEMPLATES").First().FirstChild == null)
						{
							// Unless a company is picked, copyComp stays this fresh instance. The
							// ID test below treats an ID of 0 as a request to import defaults
							// rather than copy.
							var copyComp = new RenveFen.Data.Company();
							if (XtraMessageBox.Show("Calculation and journal templates have not been created.\nWould you like to copy then from another company?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
							{
								var selComp = new CompanySelector();
								if (selComp.ShowDialog(this) == DialogResult.OK)
								{
									copyComp = selComp.SelectedCompany;
								}
								else
								{
									XtraMessageBox.Show("You cannot create a new calculation until templates have been set up for this company.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
									return;
								}
							}
							else if (XtraMessageBox.Show("Would you like to create default calculation and journal templates for this company?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
							{
								XtraMessageBox.Show("You cannot create a new calculation until templates have been set up for this company.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
								return;
							}
							Program.CursorWait();
							try
							{
								var lockInfo = Utils.CreateLockInfo(Guid.Empty, "Company", c.ID, "CalcWiz", true);
								if (copyComp.ID == 0)
								{
									Utils.ServerPostCall<string>("Template/ImportCalculationTemplates", new Dictionary<string, object> { { "CompanyID", c.ID }, { "LockInfo", lockInfo } });
								}
								else
								{
									Utils.ServerPostCall<string>("Template/CopyCalculationTemplates", new Dictionary<string, object> { { "CompanyID", c.ID }, { "CopyCompanyID", copyComp.ID }, { "LockInfo", lockInfo } });
								}
							}
							finally
							{
								Program.CursorNormal();
							}
						}
						else if (compNode.FindNodes("JNL TEMPLATES").First().FirstChild == null)
						{
							var copyComp = new RenveFen.Data.Company();
							if (XtraMessageBox.Show("Journal templates have not been created.\nWould you like to copy then from another company?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
							{
								var selComp = new CompanySelector();
								if (selComp.ShowDialog(this) == DialogResult.OK)
								{
									copyComp = selComp.SelectedCompany;
								}
								else
								{
									XtraMessageBox.Show("You cannot create a new calculation until templates have been set up for this company.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
									return;
								}
							}
							else if (XtraMessageBox.Show("Would you like to create default journal templates for this company?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
							{
								XtraMessageBox.Show("You cannot create a new calculation until templates have been set up for this company.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
								return;
							}
							Program.CursorWait();
							try
							{
								var lockInfo = Utils.CreateLockInfo(Guid.Empty, "Company", c.ID, "CalcWiz", true);
								if (copyComp.ID == 0)
								{
									Utils.ServerPostCall<string>("Template/ImportJournalTemplates", new Dictionary<string, object> { { "CompanyID", c.ID }, { "LockInfo", lockInfo } });
								}
								else
								{
									Utils.ServerPostCall<string>("Template/CopyJournalTemplates", new Dictionary<string, object> { { "CompanyID", c.ID }, { "CopyCompanyID", copyComp.ID }, { "LockInfo", lockInfo } });
								}
							}
							finally
							{
								Program.CursorNormal();
							}
						}

						// The start, the end and the start picker's Tag, which Step2 reads as the
						// real start, all default to today, and the branches below overwrite them.
						// Setting dtpStartDate raises its handler, which moves the end date to the
						// last day of that month.
						dtpEndDate.Value = DateTime.Now.Date;
						dtpStartDate.Value = dtpEndDate.Value;
						dtpStartDate.Tag = dtpStartDate.Value;

						var ty = (TaxYear)ddlTaxYear.SelectedValue;
						TreeItem taxYear = DataTree.FindNodes(ty).First();
						TreeItem lastTaxPeriod = taxYear.FindNodes("TAX PERIODS").First().FirstChild;
						var tp = new TaxPeriod();

						if (lastTaxPeriod is object)
							tp = lastTaxPeriod.Data as TaxPeriod;

						CurrentTaxPeriod = tp;

						// ID 0 means the selected year has no period yet, so the previous year
						// must be complete first. The next sibling year, taxYear.Next, is taken as
						// the previous year, and its first period child as its last period.
						if (tp.ID == 0)
						{
							TreeItem previousTaxYear = taxYear.Next;
							var year = new TaxYear();

							if (previousTaxYear is object)
								year = previousTaxYear.Data as TaxYear;

							if (year.ID != 0)
							{
								if (previousTaxYear is object)
								{
									TreeItem taxPeriods = previousTaxYear.FindNodes("TAX PERIODS").First().FirstChild;

									if (taxPeriods is object)
										tp = taxPeriods.Data as TaxPeriod;
								}

								if (tp.ID != 0)
								{
									// If the previous year's last period does not end on that
									// year's end date, creation is refused. If it does, that
									// period becomes the one to follow.
									if (!tp.EndDate.Equals(year.EndDate))
									{
										XtraMessageBox.Show("You cannot create a new tax calculation until you have completed all tax calculations for the previous tax year.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
										return;
									}
									else
									{
										CurrentTaxPeriod = tp;
									}
								}
								else
								{
									// With no period to follow, the defaults come from the tax
									// year: its rate, its start, and an end one month later less a
									// day. For example, a start on 1 July gives 1 July + 31 − 1 =
									// 31 July.
									lblLastTaxPeriod.Text = "No previous Tax Calculation Periods found.";
									txtTaxRate.Text = ty.TaxRate.ToString(NumberFormat, CultureInfo.InvariantCulture);
									dtpStartDate.Value = ty.StartDate.Date;
									dtpStartDate.Tag = dtpStartDate.Value;
									int days = DateTime.DaysInMonth(dtpStartDate.Value.Year, dtpStartDate.Value.Month);
									// Set after the start date, because dtpStartDate_ValueChanged
									// rewrites the end date whenever the start changes.
									dtpEndDate.Value = dtpStartDate.Value.AddDays(days).AddDays(-1);
								}
							}
							else
							{
								lblLastTaxPeriod.Text = "No previous Tax Calculation Periods found.";
								txtTaxRate.Text = ty.TaxRate.ToString(NumberFormat, CultureInfo.InvariantCulture);
								dtpStartDate.Value = ty.StartDate.Date;
								dtpStartDate.Tag = dtpStartDate.Value;
								int days = DateTime.DaysInMonth(dtpStartDate.Value.Year, dtpStartDate.Value.Month);
								dtpEndDate.Value = dtpStartDate.Value.AddDays(days).AddDays(-1);
							}
						}
						else
						{
							// A latest period ending on the year end means the year is fully
							// covered.
							if (tp.EndDate.Date.Equals(ty.EndDate.Date))
							{
								XtraMessageBox.Show("No more calculations can be created for the current tax year.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
								return;
							}
						}

						// Runs with either the selected year's latest period or the previous
						// year's closing period.
						if (tp.ID != 0)
						{
							TreeItem newTaxPeriod = DataTree.FindNodes(tp).First();
							TreeItem cc = newTaxPeriod.FindNodes("CALCULATIONS").First().FirstChild;
							if (cc is object)
							{
								// Only the first calculation under the period is checked, and it
								// must be Approved or Audited before another period can follow.
								PreviousCalculation = cc.Data as CurrentCalculation;
								if (PreviousCalculation is object && !(PreviousCalculation.StateName == "Approved") && !(PreviousCalculation.StateName == "Audited"))
								{
									XtraMessageBox.Show("You cannot create a new tax calculation until the previous one has been approved or audited.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
									return;
								}
							}

							lblLastTaxPeriod.Text = tp.Description + " (" + ty.StartDate.ToString("dd-MM-yyyy") + " to " + tp.EndDate.ToString("dd-MM-yyyy") + ")";

							// The picker shows the tax-year start, but its Tag holds the day after
							// the last period's end, and Step2 uses the Tag as the new period's
							// start.
							dtpStartDate.Value = ty.StartDate.Date;
							DateTime nextDate = tp.EndDate.Date.AddDays(1);
							dtpStartDate.Tag = nextDate;
							// The end is the next start plus the length of that start's month,
							// minus one day. A last period ending 31 January gives a 1 February
							// start and, in a 28-day February, 1 + 28 − 1 = 28 February. With
							// month-end ticked, dtpEndDate_ValueChanged also snaps any mid-month
							// result to the last day of its month.
							DateTime endOfNextDate = nextDate.Date.AddDays(DateTime.DaysInMonth(nextDate.Year, nextDate.Month)).AddDays(-1);
							dtpEndDate.Value = endOfNextDate;

							txtTaxRate.Text = tp.TaxRate.ToString(NumberFormat, CultureInfo.InvariantCulture);
						}
						CurrentStep = WizardStep.Step2;
						btnBack.Enabled = true;
						btnFinish.Text = "&Finish";
						grpStep1.Visible = false;
						grpStep2.Visible = true;
						// The description defaults to the end date's abbreviated month and year,
						// selected so that typing replaces it.
						txtDescription.Text = dtpEndDate.Value.ToString("MMM yyyy");
						txtDescription.SelectAll();
						txtDescription.Focus();
					}
				}
				catch (Exception ex)
				{
					FrameworkTrace.LogException(ex);
					throw;
				}
				finally { }
			}
		}

		/// <summary>
		/// Validates Step 2 and creates the period. The checks run in order and stop at the first
		/// failure, which shows a message. For date failures the offending date is also reset to a
		/// fallback. Only when every check passes is the rate parsed and the server called.
		/// </summary>
		private void Step2()
		{
			using (FrameworkTrace.LogMethod("2"))
			{
				try
				{
					bool passed_all_validations = false;

					if (string.IsNullOrEmpty(txtDescription.Text))
					{
						XtraMessageBox.Show("You must specify a tax period description.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						txtDescription.Focus();
					}
					else
					if (string.IsNullOrEmpty(txtTaxRate.Text))
					{
						XtraMessageBox.Show("You must specify a tax rate.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						txtTaxRate.Focus();
					}
					else
					{
						// The start comes from the Tag set in Step1, not from the picker, which
						// the designer leaves disabled.
						var desiredStartDate = (DateTime)dtpStartDate.Tag;
						int Year = desiredStartDate.Year;
						int Month = desiredStartDate.Month;
						if (dtpEndDate.Value < desiredStartDate)
						{
							XtraMessageBox.Show("The end date of the new tax period cannot be before the start date of the new tax period.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
							// Resets the end to the start plus its month's length minus one day.
							// For example, a 1 April start gives 1 + 30 − 1 = 30 April.
							dtpEndDate.Value = desiredStartDate.AddDays(DateTime.DaysInMonth(Year, Month) - 1);
						}
						else
						{
							// Validate Dates:
							var ty = ((TaxYear)ddlTaxYear.SelectedValue);
							if (desiredStartDate > ty.EndDate)
							{
								XtraMessageBox.Show("The new period cannot fall outside the tax year.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
								// The fallback start is the day after the last period, or the year
								// start when CurrentTaxPeriod has ID 0.
								if (CurrentTaxPeriod.ID != 0)
								{
									dtpStartDate.Value = CurrentTaxPeriod.EndDate.Date.AddDays(1);
								}
								else
								{
									dtpStartDate.Value = ty.StartDate.Date;
								}
								dtpStartDate.Tag = dtpStartDate.Value;
							}
							else
							if (desiredStartDate < ty.StartDate.Date)
							{
								XtraMessageBox.Show("The new period cannot begin before the start date of the tax year.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
								if (CurrentTaxPeriod.ID != 0)
								{
									dtpStartDate.Value = CurrentTaxPeriod.EndDate.Date.AddDays(1);
								}
								else
								{
									dtpStartDate.Value = ty.StartDate.Date;
								}
								dtpStartDate.Tag = dtpStartDate.Value;
							}
							else
							if (dtpEndDate.Value.Date > ty.EndDate.Date)
							{
								XtraMessageBox.Show("The new period cannot end after the end date of the tax year.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
								dtpEndDate.Value = desiredStartDate.Date.AddDays(DateTime.DaysInMonth(Year, Month) - 1);
							}
							else
							if (CurrentTaxPeriod.ID != 0 && desiredStartDate.Date <= CurrentTaxPeriod.EndDate.Date)
							{
								XtraMessageBox.Show("The start date of the new tax period cannot be before the end date of the last tax period.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
								dtpStartDate.Value = CurrentTaxPeriod.EndDate.Date.AddDays(1);
								dtpStartDate.Tag = dtpStartDate.Value;
							}
							//The validations are passed.
							else
							{passed_all_validations = true;}

							if (passed_all_validations == true)
							{
								// Create new tax period
								string description = txtDescription.Text;
								DateTime endDate = dtpEndDate.Value.Date;
								decimal taxRate = 0;
								// If parsing fails, feedbackMessages reports the entered text and
								// the method returns with the wizard still on Step 2.
								if (txtTaxRate.Text.ToString().CompleteTryParse(out decimal? result))
									taxRate = (decimal)result;
								else
								{
									feedbackMessages.FeedbackToUser(txtTaxRate.Text.ToString());
									return;
								}
								var c = (RenveFen.Data.Company)ddlCompany.SelectedValue;
								var lockInfo = Utils.CreateLockInfo(Guid.Empty, "Company", c.ID, "CalcWiz", true);
								var newTaxPeriod = new TaxPeriod { Description = description, StartDate = desiredStartDate, EndDate = endDate, TaxRate = taxRate };
								// The server returns the new calculation's ID. The NEW-CALCULATION
								// refresh goes out before the IDs are stored and the form closes.
								int newID = Utils.ServerPostCall<int>("Calculation/CreateCalculations", new Dictionary<string, object> { { "CompanyID", c.ID }, { "TaxYearID", ty.ID }, { "TaxPeriod", newTaxPeriod }, { "LockInfo", lockInfo } });
								Program.DoRefresh(new RefreshData("TaxCalculationWizard-NewCalculation")
								{ "NEW-CALCULATION" });

								NewCalculationCompanyID = c.ID;
								NewCalculationID = newID;
								Close();
							}
						}
					}
				}
				catch (Exception ex)
				{
					FrameworkTrace.LogException(ex);
					throw;
				}
				finally { }
			}
		}

		/// <summary>
		/// Only acts from Step 2. The values typed there stay in their controls until Step1
		/// recomputes them.
		/// </summary>
		private void btnBack_Click(object sender, EventArgs e)
		{
			using (FrameworkTrace.LogMethod("2", sender, e))
			{
				try
				{
					if (CurrentStep == WizardStep.Step2)
					{
						CurrentStep = WizardStep.Step1;
						grpStep1.Visible = true;
						grpStep2.Visible = false;
						btnFinish.Text = "&Next";
						btnBack.Enabled = false;
					}
				}
				catch (Exception ex)
				{
					Program.HandleError(ex);
				}
				finally { }
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			using (FrameworkTrace.LogMethod("2", sender, e))
			{
				try
				{
					Close();
				}
				catch (Exception ex)
				{
					FrameworkTrace.LogException(ex);
					throw;
				}
				finally { }
			}
		}

		/// <summary>
		/// Keeps the buttons in step with the selection. Role holders get Open and Edit Details for
		/// a real row, and Next for the placeholder or for no selection. Other users get Open for
		/// any selected row and a disabled button when nothing is selected.
		/// </summary>
		private void lvCalculations_SelectedIndexChanged(object sender, EventArgs e)
		{
			using (FrameworkTrace.LogMethod("2", sender, e))
			{
				try
				{
					btnEditDetails.Enabled = false;
					if (lvCalculations.SelectedItems.Count > 0)
					{
						btnFinish.Enabled = true;
						if (Program.Roles.Contains("Preparer") || Program.Roles.Contains("Reviewer") || Program.Roles.Contains("Approver"))
						{
							if (lvCalculations.SelectedItems[0].Tag is object)
							{
								btnEditDetails.Enabled = true;
								btnFinish.Text = "Open";
							}
							else
							{
								btnFinish.Text = "Next";
							}
						}
						else
						{
							btnFinish.Text = "Open";
						}
					}
					else
					{
						if (Program.Roles.Contains("Preparer") || Program.Roles.Contains("Reviewer") || Program.Roles.Contains("Approver"))
						{
							btnFinish.Text = "Next";
						}
						else
						{
							btnFinish.Enabled = false;
						}
					}
				}
				catch (Exception ex)
				{
					Program.HandleError(ex);
				}
				finally { }
			}
		}

		/// <summary>
		/// Hands the selected calculation to the main form and closes. The six Parent hops climb
		/// from the calculation through CALCULATIONS, period, TAX PERIODS, year and TAX YEARS to
		/// the company node.
		/// </summary>
		private void Open()
		{
			using (FrameworkTrace.LogMethod("2"))
			{
				try
				{
					if (!lvCalculations.Items.Count.Equals(0))
					{
						if (lvCalculations.SelectedItems[0] == null)
						{
							XtraMessageBox.Show("You must select a calculation.", Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						}
						else
						{
							var cc = (CurrentCalculation)lvCalculations.SelectedItems[0].Tag;
							var c = DataTree.FindNodes(cc).First().Parent.Parent.Parent.Parent.Parent.Parent.Data as RenveFen.Data.Company;
							Program.MainTCForm.ShowCTC(c.ID, cc.ID);
							Close();
						}
					}
				}
				catch (Exception ex)
				{
					FrameworkTrace.LogException(ex);
					throw;
				}
				finally { }
			}
		}

		/// <summary>
		/// Double-clicking a real row opens it; double-clicking the placeholder starts Step1, just
		/// as Next would.
		/// </summary>
		private void lvCalculations_ItemActivate(object sender, EventArgs e)
		{

			using (FrameworkTrace.LogMethod("2", sender, e))
			{
				try
				{
					if (lvCalculations.SelectedItems[0].Tag is object)
					{
						Open();
					}
					else
					{
						Step1();
					}
				}
				catch (Exception ex)
				{
					Program.HandleError(ex);
				}
				finally { }
			}
		}

		/// <summary>
		/// Sets the end date to the last day of the start's month by taking the first of the
		/// following month and stepping back one day. December rolls over to January of the next
		/// year. For example, a start in March gives 1 April minus one day, which is 31 March.
		/// </summary>
		private void dtpStartDate_ValueChanged(object sender, EventArgs e)
		{
			using (FrameworkTrace.LogMethod("2", sender, e))
			{
				try
				{
					DateTime desiredStartDate = dtpStartDate.Value;
					int Year = desiredStartDate.Year;
					int Month = desiredStartDate.Month;
					// Month itself is incremented too, which is why it is compared with 13 to
					// detect a December start.
					int NewMonth = (Month += 1);
					if (Month == 13)
					{
						NewMonth = 1;
						Year += 1;
					}

					dtpEndDate.Value = new DateTime(Year, NewMonth, 1).AddDays(-1);
				}
				catch (Exception ex)
				{
					Program.HandleError(ex);
				}
				finally { }
			}
		}

		/// <summary>
		/// With month-end ticked, every end-date change is snapped to the last day of its month;
		/// for example, 10 April becomes 30 April. The snapped value is already a month end, so
		/// running the same code on it again gives the same date.
		/// </summary>
		private void dtpEndDate_ValueChanged(object sender, EventArgs e)
		{
			using (FrameworkTrace.LogMethod("2", sender, e))
			{
				try
				{
					if (chkMonthEnd.Checked)
					{
						var dtCurrentDate = dtpEndDate.Value;
						var dtDesiredDate = dtCurrentDate.Date;
						dtpEndDate.Value = new DateTime(dtDesiredDate.Year, dtDesiredDate.Month, DateTime.DaysInMonth(dtDesiredDate.Year, dtDesiredDate.Month));
					}
				}
				catch (Exception ex)
				{
					Program.HandleError(ex);
				}
				finally { }
			}
		}

		/// <summary>
		/// Ticking the box applies the same snap at once; unticking it leaves the current date
		/// unchanged.
		/// </summary>
		private void chkMonthEnd_CheckedChanged(object sender, EventArgs e)
		{
			using (FrameworkTrace.LogMethod("2", sender, e))
			{
				try
				{
					if (chkMonthEnd.Checked)
					{
						var dtCurrentDate = dtpEndDate.Value;
						var dtDesiredDate = dtCurrentDate.Date;
						dtpEndDate.Value = new DateTime(dtDesiredDate.Year, dtDesiredDate.Month, DateTime.DaysInMonth(dtDesiredDate.Year, dtDesiredDate.Month));
					}
				}
				catch (Exception ex)
				{
					Program.HandleError(ex);
				}
				finally { }
			}
		}
		#region "PresetWizardChoices"
		/// <summary>
		/// Stores only the company. PopulateCompanyList preselects it by name whenever it next
		/// runs, including the first run on Load.
		/// </summary>
		public void PresetWizardChoices(RenveFen.Data.Company company, CurrentCalculation calculation, ProvTaxYear provTaxYear, TRYear trYear)
		{
			using (FrameworkTrace.LogMethod("1", company, calculation, provTaxYear, trYear))
			{
				try
				{
					this.preload_company = company;
				}
				catch (Exception ex)
				{
					FrameworkTrace.LogException(ex);
					throw;
				}
				finally { }
			}
		}
		#endregion

		/// <summary>
		/// Shows NewTaxCalculationWizard modelessly and hides this form instead of closing it.
		/// </summary>
		private void simpleButton1_Click(object sender, EventArgs e)
		{

			using (FrameworkTrace.LogMethod("2", sender, e))
			{
				try
				{
					NewTaxCalculationWizard wizard = new NewTaxCalculationWizard();
					Hide();
					wizard.Show();
				}
				catch (Exception ex)
				{
					FrameworkTrace.LogException(ex);
					throw;
				}
				finally { }
			}
		}

		#endregion

		#region setup 
		/// <summary>
		/// Disposes the designer's component container before the base form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			using (FrameworkTrace.LogMethod("2", disposing))
			{
				try
				{
					if (disposing && components != null)
					{
						components.Dispose();
					}
					base.Dispose(disposing);
				}
				catch (Exception ex)
				{
					FrameworkTrace.LogException(ex);
					throw;
				}
				finally { }
			}
		}

		#region Windows Form Designer generated code

		/// <summary>
		///  Required method for Designer support - do not modify
		///  the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			using (FrameworkTrace.LogMethod("2"))
			{
				try
				{
					ComponentResourceManager resources = new ComponentResourceManager(typeof(TaxCalculationWizard));
					grpStep1 = new GroupBox();
					pictureBox1 = new PictureBox();
					lblHeading = new Label();
					lblText = new Label();
					label3 = new Label();
					ddlCompanyGroup = new ComboBox();
					label4 = new Label();
					ddlCompany = new ComboBox();
					label15 = new Label();
					ddlTaxYear = new ComboBox();
					lblTaxYearDates = new Label();
					label10 = new Label();
					lvCalculations = new ListView();
					chCalc = new ColumnHeader();
					chState = new ColumnHeader();
					chStart = new ColumnHeader();
					chEnd = new ColumnHeader();
					btnFinish = new Button();
					btnCancel = new Button();
					grpStep2 = new GroupBox();
					chkMonthEnd = new CheckBox();
					label2 = new Label();
					label1 = new Label();
					pictureBox2 = new PictureBox();
					label12 = new Label();
					label11 = new Label();
					label5 = new Label();
					lblLastTaxPeriod = new Label();
					label8 = new Label();
					txtDescription = new TextBox();
					label9 = new Label();
					txtTaxRate = new TextBox();
					label6 = new Label();
					dtpStartDate = new DateTimePicker();
					label7 = new Label();
					dtpEndDate = new DateTimePicker();
					btnBack = new Button();
					btnEditDetails = new Button();
					simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
					grpStep1.SuspendLayout();
					((ISupportInitialize)pictureBox1).BeginInit();
					grpStep2.SuspendLayout();
					((ISupportInitialize)pictureBox2).BeginInit();
					SuspendLayout();
					// 
					// grpStep1
					// 
					grpStep1.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
					grpStep1.Controls.Add(simpleButton1);
					grpStep1.Controls.Add(pictureBox1);
					grpStep1.Controls.Add(lblHeading);
					grpStep1.Controls.Add(lblText);
					grpStep1.Controls.Add(label3);
					grpStep1.Controls.Add(ddlCompanyGroup);
					grpStep1.Controls.Add(label4);
					grpStep1.Controls.Add(ddlCompany);
					grpStep1.Controls.Add(label15);
					grpStep1.Controls.Add(ddlTaxYear);
					grpStep1.Controls.Add(lblTaxYearDates);
					grpStep1.Controls.Add(label10);
					grpStep1.Controls.Add(lvCalculations);
					grpStep1.Location = new Point(18, 19);
					grpStep1.Margin = new Padding(4, 5, 4, 5);
					grpStep1.Name = "grpStep1";
					grpStep1.Padding = new Padding(4, 5, 4, 5);
					grpStep1.Size = new Size(699, 682);
					grpStep1.TabIndex = 0;
					grpStep1.TabStop = false;
					grpStep1.Text = "Step 1 of 2";
					// 
					// pictureBox1
					// 
					pictureBox1.BorderStyle = BorderStyle.FixedSingle;
					pictureBox1.Image = Resources.photo_calculator;
					pictureBox1.Location = new Point(22, 31);
					pictureBox1.Margin = new Padding(4, 5, 4, 5);
					pictureBox1.Name = "pictureBox1";
					pictureBox1.Size = new Size(293, 251);
					pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
					pictureBox1.TabIndex = 0;
					pictureBox1.TabStop = false;
					// 
					// lblHeading
					// 
					lblHeading.AutoSize = true;
					lblHeading.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 0);
					lblHeading.Location = new Point(345, 26);
					lblHeading.Margin = new Padding(4, 0, 4, 0);
					lblHeading.Name = "lblHeading";
					lblHeading.Size = new Size(163, 25);
					lblHeading.TabIndex = 0;
					lblHeading.Text = "Tax Calculation";
					// 
					// lblText
					// 
					lblText.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right;
					lblText.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
					lblText.Location = new Point(350, 60);
					lblText.Margin = new Padding(4, 0, 4, 0);
					lblText.Name = "lblText";
					lblText.Size = new Size(328, 242);
					lblText.TabIndex = 1;
					lblText.Text = resources.GetString ("lblText.Text");
					// 
					// label3
					// 
					label3.AutoSize = true;
					label3.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
					label3.Location = new Point(22, 315);
					label3.Margin = new Padding(4, 0, 4, 0);
					label3.Name = "label3";
					label3.Size = new Size(149, 20);
					label3.TabIndex = 2;
					label3.Text = "Company Group:";
					// 
					// ddlCompanyGroup
					// 
					ddlCompanyGroup.DropDownStyle = ComboBoxStyle.DropDownList;
					ddlCompanyGroup.FormattingEnabled = true;
					ddlCompanyGroup.Location = new Point(27, 342);
					ddlCompanyGroup.Margin = new Padding(4, 5, 4, 5);
					ddlCompanyGroup.Name = "ddlCompanyGroup";
					ddlCompanyGroup.Size = new Size(288, 29);
					ddlCompanyGroup.TabIndex = 3;
					ddlCompanyGroup.SelectedIndexChanged += ddlCompanyGroup_SelectedIndexChanged;
					// 
					// label4
					// 
					label4.AutoSize = true;
					label4.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
					label4.Location = new Point(345, 315);
					label4.Margin = new Padding(4, 0, 4, 0);
					label4.Name = "label4";
					label4.Size = new Size(92, 20);
					label4.TabIndex = 4;
					label4.Text = "Company:";
					// 
					// ddlCompany
					// 
					ddlCompany.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right;
					ddlCompany.DropDownStyle = ComboBoxStyle.DropDownList;
					ddlCompany.FormattingEnabled = true;
					ddlCompany.Location = new Point(350, 342);
					ddlCompany.Margin = new Padding(4, 5, 4, 5);
					ddlCompany.Name = "ddlCompany";
					ddlCompany.Size = new Size(322, 29);
					ddlCompany.TabIndex = 5;
					ddlCompany.SelectedIndexChanged += ddlCompany_SelectedIndexChanged;
					// 
					// label15
					// 
					label15.AutoSize = true;
					label15.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
					label15.Location = new Point(22, 388);
					label15.Margin = new Padding(4, 0, 4, 0);
					label15.Name = "label15";
					label15.Size = new Size(99, 20);
					label15.TabIndex = 7;
					label15.Text = "Tax Years:";
					// 
					// ddlTaxYear
					// 
					ddlTaxYear.DropDownStyle = ComboBoxStyle.DropDownList;
					ddlTaxYear.FormattingEnabled = true;
					ddlTaxYear.Location = new Point(27, 414);
					ddlTaxYear.Margin = new Padding(4, 5, 4, 5);
					ddlTaxYear.Name = "ddlTaxYear";
					ddlTaxYear.Size = new Size(288, 29);
					ddlTaxYear.TabIndex = 8;
					ddlTaxYear.SelectedIndexChanged += ddlTaxYear_SelectedIndexChanged;
					// 
					// lblTaxYearDates
					// 
					lblTaxYearDates.AutoSize = true;
					lblTaxYearDates.Location = new Point(350, 418);
					lblTaxYearDates.Margin = new Padding(4, 0, 4, 0);
					lblTaxYearDates.Name = "lblTaxYearDates";
					lblTaxYearDates.Size = new Size(0, 21);
					lblTaxYearDates.TabIndex = 9;
					// 
					// label10
					// 
					label10.AutoSize = true;
					label10.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
					label10.Location = new Point(22, 467);
					label10.Margin = new Padding(4, 0, 4, 0);
					label10.Name = "label10";
					label10.Size = new Size(212, 20);
					label10.TabIndex = 9;
					label10.Text = "Tax Calculation History:";
					// 
					// lvCalculations
					// 
					lvCalculations.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
					lvCalculations.Columns.AddRange(new ColumnHeader[] {
				chCalc,
				chState,
				chStart,
				chEnd});
					lvCalculations.FullRowSelect = true;
					lvCalculations.GridLines = true;
					lvCalculations.HideSelection = false;
					lvCalculations.Location = new Point(27, 493);
					lvCalculations.Margin = new Padding(4, 5, 4, 5);
					lvCalculations.MultiSelect = false;
					lvCalculations.Name = "lvCalculations";
					lvCalculations.ShowItemToolTips = true;
					lvCalculations.Size = new Size(644, 161);
					lvCalculations.TabIndex = 10;
					lvCalculations.UseCompatibleStateImageBehavior = false;
					lvCalculations.View = System.Windows.Forms.View.Details;
					lvCalculations.ItemActivate += lvCalculations_ItemActivate;
					lvCalculations.SelectedIndexChanged += lvCalculations_SelectedIndexChanged;
					// 
					// chCalc
					// 
					chCalc.Text = "Tax Calculation";
					chCalc.Width = 205;
					// 
					// chState
					// 
					chState.Text = "State";
					// 
					// chStart
					// 
					chStart.Text = "Start";
					chStart.Width = 80;
					// 
					// chEnd
					// 
					chEnd.Text = "End";
					chEnd.Width = 80;
					// 
					// btnFinish
					// 
					btnFinish.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
					btnFinish.Location = new Point(604, 711);
					btnFinish.Margin = new Padding(4, 5, 4, 5);
					btnFinish.Name = "btnFinish";
					btnFinish.Size = new Size(112, 37);
					btnFinish.TabIndex = 1;
					btnFinish.Text = "&Next";
					btnFinish.UseVisualStyleBackColor = true;
					btnFinish.Click += btnFinish_Click;
					// 
					// btnCancel
					// 
					btnCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
					btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
					btnCancel.Location = new Point(362, 711);
					btnCancel.Margin = new Padding(4, 5, 4, 5);
					btnCancel.Name = "btnCancel";
					btnCancel.Size = new Size(112, 37);
					btnCancel.TabIndex = 2;
					btnCancel.Text = "Cancel";
					btnCancel.UseVisualStyleBackColor = true;
					btnCancel.Click += btnCancel_Click;
					// 
					// grpStep2
					// 
					grpStep2.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
					grpStep2.Controls.Add(chkMonthEnd);
					grpStep2.Controls.Add(label2);
					grpStep2.Controls.Add(label1);
					grpStep2.Controls.Add(pictureBox2);
					grpStep2.Controls.Add(label12);
					grpStep2.Controls.Add(label11);
					grpStep2.Controls.Add(label5);
					grpStep2.Controls.Add(lblLastTaxPeriod);
					grpStep2.Controls.Add(label8);
					grpStep2.Controls.Add(txtDescription);
					grpStep2.Controls.Add(label9);
					grpStep2.Controls.Add(txtTaxRate);
					grpStep2.Controls.Add(label6);
					grpStep2.Controls.Add(dtpStartDate);
					grpStep2.Controls.Add(label7);
					grpStep2.Controls.Add(dtpEndDate);
					grpStep2.Location = new Point(18, 19);
					grpStep2.Margin = new Padding(4, 5, 4, 5);
					grpStep2.Name = "grpStep2";
					grpStep2.Padding = new Padding(4, 5, 4, 5);
					grpStep2.Size = new Size(699, 682);
					grpStep2.TabIndex = 1;
					grpStep2.TabStop = false;
					grpStep2.Text = "Step 2 of 2";
					grpStep2.Visible = false;
					// 
					// chkMonthEnd
					// 
					chkMonthEnd.AutoSize = true;
					chkMonthEnd.Checked = true;
					chkMonthEnd.CheckState = System.Windows.Forms.CheckState.Checked;
					chkMonthEnd.Location = new Point(22, 561);
					chkMonthEnd.Margin = new Padding(4, 5, 4, 5);
					chkMonthEnd.Name = "chkMonthEnd";
					chkMonthEnd.Size = new Size(263, 25);
					chkMonthEnd.TabIndex = 13;
					chkMonthEnd.Text = "End of period falls on month end";
					chkMonthEnd.UseVisualStyleBackColor = true;
					chkMonthEnd.CheckedChanged += chkMonthEnd_CheckedChanged;
					// 
					// label2
					// 
					label2.AutoSize = true;
					label2.Location = new Point(350, 493);
					label2.Margin = new Padding(4, 0, 4, 0);
					label2.Name = "label2";
					label2.Size = new Size(77, 21);
					label2.TabIndex = 31;
					label2.Text = "End date :";
					// 
					// label1
					// 
					label1.AutoSize = true;
					label1.Location = new Point(22, 493);
					label1.Margin = new Padding(4, 0, 4, 0);
					label1.Name = "label1";
					label1.Size = new Size(83, 21);
					label1.TabIndex = 9;
					label1.Text = "Start date :";
					// 
					// pictureBox2
					// 
					pictureBox2.BorderStyle = BorderStyle.FixedSingle;
					pictureBox2.Image = Resources.photo_calculator;
					pictureBox2.Location = new Point(22, 31);
					pictureBox2.Margin = new Padding(4, 5, 4, 5);
					pictureBox2.Name = "pictureBox2";
					pictureBox2.Size = new Size(293, 251);
					pictureBox2.SizeMode = PictureBoxSizeMode.StretchImage;
					pictureBox2.TabIndex = 29;
					pictureBox2.TabStop = false;
					// 
					// label12
					// 
					label12.AutoSize = true;
					label12.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 0);
					label12.Location = new Point(345, 26);
					label12.Margin = new Padding(4, 0, 4, 0);
					label12.Name = "label12";
					label12.Size = new Size(163, 25);
					label12.TabIndex = 0;
					label12.Text = "Tax Calculation";
					// 
					// label11
					// 
					label11.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right;
					label11.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
					label11.Location = new Point(350, 60);
					label11.Margin = new Padding(4, 0, 4, 0);
					label11.Name = "label11";
					label11.Size = new Size(328, 242);
					label11.TabIndex = 1;
					label11.Text = resources.GetString ("label11.Text");
					// 
					// label5
					// 
					label5.AutoSize = true;
					label5.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
					label5.Location = new Point(22, 315);
					label5.Margin = new Padding(4, 0, 4, 0);
					label5.Name = "label5";
					label5.Size = new Size(510, 20);
					label5.TabIndex = 2;
					label5.Text = "The previous Tax Calculation Period for this company was: ";
					// 
					// lblLastTaxPeriod
					// 
					lblLastTaxPeriod.AutoSize = true;
					lblLastTaxPeriod.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
					lblLastTaxPeriod.Location = new Point(22, 354);
					lblLastTaxPeriod.Margin = new Padding(4, 0, 4, 0);
					lblLastTaxPeriod.Name = "lblLastTaxPeriod";
					lblLastTaxPeriod.Size = new Size(330, 20);
					lblLastTaxPeriod.TabIndex = 3;
					lblLastTaxPeriod.Text = "No previous Tax Calculation Periods found.";
					// 
					// label8
					// 
					label8.AutoSize = true;
					label8.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
					label8.Location = new Point(22, 389);
					label8.Margin = new Padding(4, 0, 4, 0);
					label8.Name = "label8";
					label8.Size = new Size(290, 20);
					label8.TabIndex = 4;
					label8.Text = "New Tax Calculation Description:";
					// 
					// txtDescription
					// 
					txtDescription.Location = new Point(27, 417);
					txtDescription.Margin = new Padding(4, 5, 4, 5);
					txtDescription.Name = "txtDescription";
					txtDescription.Size = new Size(288, 29);
					txtDescription.TabIndex = 5;
					// 
					// label9
					// 
					label9.AutoSize = true;
					label9.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
					label9.Location = new Point(345, 389);
					label9.Margin = new Padding(4, 0, 4, 0);
					label9.Name = "label9";
					label9.Size = new Size(90, 20);
					label9.TabIndex = 6;
					label9.Text = "Tax Rate:";
					// 
					// txtTaxRate
					// 
					txtTaxRate.Location = new Point(350, 417);
					txtTaxRate.Margin = new Padding(4, 5, 4, 5);
					txtTaxRate.Name = "txtTaxRate";
					txtTaxRate.Size = new Size(288, 29);
					txtTaxRate.TabIndex = 7;
					// 
					// label6
					// 
					label6.AutoSize = true;
					label6.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
					label6.Location = new Point(22, 465);
					label6.Margin = new Padding(4, 0, 4, 0);
					label6.Name = "label6";
					label6.Size = new Size(247, 20);
					label6.TabIndex = 8;
					label6.Text = "New Tax Calculation Period:";
					// 
					// dtpStartDate
					// 
					dtpStartDate.Enabled = false;
					dtpStartDate.Location = new Point(22, 519);
					dtpStartDate.Margin = new Padding(4, 5, 4, 5);
					dtpStartDate.Name = "dtpStartDate";
					dtpStartDate.Size = new Size(288, 29);
					dtpStartDate.TabIndex = 10;
					dtpStartDate.ValueChanged += dtpStartDate_ValueChanged;
					// 
					// label7
					// 
					label7.AutoSize = true;
					label7.Location = new Point(321, 525);
					label7.Margin = new Padding(4, 0, 4, 0);
					label7.Name = "label7";
					label7.Size = new Size(24, 21);
					label7.TabIndex = 11;
					label7.Text = "to";
					// 
					// dtpEndDate
					// 
					dtpEndDate.Location = new Point(350, 519);
					dtpEndDate.Margin = new Padding(4, 5, 4, 5);
					dtpEndDate.Name = "dtpEndDate";
					dtpEndDate.Size = new Size(288, 29);
					dtpEndDate.TabIndex = 12;
					dtpEndDate.ValueChanged += dtpEndDate_ValueChanged;
					// 
					// btnBack
					// 
					btnBack.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
					btnBack.Enabled = false;
					btnBack.Location = new Point(483, 711);
					btnBack.Margin = new Padding(4, 5, 4, 5);
					btnBack.Name = "btnBack";
					btnBack.Size = new Size(112, 37);
					btnBack.TabIndex = 3;
					btnBack.Text = "Back";
					btnBack.UseVisualStyleBackColor = true;
					btnBack.Click += btnBack_Click;
					// 
					// btnEditDetails
					// 
					btnEditDetails.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
					btnEditDetails.Enabled = false;
					btnEditDetails.Location = new Point(18, 711);
					btnEditDetails.Margin = new Padding(4, 5, 4, 5);
					btnEditDetails.Name = "btnEditDetails";
					btnEditDetails.Size = new Size(196, 37);
					btnEditDetails.TabIndex = 4;
					btnEditDetails.Text = "Edit Details...";
					btnEditDetails.UseVisualStyleBackColor = true;
					btnEditDetails.Click += btnEditDetails_Click;
					// 
					// simpleButton1
					// 
					simpleButton1.Location = new Point(371, 418);
					simpleButton1.Name = "simpleButton1";
					simpleButton1.Size = new Size(301, 34);
					simpleButton1.TabIndex = 11;
					simpleButton1.Text = "simpleButton1";
					simpleButton1.Click += simpleButton1_Click;
					// 
					// TaxCalculationWizard
					// 
					AcceptButton = btnFinish;
					AutoScaleDimensions = new SizeF(9F, 21F);
					AutoScaleMode = AutoScaleMode.Font;
					CancelButton = btnCancel;
					ClientSize = new Size(735, 767);
					Controls.Add(btnEditDetails);
					Controls.Add(btnBack);
					Controls.Add(btnCancel);
					Controls.Add(btnFinish);
					Controls.Add(grpStep1);
					Controls.Add(grpStep2);
					IconOptions.Icon = (Icon)resources.GetObject("TaxCalculationWizard.IconOptions.Icon");
					Margin = new Padding(6, 8, 6, 8);
					MaximizeBox = false;
					MaximumSize = new Size(1024, 1024);
					MinimizeBox = false;
					MinimumSize = new Size(490, 502);
					Name = "TaxCalculationWizard";
					StartPosition = FormStartPosition.CenterParent;
					Text = "Tax Calculation Wizard";
					this.Load += TCWizard_Load;
					grpStep1.ResumeLayout(false);
					grpStep1.PerformLayout();
					((ISupportInitialize)pictureBox1).EndInit();
					grpStep2.ResumeLayout(false);
					grpStep2.PerformLayout();
					((ISupportInitialize)pictureBox2).EndInit();
					ResumeLayout(false);
				}
				catch (Exception ex)
				{
					FrameworkTrace.LogException(ex);
					throw;
				}
				finally { }
			}
		}

		#endregion

		private GroupBox grpStep1;
		private Label lblHeading;
		private PictureBox pictureBox1;
		private ComboBox ddlCompany;
		private Label label4;
		private ComboBox ddlCompanyGroup;
		private Label label3;
		private Label lblText;
		private Button btnFinish;
		private Button btnCancel;
		private GroupBox grpStep2;
		private TextBox txtTaxRate;
		private Label label9;
		private TextBox txtDescription;
		private Label label8;
		private Label label7;
		private Label lblLastTaxPeriod;
		private DateTimePicker dtpEndDate;
		/// <summary>
		/// Its Tag holds the start date that Step2 actually uses, which can differ from the shown
		/// Value.
		/// </summary>
		private DateTimePicker dtpStartDate;
		private Label label6;
		private Label label5;
		private Label label10;
		private PictureBox pictureBox2;
		private Button btnBack;
		private Label label11;
		private Label label12;
		private ComboBox ddlTaxYear;
		private Label label15;
		private ListView lvCalculations;
		private ColumnHeader chCalc;
		private Label lblTaxYearDates;
		private ColumnHeader chStart;
		private ColumnHeader chEnd;
		private Label label2;
		private Label label1;
		private CheckBox chkMonthEnd;
		private ColumnHeader chState;
		private Button btnEditDetails;
		private DevExpress.XtraEditors.SimpleButton simpleButton1;
		#endregion

		#region Logging	
		/// <summary>
		/// A single logger shared by every instance of the form.
		/// </summary>
		static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(TaxCalculationWizard));
		#endregion
	}
}
