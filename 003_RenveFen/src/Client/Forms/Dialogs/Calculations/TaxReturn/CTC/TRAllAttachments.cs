/*
 * Lists the attachments of one calculation, lets permitted users add or delete them, and opens one
 * when it is activated. Loading sets the lock fields and calls DoRefresh, which posts to the
 * server, reads the calculation options and the document list out of LocalData, builds one icon
 * per file extension, sets button visibility, and then fills the list view. Add and delete each
 * post to the server and then call DoRefresh again, so the list is rebuilt from what the server
 * returns. ThisDocuments and Editable are set during the refresh and read later by the list and
 * selection handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using DevExpress.XtraEditors;
using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.Xml;

using Utils = RenveFen.Client.Helpers.Utils;

namespace RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn.CTC
{
	public partial class TRAllAttachments : GridBaseForm
	{
		#region Layer Variables
		public int CurrentCompanyID { get; set; }
		public int CurrentCalculationID { get; set; }
		public string CurrentCalculationType { get; set; }
		#endregion

		private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(TRAllAttachments));
		private GeneralCalcOptions ThisCalcOptions;
		private List<Document> ThisDocuments;
		private bool Editable;

		public TRAllAttachments()
		{
			InitializeComponent();
		}

		#region Base Form Events

		private void TRAllAttachments_Load(object sender, EventArgs e)
		{
			try
			{
				// The lock is keyed to the company rather than the calculation, and it must be
				// filled before DoRefresh because LoadLists sends LockInfo with its request.
				LockInfo.CalculationType = "Company";
				LockInfo.ItemID = CurrentCompanyID;
				LockInfo.Screen = "TRAttAll";
				_identity = new Dictionary<string, string>() { { "TRYearID", CurrentCalculationID.ToString() }, { "Window", "TRAllAttachments" } };
				DoRefresh();
			}
			catch (Exception ex)
			{
				Program.HandleError(ex);
			}
		}

		/// <summary>
		/// LoadLists must run before PopulateItems, which reads ThisDocuments and uses the image
		/// keys that LoadLists adds.
		/// </summary>
		public override void DoRefresh()
		{
			base.DoRefresh();
			LoadLists();
			PopulateItems();
		}

		protected override Dictionary<string, object> ProcessUpdateLocalData(XPathNavigator data)
		{
			var localData = base.ProcessUpdateLocalData(data);
			// With no data, only the base entries are returned; otherwise the options are parsed
			// from the whole node and the documents are read with the "dl" argument.
			if (data == null)
			{
				return localData;
			}
			localData["CalcOptions"] = XmlHelpers.ParseAndCreateFromXML<GeneralCalcOptions>(data);
			localData["Documents"] = XmlHelpers.ParseAndCreateListFromXML<Document>(data, "dl");
			return localData;
		}
		#endregion

		#region Page Loading and Data methods
		private void LoadLists()
		{
			ParseReceivedXML(Utils.ServerPostCall<string>("TRCalculation/GetDocumentXML", new Dictionary<string, object>() { { "TRYearID", CurrentCalculationID }, { "CalculationType", CurrentCalculationType }, { "LockInfo", LockInfo }, { "Roles", Program.Roles } }));
			// The lock ID is copied after parsing, so the later AddDocument and DeleteDocument
			// calls send it back.
			LockInfo.LockID = ThisLock.ID;

			ThisCalcOptions = (GeneralCalcOptions)LocalData["CalcOptions"];
			ThisDocuments = (List<Document>)LocalData["Documents"];

			// Load Images for the Icons
			smallImageList.Images.Clear();
			// Image keys are extensions including the dot, with the empty key used for names that
			// have no extension.
			smallImageList.Images.Add(string.Empty, Properties.Resources.blank);    // i.e. when there is no file extension
			smallImageList.Images.Add("exe", Properties.Resources.application);

			foreach (var ts in ThisDocuments)
			{
				// For example, "Report.XLSX" gives the key ".xlsx"; an icon is fetched only the
				// first time a key is seen.
				var ext = Path.GetExtension(ts.FileName).ToLowerInvariant();
				if (!string.IsNullOrEmpty(ext) && !smallImageList.Images.ContainsKey(ext))
				{
					// get associated icon temporarily

					string dir;
					// The temp subfolder is deleted and recreated for each new extension, so
					// earlier placeholder files are gone.
					dir = Path.GetTempPath() + "RenveFen\\";

					if (Directory.Exists(dir))
					{
						Directory.Delete(dir, true);
					}

					Directory.CreateDirectory(dir);

					Icon iconForFile = null;

					try
					{
						var filePath = dir + Path.GetFileName(ts.FileName);
						// An empty placeholder with the same name is created so the shell can
						// return the icon for its extension; DeleteOnClose removes it when the
						// stream is disposed.
						using var fileStream = File.Create(filePath, 8, FileOptions.DeleteOnClose);
						iconForFile = Icon.ExtractAssociatedIcon(filePath);
					}
					catch
					{
						// DO NOTHING
					}

					// On failure the blank icon is still stored under the key, so that extension
					// is not tried again.
					if (iconForFile != null)
					{
						smallImageList.Images.Add(ext, iconForFile);
					}
					else
					{
						smallImageList.Images.Add(ext, Properties.Resources.blank);
					}
				}
			}
			Workflow();
		}

		/// <summary>
		/// Both buttons start hidden and become visible only when the options are editable and the
		/// user holds at least one of the listed roles.
		/// </summary>
		private void Workflow()
		{
			//Controls all buttons functionalities
			btnAddNew.Visible = false;
			btnDelete.Visible = false;

			lvDocuments.Enabled = true;
		
			Editable = ThisCalcOptions.Editable;
			if (Editable)
			{
				// Show the Add New and Delete Buttons if user is Reviewer/Preparer or preparer (capture only)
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
				if ((Program.Roles.Contains("Preparer")) || (Program.Roles.Contains("Approver")))
				{
					btnAddNew.Visible = true;
					btnDelete.Visible = true;
				}
				lvDocuments.Enabled = true;
			}
		}

		private void PopulateItems()
		{
			lvDocuments.Items.Clear();

			foreach (var ts in ThisDocuments)
			{
				var ext = Path.GetExtension(ts.FileName);
				var lvi = new ListViewItem
				{
					Text = ts.FileName,
					Tag = ts,
					ImageKey = ext
				};
				lvDocuments.Items.Add(lvi);
			}

			// Clearing the items also clears the selection, so Delete starts disabled until the
			// selection handler enables it.
			btnDelete.Enabled = false;
		}
		#endregion

		#region Control Events
		private void btnAddNew_Click(object sender, EventArgs e)
		{
			try
			{
				// Open File Dialog
				var result = ofd.ShowDialog(this);
				// Cancelling or choosing no file still refreshes the list.
				if (string.IsNullOrEmpty(ofd.FileName) || result == DialogResult.Cancel)
				{
					DoRefresh();
					return;
				}

				var filePath = new FileInfo(ofd.FileName);
				// The bytes go through SplitFile before sending, and the open handler reverses
				// this with JoinFile. Only the file name, without its folder, is sent.
				var fileContents = FileUtils.SplitFile(ofd.FileName.RealAllBytesFileCanBeOpen());
				var fileName = filePath.Name;

				Utils.ServerPostCall<long>("TRCalculation/AddDocument",
					new Dictionary<string, object> {
							{"TRYearID", CurrentCalculationID},
							{"CalculationType", CurrentCalculationType},
							{"FileName", fileName},
							{"Document", fileContents},
							{"LockInfo", LockInfo}
					});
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
				if (XtraMessageBox.Show("Delete selected attachment?",
					"Delete Attachment?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				{
					return;
				}
				
				// Delete is enabled only while an item is selected, so the first selected item is
				// the one removed.
				var ci = (Document)lvDocuments.SelectedItems[0].Tag;

				Utils.ServerPostCall<long>("TRCalculation/DeleteDocument",
					new Dictionary<string, object>
					{
						{"TRDocumentID", ci.ID},
						{"LockInfo", LockInfo}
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
			Close();
		}

		private void lvDocuments_ItemActivate(object sender, EventArgs e)
		{
			try
			{
				var ts = (Document) lvDocuments.SelectedItems[0].Tag;

				string[] s = Utils.ServerPostCall<string[]>("TRCalculation/GetDocument", new Dictionary<string, object> { { "TRDocumentID", ts.ID } });
			
				byte[] result = FileUtils.JoinFile(s);

				var tmpPath = Path.GetTempPath(); 
				if (!Directory.Exists(tmpPath))
				{
					Directory.CreateDirectory(tmpPath);
				}

				// The file is written under its own name in the temp folder, replacing any file
				// with that name, and then opened with its associated program.
				var tempFileName = Path.Combine(tmpPath, Path.GetFileName(ts.FileName));
				File.WriteAllBytes(tempFileName, result);
				System.Diagnostics.Process.Start(tempFileName);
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
					// Delete needs both a selection and an editable calculation.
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
		#endregion
	}
}
