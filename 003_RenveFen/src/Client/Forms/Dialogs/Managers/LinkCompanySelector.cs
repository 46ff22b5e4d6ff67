/*
 * Shows the companies the server returns for the group in UserGroupID and lets the user pick one
 * or more of them. On Load, LoadXML posts the group ID to the server and parses the returned XML
 * into a company list. PopulateCompanies then turns each company into a list row tagged with its
 * object. Select, a double-click or Enter pass the selected rows through DoSelect, which stores
 * their companies in SelectedCompanies, sets DialogResult to OK and closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Utilities.Xml;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;

namespace RenveFen.Client.Forms.Dialogs.Managers
{
	public class LinkCompanySelector : AutoCloseBaseForm
	{
		/// <summary>
		/// Sent as the only request parameter in LoadXML during Load, so it must be set before the
		/// form is shown.
		/// </summary>
		private int userGroupID;
		/// <summary>
		/// Stays null unless DoSelect runs with a row selected, so callers should check for
		/// DialogResult OK first.
		/// </summary>
		private List<Company> selectedCompanies;

		private IContainer components;
		private ListView lvCompany;
		private Label label1;
		private Button btnCancel;
		private Button btnSelect;
		private ColumnHeader GroupName;

		public int UserGroupID
		{
			get { return userGroupID; }
			set { userGroupID = value; }
		}

		public List<Company> SelectedCompanies
		{
			get { return selectedCompanies; }
			private set { selectedCompanies = value; }
		}

		public LinkCompanySelector()
		{
			try
			{
				InitializeComponent();
			}
			catch(Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		private void LinkCompanySelector_Load(object sender, EventArgs e)
		{
			try
			{
				LoadXML();
				PopulateCompanies();
			}
			catch(Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium);
				// A failed fetch or parse is reported and then ends the dialog without
				// DialogResult OK.
				Close();
			}
		}

		/// <summary>
		/// Filled by LoadXML and read by PopulateCompanies.
		/// </summary>
		private List<Company> ThisCompanies;

		private void LoadXML()
		{
			try
			{
				var r = new Dictionary<string, object> { { "UserGroupID", UserGroupID } };
				var xml = Utils.ServerPostCall<string>("Company/GetLinkCompanyXML", r);
				var stringReader = new StringReader(xml);
				var xmlDoc = new XPathDocument(stringReader);
				var xmlNav = xmlDoc.CreateNavigator();
				// Builds one Company per element named "cl".
				ThisCompanies = XmlHelpers.ParseAndCreateListFromXML<Company>(xmlNav, "cl");
			}
			catch(Exception ex)
			{
				throw;
			}
		}

		private void PopulateCompanies()
		{
			try
			{
				lvCompany.Items.Clear();

				foreach(var Company in ThisCompanies)
				{
					var lvi = new ListViewItem {Text = Company.Name, Tag = Company};
					lvCompany.Items.Add(lvi);
				}
				// Refilling leaves no row selected, so Select starts disabled until
				// SelectedIndexChanged re-enables it.
				btnSelect.Enabled = false;
			}
			catch(Exception ex)
			{
				throw;
			}
		}

		private void DoSelect()
		{
			try
			{
				// Keeps Enter via AcceptButton from closing the dialog when nothing is selected.
				if(lvCompany.SelectedItems.Count > 0)
				{
					var companies = new List<Company>();
					foreach(var item in lvCompany.SelectedItems)
					{
						// PopulateCompanies stored each Company as its row's Tag, so each selected
						// row maps back to its server object.
						var company = (Company) ((ListViewItem) item).Tag;
						companies.Add(company);
					}
					SelectedCompanies = companies;
					DialogResult = DialogResult.OK;
					Close();
				}
			}
			catch(Exception ex)
			{
				throw;
			}
		}

		private void btnSelect_Click(object sender, EventArgs e)
		{
			try
			{
				DoSelect();
			}
			catch(Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			try
			{
				Close();
			}
			catch(Exception ex)
			{
				throw;
			}
		}

		private void lvCompanyGroup_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				btnSelect.Enabled = lvCompany.SelectedItems.Count > 0 ? true : false;
			}
			catch(Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		private void lvCompanyGroup_ItemActivate(object sender, EventArgs e)
		{
			try
			{
				if(lvCompany.SelectedItems.Count > 0)
				{
					DoSelect();
				}
			}
			catch(Exception ex)
			{
				Program.HandleError(ex, Program.Severity.Medium);
			}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if(disposing && components != null)
				{
					components.Dispose();
				}
				base.Dispose(disposing);
			}
			catch(Exception ex)
			{
				throw;
			}
		}

		private void InitializeComponent()
		{
			lvCompany = new ListView();
			GroupName = new ColumnHeader();
			label1 = new Label();
			btnCancel = new Button();
			btnSelect = new Button();
			SuspendLayout();
			// 
			// lvCompany
			// 
			lvCompany.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			lvCompany.Columns.AddRange(new ColumnHeader[] { GroupName });
			lvCompany.FullRowSelect = true;
			lvCompany.HeaderStyle = ColumnHeaderStyle.Nonclickable;
			lvCompany.HideSelection = false;
			lvCompany.Location = new Point(12, 25);
			lvCompany.Name = "lvCompany";
			lvCompany.ShowGroups = false;
			lvCompany.Size = new Size(268, 134);
			lvCompany.Sorting = SortOrder.Ascending;
			lvCompany.TabIndex = 1;
			lvCompany.UseCompatibleStateImageBehavior = false;
			lvCompany.View = View.Details;
			lvCompany.ItemActivate += new EventHandler(lvCompanyGroup_ItemActivate);
			lvCompany.SelectedIndexChanged += new EventHandler(lvCompanyGroup_SelectedIndexChanged);
			// 
			// GroupName
			// 
			GroupName.Text = "Name";
			GroupName.Width = 200;
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.Location = new Point(12, 9);
			label1.Name = "label1";
			label1.Size = new Size(66, 13);
			label1.TabIndex = 0;
			label1.Text = "Companies :";
			// 
			// btnCancel
			// 
			btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(205, 165);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new Size(75, 23);
			btnCancel.TabIndex = 3;
			btnCancel.Text = "Cancel";
			btnCancel.UseVisualStyleBackColor = true;
			btnCancel.Click += new EventHandler(btnCancel_Click);
			// 
			// btnSelect
			// 
			btnSelect.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnSelect.Location = new Point(124, 165);
			btnSelect.Name = "btnSelect";
			btnSelect.Size = new Size(75, 23);
			btnSelect.TabIndex = 2;
			btnSelect.Text = "&Select";
			btnSelect.UseVisualStyleBackColor = true;
			btnSelect.Click += new EventHandler(btnSelect_Click);
			// 
			// LinkCompanySelector
			// 
			AcceptButton = btnSelect;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = btnCancel;
			ClientSize = new Size(292, 200);
			Controls.Add(btnSelect);
			Controls.Add(btnCancel);
			Controls.Add(label1);
			Controls.Add(lvCompany);
			MaximizeBox = false;
			Name = "LinkCompanySelector";
			StartPosition = FormStartPosition.CenterParent;
			Text = "Select Companies to Link";
			Load += new EventHandler(LinkCompanySelector_Load);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
