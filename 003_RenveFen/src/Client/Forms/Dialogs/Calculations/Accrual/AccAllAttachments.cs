/*
 * A dialog that lists the attachment documents stored on the server for one tax period and
 * calculation type, and lets the user add, delete and open them. On load it fills the lock
 * details, then DoRefresh runs LoadLists, which fetches and parses the document XML, builds one
 * icon per file extension and sets button visibility through Workflow. After that, PopulateItems
 * fills the list view. Adding or deleting posts to the server and then refreshes the whole view,
 * while opening an item downloads it to the temp folder and launches it. CurrentCompanyID,
 * CurrentTaxPeriodID and CurrentCalculationType must be set before the form loads, because the
 * load path reads them.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using System.Xml.XPath;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Client.Properties;
using RenveFen.Data.CalcOptions;
using RenveFen.Data;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities;
using RenveFen.Utilities.Xml;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual
{
	public class AccAllAttachments : GridBaseForm
	{
		private int _currentCompanyID;
		private int _currentTaxPeriodID;
		private string _currentCalculationType;

		private GeneralCalcOptions ThisCalcOptions;
		private List<Document> ThisDocuments;

		public int CurrentCompanyID { get { return _currentCompanyID; } set { _currentCompanyID = value; } }
		public int CurrentTaxPeriodID { get { return _currentTaxPeriodID; } set { _currentTaxPeriodID = value; } }
		public string CurrentCalculationType { get { return _currentCalculationType; } set { _currentCalculationType = value; } }

		private bool Editable;

		public AccAllAttachments()
		{
			InitializeComponent();
		}

        private void AccAllAttachments_Load(object sender, EventArgs e)
        {
			try
			{
				// LockInfo is filled before the refresh because LoadLists sends it to the server;
				// its LockID is only filled in after the response has been parsed.
				LockInfo.CalculationType = "Company";
				LockInfo.ItemID = CurrentCompanyID;
				LockInfo.Screen = "AccAttAll";

				_identity = new Dictionary<string, string> { { "TaxPeriodID", CurrentTaxPeriodID.ToString() }, { "Window", "AccAllAttachments" } };

				DoRefresh();
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

        public override void DoRefresh()
        {
			// LoadLists must run before PopulateItems, because PopulateItems reads ThisDocuments
			// and uses image keys that LoadLists registers.
			base.DoRefresh();

			LoadLists();
			PopulateItems();
		}

		/// <summary>
		/// Adds the calculation options and the document list (read from "dl" elements) to the base
		/// entries. LoadLists reads these two keys from LocalData by name, so they must stay in
		/// step. On null data only the base entries come back.
		/// </summary>
		protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
		{
			Dictionary<string, object> refresheddata = base.ProcessUpdateLocalData(data);

			if (data == null) return refresheddata;

			refresheddata["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<GeneralCalcOptions>(data);
			refresheddata["Documents"] = XmlHelpers.ParseAndCreateListFromXML<Document>(data, "dl");
			return refresheddata;
		}

        private void LoadLists()
		{
			try
			{
				ParseReceivedXML(Utils.ServerPostCall<string>("Calculation/GetDocumentXML", new Dictionary<string, object> {
																																{ "TaxPeriodID", CurrentTaxPeriodID },
																																{ "CalculationType", CurrentCalculationType },
																																{ "LockInfo", LockInfo },
																																{ "Roles", Program.Roles }
																															}));
				// The lock ID from the parsed response is copied into LockInfo, so later add and
				// delete calls carry it.
				LockInfo.LockID = ThisLock.ID;
				ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
				ThisDocuments = (List<Document>)LocalData["Documents"];

				// The image list is rebuilt on each refresh, and the blank image is stored under
				// an empty key so that items whose file has no extension still resolve to an
				// image.
				smallImageList.Images.Clear();
				smallImageList.Images.Add(string.Empty, Resources.blank);
				smallImageList.Images.Add("exe", Resources.application);

				foreach (Document document in ThisDocuments)
				{
					// The extension keeps its dot and is lowercased, e.g. "Report.XLSX" gives
					// ".xlsx", so each distinct extension gets one icon.
					string extension = Path.GetExtension(document.FileName).ToLowerInvariant();

					if (string.IsNullOrEmpty(extension)) continue;
					
					if (smallImageList.Images.ContainsKey(extension)) continue;
					// The temp subfolder is deleted and recreated for every new extension, which
					// wipes out whatever an earlier pass left there.
					string directory = Path.GetTempPath() + @"RenveFen\";
					if (Directory.Exists(directory)) Directory.Delete(directory, true);
					Directory.CreateDirectory(directory);
					Icon icon = null;
					try
					{
						string fullname = directory + Path.GetFileName(document.FileName);
						// An empty placeholder file is created so that the shell can resolve the
						// associated icon while the file exists. DeleteOnClose removes the file
						// when the stream closes.
						using (FileStream fs = File.Create(fullname, 8, FileOptions.DeleteOnClose))
						{
							icon = Icon.ExtractAssociatedIcon(fullname);
						}
					}
					catch { }
					// If extraction threw an error or returned nothing, the blank image is
					// registered so the key still exists.
					if (icon != null)
					{
						smallImageList.Images.Add(extension, icon);
					}
					else
					{
						smallImageList.Images.Add(extension, Resources.blank);
					}
				}

				// Workflow runs only after ThisCalcOptions is assigned, because it reads its
				// Editable flag.
				Workflow();
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		/// <summary>
		/// The add and delete buttons start hidden and are shown only when the options are editable
		/// and the user holds one of the listed roles; each role branch gives the same result.
		/// </summary>
		private void Workflow()
		{
			try
			{
				btnAddNew.Visible = false;
				btnDelete.Visible = false;
				lvDocuments.Enabled = true;

				this.Editable = ThisCalcOptions.Editable;

				if (this.Editable)
				{
					if (Program.Roles.Contains("Preparer (Capture Only)"))
					{
						btnAddNew.Visible = true;
						btnDelete.Visible = true;
					}
					if (Program.Roles.Contains("Reviewer"))
					{
						btnAddNew.Visible = true;
						btnDelete.Visible = true;
					}
					if (Program.Roles.Contains("Preparer") || Program.Roles.Contains("Approver"))
					{
						btnAddNew.Visible = true;
						btnDelete.Visible = true;
					}
					lvDocuments.Enabled = true;
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		private void PopulateItems()
		{
			try
			{
				// The list is cleared first so that a refresh does not duplicate its entries.
				lvDocuments.Items.Clear();

				foreach (Document document in ThisDocuments)
				{
					var lvi = new ListViewItem { Text = document.FileName, Tag = document };
					var extension = Path.GetExtension(document.FileName);
					// The image key matches the key registered in LoadLists, and a file without an
					// extension gets "" and shows the blank image.
					lvi.ImageKey = extension;
					lvDocuments.Items.Add(lvi);
				}

				// Repopulating drops the selection, so Delete is disabled until the selection
				// handler enables it again.
				btnDelete.Enabled = false;
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		private void btnAddNew_Click(object sender, EventArgs e)
		{
			try
			{
				DialogResult result = ofd.ShowDialog(this);
				if (!string.IsNullOrEmpty(ofd.FileName) && result != DialogResult.Cancel)
				{
					var fileInfo = new FileInfo(ofd.FileName);

					// The file bytes are split into a string array for transport;
					// lvDocuments_ItemActivate reverses this with FileUtils.JoinFile. Only the
					// bare file name is sent, not the local path.
					string[] file = FileUtils.SplitFile(ofd.FileName.RealAllBytesFileCanBeOpen());
					string fileName = fileInfo.Name;

					Utils.ServerPostCall<long>("Calculation/AddDocument", new Dictionary<string, object> {
																											{ "TaxPeriodID", CurrentTaxPeriodID },
																											{ "CalculationType", CurrentCalculationType },
																											{ "FileName", fileName },
																											{ "Document", file },
																											{"LockInfo", LockInfo }
																										});

					
				}
				// The refresh also runs when the dialog was cancelled.
				DoRefresh();
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			try
			{
				if (XtraMessageBox.Show("Delete selected attachment?", "Delete Attachment?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No) return;
				// The first selected item is used, and its Tag holds the Document assigned in
				// PopulateItems.
				var document = (Document)lvDocuments.SelectedItems[0].Tag;

				Utils.ServerPostCall<long>("Calculation/DeleteDocument", new Dictionary<string, object> {
																											{ "CalcDocumentID", document.ID },
																											{ "LockInfo", LockInfo }
																										});
				DoRefresh();
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			try
			{
				Close();
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		private void lvDocuments_ItemActivate(object sender, EventArgs e)
		{
			try
			{
				var document = (Document)lvDocuments.SelectedItems[0].Tag;

				var bytes = FileUtils.JoinFile(Utils.ServerPostCall<string[]>("Calculation/GetDocument", new Dictionary<string, object> { { "CalcDocumentID", document.ID } }));

				string filepath = Path.GetTempPath();
				if (!Directory.Exists(filepath))
				{
					Directory.CreateDirectory(filepath);
				}

				// The file is written straight into the temp root under its stored name, which
				// overwrites any existing file with the same name.
				string outpath = Path.Combine(filepath, Path.GetFileName(document.FileName));

				File.WriteAllBytes(outpath, bytes);

				// Starting a file path opens it with the application the shell associates with its
				// extension.
				System.Diagnostics.Process.Start(outpath);
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		private void lvDocuments_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			try
			{
				if (lvDocuments.SelectedIndices.Count > 0)
				{
					// Delete is enabled for a selection only when Workflow found the options
					// editable.
					btnDelete.Enabled = Editable;
				}
				else
				{
					btnDelete.Enabled = false;
				}
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Disposing the container also disposes the image list that was created with it.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private IContainer components;
		private ListView lvDocuments;
		private ToolStrip tsMain;
		private ToolStripButton btnAddNew;
		private ToolStripButton btnDelete;
		private Button btnDone;
		private OpenFileDialog ofd;
		private ImageList smallImageList;
		private ColumnHeader chName;
		private Panel pMain;

		private void InitializeComponent()
		{
			components = new Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccAllAttachments));
			lvDocuments = new ListView();
			chName = new ColumnHeader();
			smallImageList = new ImageList(components);
			tsMain = new ToolStrip();
			btnAddNew = new ToolStripButton();
			btnDelete = new ToolStripButton();
			btnDone = new Button();
			ofd = new OpenFileDialog();
			pMain = new Panel();
			tsMain.SuspendLayout();
			pMain.SuspendLayout();
			SuspendLayout();
			// 
			// lvDocuments
			// 
			lvDocuments.Columns.AddRange(new ColumnHeader[] { chName });
			lvDocuments.Dock = DockStyle.Fill;
			lvDocuments.Location = new Point(0, 25);
			lvDocuments.Name = "lvDocuments";
			lvDocuments.Size = new Size(420, 257);
			lvDocuments.SmallImageList = smallImageList;
			lvDocuments.TabIndex = 1;
			lvDocuments.UseCompatibleStateImageBehavior = false;
			lvDocuments.View = View.Details;
			lvDocuments.ItemActivate += lvDocuments_ItemActivate;
			lvDocuments.ItemSelectionChanged += lvDocuments_ItemSelectionChanged;
			// 
			// chName
			// 
			chName.Text = "Name";
			chName.Width = 360;
			// 
			// smallImageList
			// 
			smallImageList.ImageStream = (ImageListStreamer)resources.GetObject("smallImageList.ImageStream");
			smallImageList.TransparentColor = Color.Transparent;
			smallImageList.Images.SetKeyName(0, "icon-excel.gif");
			// 
			// tsMain
			// 
			tsMain.Items.AddRange(new ToolStripItem[] { btnAddNew, btnDelete });
			tsMain.Location = new Point(0, 0);
			tsMain.Name = "tsMain";
			tsMain.Size = new Size(420, 25);
			tsMain.TabIndex = 0;
			tsMain.Text = "toolStrip1";
			// 
			// btnAddNew
			// 
			btnAddNew.DisplayStyle = ToolStripItemDisplayStyle.Image;
			btnAddNew.Image = Resources.add;
			btnAddNew.ImageTransparentColor = Color.Magenta;
			btnAddNew.Name = "btnAddNew";
			btnAddNew.Size = new Size(23, 22);
			btnAddNew.Text = "Add New";
			btnAddNew.Click += btnAddNew_Click;
			// 
			// btnDelete
			// 
			btnDelete.DisplayStyle = ToolStripItemDisplayStyle.Image;
			btnDelete.Enabled = false;
			btnDelete.Image = Resources.delete;
			btnDelete.ImageTransparentColor = Color.Magenta;
			btnDelete.Name = "btnDelete";
			btnDelete.Size = new Size(23, 22);
			btnDelete.Text = "Delete";
			btnDelete.Click += btnDelete_Click;
			// 
			// btnDone
			// 
			btnDone.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnDone.DialogResult = DialogResult.Cancel;
			btnDone.Location = new Point(357, 300);
			btnDone.Name = "btnDone";
			btnDone.Size = new Size(75, 23);
			btnDone.TabIndex = 1;
			btnDone.Text = "&Done";
			btnDone.UseVisualStyleBackColor = true;
			btnDone.Click += btnCancel_Click;
			// 
			// ofd
			// 
			ofd.RestoreDirectory = true;
			ofd.SupportMultiDottedExtensions = true;
			// 
			// pMain
			// 
			pMain.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			pMain.Controls.Add(lvDocuments);
			pMain.Controls.Add(tsMain);
			pMain.Location = new Point(12, 12);
			pMain.Name = "pMain";
			pMain.Size = new Size(420, 282);
			pMain.TabIndex = 0;
			// 
			// AccAllAttachments
			// 
			AcceptButton = btnDone;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = btnDone;
			ClientSize = new Size(444, 335);
			Controls.Add(pMain);
			Controls.Add(btnDone);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "AccAllAttachments";
			StartPosition = FormStartPosition.CenterParent;
			Text = "All Calculation Attachments";
			Load += AccAllAttachments_Load;
			tsMain.ResumeLayout(false);
			tsMain.PerformLayout();
			pMain.ResumeLayout(false);
			pMain.PerformLayout();
			ResumeLayout(false);
		}
	}
}
