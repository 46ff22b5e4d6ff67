/*
 * Shows two imports of one integration definition side by side so they can be compared. On load it
 * fetches the definition's import mappings from the server and lists each one, in the same order,
 * in both combo boxes. Choosing an entry in either combo, or changing the comparison option,
 * reruns ResolveSelectedSets. That method deserializes both chosen imports, pads each table with
 * key-only rows for keys found only on the other side, and binds them to the grids. It then
 * colours rows and cells, deletes rows the option hides, and writes per-column decimal sums into
 * the labels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.DataIntegration;
using RenveFen.Helpers;
using RenveFen.Utilities;
using DevExpress.XtraEditors;

namespace RenveFen.Forms.Integration
{
	public class ImportCompare : XtraForm
	{
		private IntegrationDefinition CurrentIntegrationDefinition;
		private List<DataImportMapDefinition> ImportedDataSetsForDefinition;
		private DataTable LeftSourceData;
		private DataTable RightSourceData;
		/// <summary>
		/// Padded copies of the source tables. These are what the grids show, and filtering deletes
		/// rows from them, so each option change rebuilds them from the bytes.
		/// </summary>
		private DataTable LeftSourceDataCompare;
		private DataTable RightSourceDataCompare;
		/// <summary>
		/// Column name used as the row key everywhere; readonly, so it can only be set in the
		/// constructor.
		/// </summary>
		private readonly string KeyField = "";
		/// <summary>
		/// Maps the radio buttons. `common` keeps rows with no Tag and `difference` keeps only
		/// tagged rows, so rows that merely have changed cell values are hidden under `difference`.
		/// </summary>
		private enum DisplayDataOptions
		{
			all = 0,
			common = 1,
			difference = 2
		}

		/// <summary>
		/// Limits what the BinaryFormatter in GetTable may create. Each requested type, after array
		/// element types are peeled off, must come from DataTable's assembly (but not be DataSet),
		/// or be a core-library type in a listed namespace that is neither a delegate nor the
		/// delegate serialization holder; otherwise deserialization stops with
		/// SerializationException.
		/// </summary>
		private sealed class ImportTableBinder : SerializationBinder
		{
			private static readonly string[] AllowedCoreNamespaces = { "System", "System.Collections", "System.Globalization" };

			public override Type BindToType(string assemblyName, string typeName)
			{
				// With throwOnError false, an unresolvable name gives null, which then fails the
				// check below.
				Type type = Type.GetType(typeName + ", " + assemblyName, false);
				Type elementType = type;
				// Unwraps nested arrays, e.g. int[][] down to int, so the element type is what
				// gets checked.
				while (elementType != null && elementType.HasElementType)
				{
					elementType = elementType.GetElementType();
				}
				bool allowed = elementType != null
					&& ((elementType.Assembly == typeof(DataTable).Assembly && elementType != typeof(DataSet))
						|| (elementType.Assembly == typeof(object).Assembly
							&& AllowedCoreNamespaces.Contains(elementType.Namespace)
							&& elementType.Name != "DelegateSerializationHolder"
							&& !typeof(Delegate).IsAssignableFrom(elementType)));
				if (!allowed)
				{
					throw new SerializationException("Type not allowed in imported data: " + typeName);
				}
				return type;
			}
		}

		private IContainer components;
		private SplitContainer splitContainer1;
		private ComboBox LeftSourceCombo;
		private DataGridView GridLeft;
		private ComboBox RightSourceCombo;
		private DataGridView GridRight;
		private Label LeftTotalLabel;
		private Label RightTotalLabel;
		private GroupBox DataOptionsGroupUI;
		private RadioButton dataOptionDifference;
		private RadioButton dataOptionCommon;
		private RadioButton dataOptionAll;
		private Label LeftDiffLabel;
		private Label RightDiffLabel;

		public ImportCompare(IntegrationDefinition integrationDefinition)
		{
			InitializeComponent();
			CurrentIntegrationDefinition = integrationDefinition;
			// A definition without a unique identifier column throws a NullReferenceException
			// here.
			KeyField = CurrentIntegrationDefinition.UniqueIdentifierIntegrationColumn.Name;
			Text = "Compare Data Imports: " + CurrentIntegrationDefinition.SheetName;
		}

		private void ImportCompare_Load(object sender, EventArgs e)
		{
			LoadDefinitionImports();
		}

		/// <summary>
		/// Both combos get identical text in list order, so a combo's SelectedIndex indexes
		/// ImportedDataSetsForDefinition directly.
		/// </summary>
		private void BuildSourceLists()
		{
			LeftSourceCombo.Items.Clear();
			RightSourceCombo.Items.Clear();
			foreach (DataImportMapDefinition importedDataSetsForDefinition in ImportedDataSetsForDefinition)
			{
				LeftSourceCombo.Items.Add("Data Import " + importedDataSetsForDefinition.MapVersion + " imported on: " + importedDataSetsForDefinition.LastImportDate + "(" + importedDataSetsForDefinition.LastImportRunBy + ")");
				RightSourceCombo.Items.Add("Data Import " + importedDataSetsForDefinition.MapVersion + " imported on: " + importedDataSetsForDefinition.LastImportDate + "(" + importedDataSetsForDefinition.LastImportRunBy + ")");
			}
		}

		private void ResolveSelectedSets()
		{
			LeftSourceData = null;
			if (LeftSourceCombo.SelectedItem != null)
			{
				LeftSourceData = GetTable(ImportedDataSetsForDefinition[LeftSourceCombo.SelectedIndex]);
			}
			RightSourceData = null;
			if (RightSourceCombo.SelectedItem != null)
			{
				RightSourceData = GetTable(ImportedDataSetsForDefinition[RightSourceCombo.SelectedIndex]);
			}
			LeftSourceDataCompare = null;
			RightSourceDataCompare = null;
			// Nothing is rebound unless both sides are chosen and non-empty; in that case the
			// fields are cleared but the grids keep whatever they showed before.
			if (LeftSourceData != null && RightSourceData != null && LeftSourceData.Rows.Count != 0 && RightSourceData.Rows.Count != 0)
			{
				List<string> addedKeys = new List<string>();
				List<string> addedKeys2 = new List<string>();
				// Left keys {A,B} and right keys {B,C}: the left copy gains a blank row C
				// (addedKeys=[C]) and the right copy gains A (addedKeys2=[A]). Both then hold
				// A,B,C, and sorting by key lines their rows up by index.
				LeftSourceDataCompare = BuildDifferences(LeftSourceData, RightSourceData, out addedKeys);
				LeftSourceDataCompare.DefaultView.Sort = KeyField + " asc";
				RightSourceDataCompare = BuildDifferences(RightSourceData, LeftSourceData, out addedKeys2);
				RightSourceDataCompare.DefaultView.Sort = KeyField + " asc";
				GridLeft.SuspendLayout();
				GridRight.SuspendLayout();
				GridLeft.DataSource = LeftSourceDataCompare;
				GridRight.DataSource = RightSourceDataCompare;
				// On the left grid, C (only on the right) turns BurlyWood and A (only on the left)
				// turns Gold; both rows are tagged.
				HighlightMissingKeys(GridLeft, addedKeys, addedKeys2);
				HighlightMissingKeys(GridRight, addedKeys2, addedKeys);
				// Must run after tagging, because it skips tagged rows, and before filtering,
				// because filtering reads the tags.
				HighlightChangedValues();
				// Filters both grids. SumData runs afterwards, so the labels reflect only the rows
				// left after filtering.
				RemoveGridRows(GetUserFilterOption(), GridLeft);
				SumData();
				GridLeft.ResumeLayout();
				GridRight.ResumeLayout();
			}
		}

		private DisplayDataOptions GetUserFilterOption()
		{
			DisplayDataOptions displayDataOptions = DisplayDataOptions.all;
			if (dataOptionCommon.Checked)
			{
				displayDataOptions = DisplayDataOptions.common;
			}
			if (dataOptionDifference.Checked)
			{
				displayDataOptions = DisplayDataOptions.difference;
			}
			return displayDataOptions;
		}

		/// <summary>
		/// Scans from the end and deletes only the first matching row, so a key that appears twice
		/// loses just one row per call.
		/// </summary>
		private void RemoveRowFromTable(DataGridViewRow row, DataTable table)
		{
			string value = row.Cells[KeyField].Value.ToString();
			for (int num = table.Rows.Count - 1; num >= 0; num--)
			{
				if (table.Rows[num][KeyField].ToString() == value)
				{
					table.Rows[num].Delete();
					break;
				}
			}
		}

		/// <summary>
		/// Walks rows backwards because deleting from the bound table removes grid rows, which
		/// would shift indices not yet visited.
		/// </summary>
		private void RemoveGridRows(DisplayDataOptions option, DataGridView gridView)
		{
			if (option == DisplayDataOptions.all)
			{
				return;
			}
			for (int num = GridLeft.Rows.Count - 1; num >= 0; num--)
			{
				if (option == DisplayDataOptions.common && GridLeft.Rows[num].Tag != null)
				{
					RemoveRowFromTable(GridLeft.Rows[num], GridLeft.DataSource as DataTable);
				}
				if (option == DisplayDataOptions.difference && GridLeft.Rows[num].Tag == null)
				{
					RemoveRowFromTable(GridLeft.Rows[num], GridLeft.DataSource as DataTable);
				}
			}
			for (int num2 = GridRight.Rows.Count - 1; num2 >= 0; num2--)
			{
				if (option == DisplayDataOptions.common && GridRight.Rows[num2].Tag != null)
				{
					RemoveRowFromTable(GridRight.Rows[num2], GridRight.DataSource as DataTable);
				}
				if (option == DisplayDataOptions.difference && GridRight.Rows[num2].Tag == null)
				{
					RemoveRowFromTable(GridRight.Rows[num2], GridRight.DataSource as DataTable);
				}
			}
		}

		/// <summary>
		/// Rows whose key cell cannot be read are skipped by the empty catch and keep their current
		/// colour and Tag.
		/// </summary>
		private void HighlightMissingKeys(DataGridView gridView, List<string> KeysFor, List<string> KeysAgainst)
		{
			foreach (DataGridViewRow row in gridView.Rows)
			{
				try
				{
					string item = row.Cells[KeyField].Value.ToString();
					if (KeysFor.Contains(item))
					{
						row.DefaultCellStyle.BackColor = Color.BurlyWood;
						row.Tag = "missing";
					}
					else if (KeysAgainst.Contains(item))
					{
						row.DefaultCellStyle.BackColor = Color.Gold;
						row.Tag = "missing";
					}
					else
					{
						row.DefaultCellStyle.BackColor = Color.White;
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Pairs cells purely by row and column index, so it depends on both grids being sorted by
		/// the same key with the same columns. Comparison is on text: decimals 1.0 and 1.00 differ.
		/// </summary>
		private void HighlightChangedValues()
		{
			for (int i = 0; i < GridLeft.Rows.Count; i++)
			{
				if (GridLeft.Rows[i].Tag != null)
				{
					continue;
				}
				for (int j = 0; j < GridLeft.Columns.Count; j++)
				{
					if (j < GridRight.Columns.Count)
					{
						string text = "";
						string text2 = "";
						if (GridLeft[j, i].Value != null)
						{
							text = GridLeft[j, i].Value.ToString();
						}
						if (GridRight[j, i].Value != null)
						{
							text2 = GridRight[j, i].Value.ToString();
						}
						if (text != text2)
						{
							GridLeft[j, i].Style.BackColor = Color.YellowGreen;
							GridRight[j, i].Style.BackColor = Color.GreenYellow;
						}
					}
				}
			}
		}

		/// <summary>
		/// Each WithTable row scans all of ForTable, so cost grows with the product of the row
		/// counts. Added rows carry only the key; other cells are DBNull. Nothing is added when
		/// ForTable is empty.
		/// </summary>
		private DataTable BuildDifferences(DataTable ForTable, DataTable WithTable, out List<string> AddedKeys)
		{
			List<string> list = new List<string>();
			DataTable dataTable = ForTable.Copy();
			foreach (DataRow row in WithTable.Rows)
			{
				bool flag = false;
				foreach (DataRow row2 in ForTable.Rows)
				{
					if (row2[KeyField].ToString() == row[KeyField].ToString())
					{
						flag = true;
						break;
					}
				}
				if (!flag && ForTable.Rows.Count > 0)
				{
					DataRow dataRow = dataTable.NewRow();
					dataRow[KeyField] = row[KeyField];
					list.Add(row[KeyField].ToString());
					dataTable.Rows.Add(dataRow);
				}
			}
			AddedKeys = list;
			return dataTable;
		}

		private void LoadDefinitionImports()
		{
			// The rest of the form assumes this returns a non-null list whose order matches the
			// combo items built next.
			ImportedDataSetsForDefinition = Utils.ServerPostCall<List<DataImportMapDefinition>>("DataImportMapping/GetAllImportDataMapping", CurrentIntegrationDefinition.ID);
			BuildSourceLists();
		}

		private void LeftSourceCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			ResolveSelectedSets();
		}

		private void RightSourceCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			ResolveSelectedSets();
		}

		/// <summary>
		/// Returns null for missing or empty bytes. Otherwise it rebuilds the table with string
		/// columns, turning a column decimal when the definition column at the same index is
		/// decimal. The source table must not have more columns than the definition.
		/// </summary>
		public DataTable GetTable(DataImportMapDefinition definition)
		{
			byte[] dataTableBytes = definition.DataTableBytes;
			if (dataTableBytes == null || dataTableBytes.Length == 0)
			{
				return null;
			}
			DataTable src;
			using (MemoryStream destFileBytes = new MemoryStream(dataTableBytes))
			{
				src = (DataTable)((IFormatter)new BinaryFormatter { Binder = new ImportTableBinder() }).Deserialize(destFileBytes);
			}
			DataTable dataTable = new DataTable();
			int num = 0;
			foreach (DataColumn column in src.Columns)
			{
				dataTable.Columns.Add(column.ColumnName);
				if (CurrentIntegrationDefinition.Columns[num].Type == IntegrationColumnType.Decimal)
				{
					dataTable.Columns[num].DataType = Type.GetType("System.Decimal");
				}
				num++;
			}
			// ImportRow throws when a value cannot convert to its column's type; the catch re-adds
			// such a row with DBNull in its unparsable decimal cells.
			foreach (DataRow row in src.Rows)
			{
				try
				{
					dataTable.ImportRow(row);
				}
				catch
				{
					// A decimal cell that holds no number is left empty, so the row is still compared.
					dataTable.Rows.Add(row.ItemArray.Select((value, i) => dataTable.Columns[i].DataType == typeof(decimal) && !decimal.TryParse(value.ToString(), out _) ? DBNull.Value : value).ToArray());
				}
			}
			return dataTable;
		}

		/// <summary>
		/// Example: left Amount total 10.00 and right 7.50 give left COMPARED "Amount: 2.50" and
		/// right "Amount: -2.50". Both dictionaries are keyed by the same definition's column
		/// names.
		/// </summary>
		private void SumData()
		{
			Dictionary<string, decimal> tableSum = GetTableSum(GridLeft.DataSource as DataTable);
			Dictionary<string, decimal> tableSum2 = GetTableSum(GridRight.DataSource as DataTable);
			LeftTotalLabel.Text = "SUM: ";
			RightTotalLabel.Text = "SUM: ";
			LeftDiffLabel.Text = "COMPARED: ";
			RightDiffLabel.Text = "COMPARED: ";
			foreach (string key in tableSum.Keys)
			{
				LeftTotalLabel.Text = LeftTotalLabel.Text + key + ": " + tableSum[key].ToString("0.00") + " ";
			}
			foreach (string key2 in tableSum2.Keys)
			{
				RightTotalLabel.Text = RightTotalLabel.Text + key2 + ": " + tableSum2[key2].ToString("0.00") + " ";
			}
			foreach (string key3 in tableSum.Keys)
			{
				decimal num = tableSum[key3] - tableSum2[key3];
				LeftDiffLabel.Text = LeftDiffLabel.Text + key3 + ": " + num.ToString("0.00") + " ";
				num = tableSum2[key3] - tableSum[key3];
				RightDiffLabel.Text = RightDiffLabel.Text + key3 + ": " + num.ToString("0.00") + " ";
			}
		}

		/// <summary>
		/// Columns are matched to definition columns by position. Two decimal columns with the same
		/// name add into one entry. An empty or DBNull cell makes Convert.ToDecimal throw, and the
		/// catch skips it. Rows deleted by filtering also throw on read and add nothing.
		/// </summary>
		public Dictionary<string, decimal> GetTableSum(DataTable table)
		{
			Dictionary<string, decimal> dictionary = new Dictionary<string, decimal>();
			int num = 0;
			foreach (DataColumn column in table.Columns)
			{
				if (CurrentIntegrationDefinition.Columns[num].Type == IntegrationColumnType.Decimal && !dictionary.ContainsKey(CurrentIntegrationDefinition.Columns[num].Name))
				{
					dictionary.Add(CurrentIntegrationDefinition.Columns[num].Name, decimal.Zero);
				}
				num++;
			}
			foreach (DataRow row in table.Rows)
			{
				num = 0;
				foreach (DataColumn column2 in table.Columns)
				{
					if (CurrentIntegrationDefinition.Columns[num].Type == IntegrationColumnType.Decimal)
					{
						try
						{
							if (row[num] != null)
							{
								Dictionary<string, decimal> dictionary2 = dictionary;
								string name = CurrentIntegrationDefinition.Columns[num].Name;
								decimal d = dictionary2[name];
								d += Convert.ToDecimal(row[num].ToString());
								dictionary2[name] = d;
							}
						}
						catch
						{
						}
					}
					num++;
				}
			}
			return dictionary;
		}

		/// <summary>
		/// Mirrors the first visible cell onto the other grid by index, which assumes the padded,
		/// sorted tables have matching rows and columns.
		/// </summary>
		private void GridLeft_Scroll(object sender, ScrollEventArgs e)
		{
			GridRight.FirstDisplayedCell = GridRight[GridLeft.FirstDisplayedCell.ColumnIndex, GridLeft.FirstDisplayedCell.RowIndex];
		}

		private void GridRight_Scroll(object sender, ScrollEventArgs e)
		{
			GridLeft.FirstDisplayedCell = GridLeft[GridRight.FirstDisplayedCell.ColumnIndex, GridRight.FirstDisplayedCell.RowIndex];
		}

		/// <summary>
		/// Each option handler rebuilds from scratch, because an earlier filter deleted rows from
		/// the bound tables.
		/// </summary>
		private void dataOptionAll_Click(object sender, EventArgs e)
		{
			ResolveSelectedSets();
		}

		private void dataOptionCommon_Click(object sender, EventArgs e)
		{
			ResolveSelectedSets();
		}

		/// <summary>
		/// Wired to CheckedChanged rather than Click, so this fires both when Difference is checked
		/// and when it is unchecked.
		/// </summary>
		private void dataOptionDifference_CheckedChanged(object sender, EventArgs e)
		{
			ResolveSelectedSets();
		}

		/// <summary>
		/// Keys each row by the identifier column, or by its first column when that column is
		/// absent. Rows are ordered with NaturalComparer before OrderedListMerger.Merge runs with
		/// the given keep-set.
		/// </summary>
		private void DoUnifyMergeB(DataTable previousDataTable, DataTable currentDataTable, HashSet<string> _deletedKeysToKeep)
		{
			OrderedListMerger.Merge<DataRow, string>(previousDataTable.Rows.Cast<DataRow>(), currentDataTable.Rows.Cast<DataRow>(), _deletedKeysToKeep, delegate(DataRow row)
			{
				return row.Table.Columns.Contains(CurrentIntegrationDefinition.UniqueIdentifierIntegrationColumn.Name) ? row[CurrentIntegrationDefinition.UniqueIdentifierIntegrationColumn.Name].ToString() : row[0].ToString();
			}, (IEnumerable<DataRow> items, Func<DataRow, string> getKeyFunc) => items.OrderBy(getKeyFunc, new NaturalComparer()), 100);
			Console.WriteLine("Done");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Besides layout, wires the combos' SelectedIndexChanged, both grids' Scroll, All/Common
		/// Click, Difference CheckedChanged and the form's Load handler.
		/// </summary>
		private void InitializeComponent()
		{
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.LeftSourceCombo = new System.Windows.Forms.ComboBox();
			this.GridLeft = new System.Windows.Forms.DataGridView();
			this.RightSourceCombo = new System.Windows.Forms.ComboBox();
			this.GridRight = new System.Windows.Forms.DataGridView();
			this.LeftTotalLabel = new System.Windows.Forms.Label();
			this.RightTotalLabel = new System.Windows.Forms.Label();
			this.DataOptionsGroupUI = new System.Windows.Forms.GroupBox();
			this.dataOptionAll = new System.Windows.Forms.RadioButton();
			this.dataOptionCommon = new System.Windows.Forms.RadioButton();
			this.dataOptionDifference = new System.Windows.Forms.RadioButton();
			this.LeftDiffLabel = new System.Windows.Forms.Label();
			this.RightDiffLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.GridLeft)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.GridRight)).BeginInit();
			this.DataOptionsGroupUI.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.splitContainer1.Location = new System.Drawing.Point(0, 67);
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.LeftDiffLabel);
			this.splitContainer1.Panel1.Controls.Add(this.LeftTotalLabel);
			this.splitContainer1.Panel1.Controls.Add(this.LeftSourceCombo);
			this.splitContainer1.Panel1.Controls.Add(this.GridLeft);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.RightDiffLabel);
			this.splitContainer1.Panel2.Controls.Add(this.RightTotalLabel);
			this.splitContainer1.Panel2.Controls.Add(this.RightSourceCombo);
			this.splitContainer1.Panel2.Controls.Add(this.GridRight);
			this.splitContainer1.Size = new System.Drawing.Size(1231, 671);
			this.splitContainer1.SplitterDistance = 602;
			this.splitContainer1.TabIndex = 0;
			// 
			// LeftSourceCombo
			// 
			this.LeftSourceCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.LeftSourceCombo.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.LeftSourceCombo.FormattingEnabled = true;
			this.LeftSourceCombo.Location = new System.Drawing.Point(3, 0);
			this.LeftSourceCombo.Name = "LeftSourceCombo";
			this.LeftSourceCombo.Size = new System.Drawing.Size(596, 26);
			this.LeftSourceCombo.TabIndex = 1;
			this.LeftSourceCombo.SelectedIndexChanged += new System.EventHandler(this.LeftSourceCombo_SelectedIndexChanged);
			// 
			// GridLeft
			// 
			this.GridLeft.AllowUserToAddRows = false;
			this.GridLeft.AllowUserToDeleteRows = false;
			this.GridLeft.AllowUserToResizeRows = false;
			this.GridLeft.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.GridLeft.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.GridLeft.Location = new System.Drawing.Point(3, 27);
			this.GridLeft.Name = "GridLeft";
			this.GridLeft.ReadOnly = true;
			this.GridLeft.Size = new System.Drawing.Size(596, 595);
			this.GridLeft.TabIndex = 0;
			this.GridLeft.Scroll += new System.Windows.Forms.ScrollEventHandler(this.GridLeft_Scroll);
			// 
			// RightSourceCombo
			// 
			this.RightSourceCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.RightSourceCombo.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.RightSourceCombo.FormattingEnabled = true;
			this.RightSourceCombo.Location = new System.Drawing.Point(3, 0);
			this.RightSourceCombo.Name = "RightSourceCombo";
			this.RightSourceCombo.Size = new System.Drawing.Size(622, 26);
			this.RightSourceCombo.TabIndex = 1;
			this.RightSourceCombo.SelectedIndexChanged += new System.EventHandler(this.RightSourceCombo_SelectedIndexChanged);
			// 
			// GridRight
			// 
			this.GridRight.AllowUserToAddRows = false;
			this.GridRight.AllowUserToDeleteRows = false;
			this.GridRight.AllowUserToResizeRows = false;
			this.GridRight.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.GridRight.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.GridRight.Location = new System.Drawing.Point(3, 27);
			this.GridRight.Name = "GridRight";
			this.GridRight.ReadOnly = true;
			this.GridRight.Size = new System.Drawing.Size(622, 595);
			this.GridRight.TabIndex = 1;
			this.GridRight.Scroll += new System.Windows.Forms.ScrollEventHandler(this.GridRight_Scroll);
			// 
			// LeftTotalLabel
			// 
			this.LeftTotalLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.LeftTotalLabel.Location = new System.Drawing.Point(3, 625);
			this.LeftTotalLabel.Name = "LeftTotalLabel";
			this.LeftTotalLabel.Size = new System.Drawing.Size(596, 23);
			this.LeftTotalLabel.TabIndex = 2;
			this.LeftTotalLabel.Text = "Sum: (Select Left + Right Source)";
			this.LeftTotalLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// RightTotalLabel
			// 
			this.RightTotalLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.RightTotalLabel.Location = new System.Drawing.Point(3, 625);
			this.RightTotalLabel.Name = "RightTotalLabel";
			this.RightTotalLabel.Size = new System.Drawing.Size(619, 23);
			this.RightTotalLabel.TabIndex = 2;
			this.RightTotalLabel.Text = "Sum: (Select Left + Right Source)";
			this.RightTotalLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// DataOptionsGroupUI
			// 
			this.DataOptionsGroupUI.Controls.Add(this.dataOptionDifference);
			this.DataOptionsGroupUI.Controls.Add(this.dataOptionCommon);
			this.DataOptionsGroupUI.Controls.Add(this.dataOptionAll);
			this.DataOptionsGroupUI.Location = new System.Drawing.Point(6, 12);
			this.DataOptionsGroupUI.Name = "DataOptionsGroupUI";
			this.DataOptionsGroupUI.Size = new System.Drawing.Size(297, 49);
			this.DataOptionsGroupUI.TabIndex = 1;
			this.DataOptionsGroupUI.TabStop = false;
			this.DataOptionsGroupUI.Text = "Comparison:";
			// 
			// dataOptionAll
			// 
			this.dataOptionAll.AutoSize = true;
			this.dataOptionAll.Checked = true;
			this.dataOptionAll.Location = new System.Drawing.Point(34, 19);
			this.dataOptionAll.Name = "dataOptionAll";
			this.dataOptionAll.Size = new System.Drawing.Size(36, 17);
			this.dataOptionAll.TabIndex = 0;
			this.dataOptionAll.TabStop = true;
			this.dataOptionAll.Text = "All";
			this.dataOptionAll.UseVisualStyleBackColor = true;
			this.dataOptionAll.Click += new System.EventHandler(this.dataOptionAll_Click);
			// 
			// dataOptionCommon
			// 
			this.dataOptionCommon.AutoSize = true;
			this.dataOptionCommon.Location = new System.Drawing.Point(91, 19);
			this.dataOptionCommon.Name = "dataOptionCommon";
			this.dataOptionCommon.Size = new System.Drawing.Size(66, 17);
			this.dataOptionCommon.TabIndex = 0;
			this.dataOptionCommon.Text = "Common";
			this.dataOptionCommon.UseVisualStyleBackColor = true;
			this.dataOptionCommon.Click += new System.EventHandler(this.dataOptionCommon_Click);
			// 
			// dataOptionDifference
			// 
			this.dataOptionDifference.AutoSize = true;
			this.dataOptionDifference.Location = new System.Drawing.Point(180, 19);
			this.dataOptionDifference.Name = "dataOptionDifference";
			this.dataOptionDifference.Size = new System.Drawing.Size(74, 17);
			this.dataOptionDifference.TabIndex = 0;
			this.dataOptionDifference.Text = "Difference";
			this.dataOptionDifference.UseVisualStyleBackColor = true;
			this.dataOptionDifference.CheckedChanged += new System.EventHandler(this.dataOptionDifference_CheckedChanged);
			// 
			// LeftDiffLabel
			// 
			this.LeftDiffLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.LeftDiffLabel.Location = new System.Drawing.Point(3, 648);
			this.LeftDiffLabel.Name = "LeftDiffLabel";
			this.LeftDiffLabel.Size = new System.Drawing.Size(596, 23);
			this.LeftDiffLabel.TabIndex = 2;
			this.LeftDiffLabel.Text = "Difference: (Select Left + Right Source)";
			this.LeftDiffLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// RightDiffLabel
			// 
			this.RightDiffLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.RightDiffLabel.Location = new System.Drawing.Point(3, 648);
			this.RightDiffLabel.Name = "RightDiffLabel";
			this.RightDiffLabel.Size = new System.Drawing.Size(619, 23);
			this.RightDiffLabel.TabIndex = 2;
			this.RightDiffLabel.Text = "Difference: (Select Left + Right Source)";
			this.RightDiffLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// ImportCompare
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1231, 738);
			this.Controls.Add(this.DataOptionsGroupUI);
			this.Controls.Add(this.splitContainer1);
			this.Name = "ImportCompare";
			this.Text = "ImportCompare";
			this.Load += new System.EventHandler(this.ImportCompare_Load);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.GridLeft)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.GridRight)).EndInit();
			this.DataOptionsGroupUI.ResumeLayout(false);
			this.DataOptionsGroupUI.PerformLayout();
			this.ResumeLayout(false);

		}
	}
}
