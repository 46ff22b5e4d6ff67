/*
 * Provides static helpers for a WinForms grid: tinting colours, drawing rounded ridged outlines,
 * adding per-row action button columns, and colouring empty cells. CellHistoryRegister records
 * which (row, column) positions hold data cells and how far they extend. SkinCalulation takes its
 * gap list and paints each unrecorded cell active or inactive from the row's Annotation.
 * AddFunctionsCells adds three frozen button columns, styles each row from the Row object in its
 * Tag, then drops any column no row used. The skin ID lives in a static field that Init loads from
 * user settings and SetSkinID writes back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Utilities.Configuration;

namespace RenveFen.Client.Helpers
{
	public static class GraphicsHelpers
	{

		#region Methods
		
		/// <summary>
		/// Multiplies each RGB channel by tintAmount, truncating and capping at 255, and keeps
		/// alpha; with R = 200, a tint of 1.5 gives 300, capped to 255, and 0.5 gives 100.
		/// </summary>
		public static Color TintColour(this Color color, float tintAmount)
		{

			int red = Math.Min((int)(color.R * tintAmount), 255);
			int green = Math.Min((int)(color.G * tintAmount), 255);
			int blue = Math.Min((int)(color.B * tintAmount), 255);

			

			return Color.FromArgb(color.A, red, green, blue);
		}



		
		
		

		/// <summary>
		/// Keys records by (row, column) and tracks the largest row and column seen, so the
		/// occupied area is the rectangle from (0,0) to (TopRow, TopCol).
		/// </summary>
		public class CellHistoryRegister
		{
			public class CellHistoryRegisterRecord
			{
				public int CellRow = -1;
				public int CellCol = -1;
				public int DataCell = -1;

				public CellHistoryRegisterRecord(int Row, int Col, int CellID)
				{
					CellRow = Row;
					CellCol = Col;
					DataCell = CellID;
				}
			}
			private Dictionary<KeyValuePair<int, int>, CellHistoryRegisterRecord> Cells = new Dictionary<KeyValuePair<int, int>, CellHistoryRegisterRecord>();
			/// <summary>
			/// Starts at -1 so that, before any AddCell, the loops in GetGapCells never run and no
			/// gaps are reported.
			/// </summary>
			private int TopRow = -1;
			private int TopCol = -1;
			
			public void AddCell(int Row,int Col, int cellID)
			{
				if (Row > TopRow)
				{
					TopRow = Row;
				}
				if (Col > TopCol)
				{
					TopCol = Col;
				}



				

				CellHistoryRegisterRecord rec = new CellHistoryRegisterRecord(Row, Col, cellID);

				// Indexer assignment means adding the same position twice replaces the earlier
				// record instead of throwing.
				Cells[new KeyValuePair<int,int>(Row,Col)] = rec;



			}

			private bool ContainsCell(int Row, int Col)
			{
				return(Cells.ContainsKey(new KeyValuePair<int, int>(Row, Col)));
			}

			/// <summary>
			/// Scans every entry linearly, so each call costs time in proportion to the number of
			/// recorded cells.
			/// </summary>
			public bool HasCellInRow(int Row)
			{
				foreach(var x in Cells)
				{
					if (x.Key.Key == Row)
					{
						return true;
					}
				}

				return false;
			}


			/// <summary>
			/// Returns each position inside the tracked rectangle that has no record, with DataCell
			/// set to -1; after adding (0,0) and (1,2), TopRow is 1 and TopCol is 2, so the gaps
			/// are (0,1), (0,2), (1,0) and (1,1).
			/// </summary>
			public List<CellHistoryRegisterRecord> GetGapCells()
			{

				List<CellHistoryRegisterRecord> gapCells = new List<CellHistoryRegisterRecord>();

				for (int row = 0; row<=TopRow;row++)
				{

					for (int col = 0; col<=TopCol; col++)
					{
						if (!ContainsCell(row, col))
						{
							// this cell is not in the list
							CellHistoryRegisterRecord rec = new CellHistoryRegisterRecord(row, col, -1);
							gapCells.Add(rec);
						}
					}

				}

				return gapCells;

			}


			/// <summary>
			/// Copies the stored records into a new list, in the dictionary's enumeration order.
			/// </summary>
			public List<CellHistoryRegisterRecord> GetCells()
			{
				List<CellHistoryRegisterRecord> Records = new List<CellHistoryRegisterRecord>();
				
				foreach(var x in Cells)
				{
					Records.Add(x.Value);
				}

				return Records;
			}
		}


		#endregion


		/// <summary>
		/// Draws the same rounded path twice, a 4-pixel pen and then a 1-pixel pen over it, giving
		/// a thin line centred on a thick band. Before building the path, it shrinks the width by 2
		/// and the height by 1. The AntiAlias mode stays set on the caller's Graphics afterwards.
		/// </summary>
		public static void DrawRoundRecRidged(Graphics graphics, Rectangle cellBounds, Color ThickColour, Color ThinColour)
        {
			graphics.SmoothingMode = SmoothingMode.AntiAlias;

			Rectangle rect= cellBounds;
			rect.X = cellBounds.X;
			rect.Y = cellBounds.Y;
			rect.Width -= 2;
			rect.Height -= 1;


			graphics.DrawPath(new Pen(ThickColour, 4), GraphicsHelpers.RoundedRect(rect, 5));

			// then a thin line on top of the thick line
			graphics.DrawPath(new Pen(ThinColour, 1), GraphicsHelpers.RoundedRect(rect, 5));
		}

		/// <summary>
		/// Rows with an action get zero padding and a Tag naming it ("Add", "Delete", "Up" or
		/// "Down"). Rows without one get 100-pixel padding, an empty Tag and the control background
		/// colour.
		/// </summary>
		public static void AddFunctionsCells(RedrawingDataGridView gridView)
		{

			// add functions cells

			/////////////////////////////////////////////////////////////
			// Add / Delete Column /////////////////////////////////////
			DataGridViewButtonColumn ADColumn = new DataGridViewButtonColumn
			{
				Name = "_Add",
				Text = "",
				Frozen = true,
				ValueType = typeof(string),
				DisplayIndex =0,
				Width=20,
				DefaultCellStyle = new DataGridViewCellStyle()
				{
					Padding = new Padding(100, 100, 0, 0),
					BackColor = Color.Black
				},
				HeaderText = ""


			};




			/////////////////////////////////////////////////////////////
			// UP COLUMN  FUNCTION //////////////////////////////////////

			DataGridViewButtonColumn UpColumn = new DataGridViewButtonColumn
			{
				Name = "_Up",
				Text = "",
				Frozen = true,
				ValueType = typeof(string),
				DisplayIndex = 1,
				Width = 15,
				DefaultCellStyle = new DataGridViewCellStyle()
				{
					Padding = new Padding(100, 100, 0, 0),
					BackColor = SystemColors.Control
				},
				HeaderText = ""
			};



			/////////////////////////////////////////////////////////
			/// DOWN COLUMN FUNCTION /////////

			DataGridViewButtonColumn DownColumn = new DataGridViewButtonColumn
			{
				Name = "_Down",
				Text = "",
				Frozen = true,
				ValueType = typeof(string),
				DisplayIndex = 2,
				Width = 15,
				DefaultCellStyle = new DataGridViewCellStyle()
				{
					Padding = new Padding(100, 100, 0, 0),
					BackColor = SystemColors.ControlDark
				},
				HeaderText = ""
			};

			// The columns must be added before the row loop, because looking up r.Cells by column
			// name needs the column to exist.
			gridView.Columns.Add(ADColumn);
			gridView.Columns.Add(UpColumn);
			gridView.Columns.Add(DownColumn);

		
			// These record whether at least one row used each column, which decides at the end
			// which columns stay.
			bool foundAdd = false;
			bool foundUp = false;
			bool foundDown = false;



			// for each row in view 
			foreach (DataGridViewRow r in gridView.Rows)
			{
				// if the tag is null, then this is a Tab / Subtotal etc, so no add/delete is needed, just padd the values

				if (r.Tag == null)
				{

					// set the paddign for each of the columns

					(r.Cells["_Add"] as DataGridViewButtonCell).Style.Padding = new Padding(100, 100, 0, 0);
					(r.Cells["_Up"] as DataGridViewButtonCell).Style.Padding = new Padding(100, 100, 0, 0);
					(r.Cells["_Down"] as DataGridViewButtonCell).Style.Padding = new Padding(100, 100, 0, 0);



					(r.Cells["_Add"] as DataGridViewButtonCell).Style.BackColor = System.Drawing.SystemColors.Control;
					(r.Cells["_Up"] as DataGridViewButtonCell).Style.BackColor = System.Drawing.SystemColors.Control;
					(r.Cells["_Down"] as DataGridViewButtonCell).Style.BackColor = System.Drawing.SystemColors.Control;
					continue;
				}
				else
				{
					// A non-null Tag is cast straight to Row, so every tagged row is expected to
					// hold a Row.
					Row row = (Row)r.Tag;

					// if add / delete
					if (row.LocalData.ContainsKey("AddDelete"))
					{
						AddDelete adflg = row.LocalData["AddDelete"] as AddDelete;

						// Delete wins when both flags are set: Add true with Delete true falls to
						// the "Delete" branch.
						if (adflg.Add==true && adflg.Delete==false)
						{
							foundAdd = true;
							(r.Cells["_Add"] as DataGridViewButtonCell).Tag = "Add";
							(r.Cells["_Add"] as DataGridViewButtonCell).Style.Padding = new Padding(0, 0, 0, 0);

						}
						else if (adflg.Delete==true)
						{
							foundAdd = true;
							(r.Cells["_Add"] as DataGridViewButtonCell).Tag = "Delete";
							(r.Cells["_Add"] as DataGridViewButtonCell).Style.Padding = new Padding(0, 0, 0, 0);

						}
						else
						{
							(r.Cells["_Add"] as DataGridViewButtonCell).Tag = "";
							(r.Cells["_Add"] as DataGridViewButtonCell).Style.Padding = new Padding(100, 100, 0, 0);
							(r.Cells["_Add"] as DataGridViewButtonCell).Style.BackColor = System.Drawing.SystemColors.Control;

						}
					}

					// Rows whose LocalData lacks "Move" keep the column's default style for the Up
					// and Down cells.
					if (row.LocalData.ContainsKey("Move"))
					{
						Move moveFlags = row.LocalData["Move"] as Move;

						if (moveFlags.Up)
						{
							foundUp = true;
							(r.Cells["_Up"] as DataGridViewButtonCell).Tag = "Up";
							(r.Cells["_Up"] as DataGridViewButtonCell).Style.Padding = new Padding(0, 0, 0, 0);

						}
						else
						{
							(r.Cells["_Up"] as DataGridViewButtonCell).Tag = "";
							(r.Cells["_Up"] as DataGridViewButtonCell).Style.Padding = new Padding(100, 100, 0, 0);
							(r.Cells["_Up"] as DataGridViewButtonCell).Style.BackColor = System.Drawing.SystemColors.Control;

						}

						if (moveFlags.Down)
						{
							foundDown = true;
							(r.Cells["_Down"] as DataGridViewButtonCell).Style.Padding = new Padding(0, 0, 0, 0);
							(r.Cells["_Down"] as DataGridViewButtonCell).Tag = "Down";
						}
						else
						{
							(r.Cells["_Down"] as DataGridViewButtonCell).Style.Padding = new Padding(100, 100, 0, 0);
							(r.Cells["_Down"] as DataGridViewButtonCell).Style.BackColor = System.Drawing.SystemColors.Control;
							(r.Cells["_Down"] as DataGridViewButtonCell).Tag = "";
						}


					}

				}
			
			
			
			}

			// so here we drop the columns we didnt use

			if (foundAdd==false)
            {
				// A column is removed only after every row has been checked, so it survives if
				// even one row set an action in it.
				gridView.Columns.Remove(ADColumn);
            }
			if (foundUp == false)
			{
				gridView.Columns.Remove(UpColumn);
			}
			if (foundDown == false)
			{
				gridView.Columns.Remove(DownColumn);
			}


		}



		/// <summary>
		/// Every gap cell must lie inside gridView's rows and columns, since they are indexed
		/// directly. Gaps in rows with no recorded cell turn inactive. Gaps in rows with a null Tag
		/// are left as they are. Otherwise a gap turns active only when the row has a non-null,
		/// populated Annotation.
		/// </summary>
		public static void SkinCalulation(CellHistoryRegister historyRegister, RedrawingDataGridView gridView)
		{
			// So here we just need to calculate the colour of every gap cell in the datagridview




			foreach (var rec in historyRegister.GetGapCells())
			{

				// Because HasCellInRow scans all records, this check costs gaps times recorded
				// cells over the whole loop.
				if (!historyRegister.HasCellInRow(rec.CellRow))
				{
					// if the row is blank, then
					// lets not waste  the time

					gridView.Rows[rec.CellRow].Cells[rec.CellCol].Style.BackColor = InactiveCellColor;
					continue;
				}


				// Rows with a null Tag are skipped without any colour change, unlike the empty
				// rows above, which turn inactive.
				if (gridView.Rows[rec.CellRow].Tag == null)
				{
					continue;
				}
				Row r = (Row)gridView.Rows[rec.CellRow].Tag;

				if (r.LocalData.ContainsKey("Annotation"))
				{
					// now we know there is an annotation tag, has it real data ?
					Annotation annotation = r.LocalData["Annotation"] as Annotation;
					// The as cast gives null when the stored value is not an Annotation, and that
					// case is coloured inactive like a missing key.
					if (annotation != null)
					{
						// so there is really an annotation
						if (annotation.IsPopulated)
						{
							gridView.Rows[rec.CellRow].Cells[rec.CellCol].Style.BackColor = ActiveCellColor;
						}
						else
						{
							gridView.Rows[rec.CellRow].Cells[rec.CellCol].Style.BackColor = InactiveCellColor;
						}

					
					}

					else
					{
						gridView.Rows[rec.CellRow].Cells[rec.CellCol].Style.BackColor = InactiveCellColor;
					}
					
				
				}
				else
				{
					gridView.Rows[rec.CellRow].Cells[rec.CellCol].Style.BackColor = InactiveCellColor;
				}

			}

		}



	
		#region Variables

		#region Colours

		// Yucky grey - used for inactive
		private static Color InactiveCellColor = SystemColors.MenuBar;
		// white - used for active
		private static Color ActiveCellColor = SystemColors.ControlLightLight;


		#endregion

		// Skin
		private static int SkinID = 0;



		#endregion
		#region Methods

		/// <summary>
		/// Creates rounded rectangles based on the region provided. Useful for rounded buttons!
		/// </summary>
		/// <param name="bounds">The region to be turned into a rectangle</param>
		/// <param name="radius">Radius of curve</param>
		/// <returns>GraphicsPath</returns>
		public static GraphicsPath RoundedRect(Rectangle bounds, int radius)
		{
			// Clamps the corner size to half the height, and each arc box is twice that; at height
			// 20 with radius 5 the box is 10 by 10, while at height 6 the clamp gives 3 and a 6 by
			// 6 box spanning the full height.
			int diameter = radius;

			if (diameter > bounds.Height / 2)
            {
				diameter = bounds.Height / 2;
            }

			int size = diameter * 2;
			Size arcSize = new Size(size, size);
			Rectangle arc = new Rectangle(bounds.Location, arcSize);
			GraphicsPath path = new GraphicsPath();

			// This tests the original radius rather than the clamped value, so only a requested
			// radius of 0 gives a plain rectangle.
			if (radius == 0)
			{
				path.AddRectangle(bounds);
				return path;
			}

			// top left arc  
			path.AddArc(arc, 180, 90);

			// top right arc  
			arc.X = bounds.Right - size;
			// Each arc sweeps 90 degrees clockwise, and the box moves corner to corner, so
			// consecutive arcs join by straight edges.
			path.AddArc(arc, 270, 90);

			// bottom right arc  
			arc.Y = bounds.Bottom - size;
			path.AddArc(arc, 0, 90);

			// bottom left arc 
			arc.X = bounds.Left;
			path.AddArc(arc, 90, 90);

			// Closing the figure adds the left edge from the bottom-left arc back to the start of
			// the top-left arc.
			path.CloseFigure();

			return path;
		}


		#endregion

		#region User functions

		/// <summary>
		/// Gets the local values for colour, skin etc.
		/// </summary>
		public static void Init()
		{
			// Until Init runs, SkinID stays at its initial 0.
			SkinID = RenveFenUserSettingsManager.Instance.CurrentSettings.SkinId;
		}

		/// <summary>
		/// Saves the user settings.
		/// </summary>
		public static void SaveUserSettings()
		{
			RenveFenUserSettingsManager.Instance.CurrentSettings.SkinId = SkinID;
			// The value is copied into the settings object first, so SaveSettings persists the
			// current skin.
			RenveFenUserSettingsManager.Instance.SaveSettings();
		}

		/// <summary>
		/// Gets the ID of the skin to use.
		/// </summary>
		/// <returns>int</returns>
		public static int GetSkinID()
		{

			return SkinID;
		}

		/// <summary>
		/// Sets the ID of the skin to use.
		/// </summary>
		/// <param name="ID"></param>
		public static void SetSkinID(int ID)
		{
			// Every call persists the settings at once, so setting the skin repeatedly writes the
			// settings each time.
			SkinID = ID;
			SaveUserSettings();
		}

		#endregion
	}
}
