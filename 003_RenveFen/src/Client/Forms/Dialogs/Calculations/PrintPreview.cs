/*
 * Shows a print preview of a PagedPrintDocument with toolbar controls for printing, page setup,
 * zoom, page layout and fit-to scaling. The constructor binds one document to the preview control,
 * the print dialog and the page-setup dialog, so settings accepted in either dialog flow back into
 * what is previewed and printed. The zoom items set a fixed scale or auto zoom, and the pages
 * items set the grid of columns and rows the preview shows. Previous/next stepping is re-enabled
 * by the single-page layout and by window activation; the other layouts and auto zoom switch it
 * off. The fit-to boxes write FitToAcross and FitToDown on the document and then invalidate the
 * preview so it renders again.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using RenveFen.Client.Forms.Base;
using RenveFen.Client.Helpers.Components;
using RenveFen.Client.Properties;

namespace RenveFen.Client.Forms.Dialogs.Calculations;

/// <summary>
/// Summary description for PrintPreview.
/// </summary>
public class PrintPreview : AutoCloseBaseForm
{
	/// <summary>
	/// The document shared by the preview and both dialogs; page settings, landscape and fit limits
	/// are written to it directly.
	/// </summary>
	private readonly PagedPrintDocument _pdoc;

	private System.ComponentModel.IContainer components;

	private ToolStrip tsPrint;
	private ToolStripButton btnPrint;
	private ToolStripButton btnPageSetup;
	private ToolStripSeparator tssZoom;
	private ToolStripSplitButton sbtnZoom;
	private ToolStripSeparator tssPages;
	private ToolStripSplitButton sbtnPages;
	private ToolStripSeparator tssClose;
	private ToolStripButton btnClose;
	private ToolStripMenuItem tsmiZoomAuto;
	private ToolStripMenuItem tsmiZoom500;
	private ToolStripMenuItem tsmiZoom200;
	private ToolStripMenuItem tsmiZoom150;
	private ToolStripMenuItem tsmiZoom100;
	private ToolStripMenuItem tsmiZoom75;
	private ToolStripMenuItem tsmiZoom50;
	private ToolStripMenuItem tsmiZoom25;
	private ToolStripMenuItem tsmiZoom10;
	private ToolStripMenuItem tsmi1Page;
	private ToolStripMenuItem tsmi2Pages;
	private ToolStripMenuItem tsmi3Pages;
	private ToolStripMenuItem tsmi4Pages;
	private ToolStripMenuItem tsmi6Pages;
	protected internal PrintDialog pdPrint;
	protected internal PageSetupDialog psdPrint;
	protected internal PrintPreviewControl ppcMain;
	private ToolStripSeparator tssPageCount;
	private ToolStripLabel lblPageCount;
	private ToolStripTextBox txtPageCount;
	private ToolStripMenuItem tsmiAll;
	private ToolStripButton btnPrevPage;
	private ToolStripButton btnNextPage;
	private ToolStripLabel lblTotalPages;
	private ToolStripSeparator tssFitTo;
	private ToolStripLabel lblFitTo;
	private ToolStripLabel lblFitDown;
	private ToolStripLabel lblFitAcross;
	/// <summary>
	/// Fit limits typed by the user; FitPages turns 0 or any non-positive value into null, meaning
	/// no limit in that direction.
	/// </summary>
	internal ToolStripNumericTextBox txtFitAcross;
	internal ToolStripNumericTextBox txtFitDown;
	private ToolStripButton btnApplyFit;

	public PrintPreview(PagedPrintDocument pdoc)
	{
		try
		{
			InitializeComponent();

			this._pdoc             = pdoc;
			this.ppcMain.Document  = _pdoc;
			this.pdPrint.Document  = _pdoc;
			this.psdPrint.Document = _pdoc;
			// StartPage is zero-based, so the box shows it plus one; StartPage 0 shows "1".
			this.txtPageCount.Text = (ppcMain.StartPage + 1).ToString();
		}
		catch (Exception exception)
		{
			Program.HandleError(exception);
		}
	}


	/// <summary>
	/// Sizes the grid from the page count and orientation, then lets auto zoom fit it; when
	/// PageCount is null only the navigation state changes. Example with 10 pages: columns = 10 / 4
	/// = 2 and rows = 10 / 2 = 5; in portrait rows exceed columns, so they swap to 5 columns by 2
	/// rows, while in landscape the grid stays 2 by 5.
	/// </summary>
	private void ZoomToAllPages()
	{
		try
		{
			// A grid shows several pages at once, so the page box is cleared and stepping is
			// disabled.
			txtPageCount.Text       = String.Empty;
			btnNextPage.Enabled     = false;
			btnPrevPage.Enabled     = false;

			if (_pdoc.PageCount != null)
			{
				int pages = (int)_pdoc.PageCount;
				int columns, rows;

				columns = pages / 4;
				// Fewer than 4 pages gives 0 columns after integer division, which is raised to 1;
				// with 3 pages this yields 1 column and 3 rows before the swap.
				if (columns == 0) columns = 1;
				rows = pages / columns;

				if (_pdoc.PrinterSettings.DefaultPageSettings.Landscape == true)
				{
					if (columns > rows)
					{
						int t = columns;
						columns = rows;
						rows = t;
					}
				}
				else
				{
					if (rows > columns)
					{
						int t = columns;
						columns = rows;
						rows = t;
					}
				}

				ppcMain.Columns = columns;
				ppcMain.Rows    = rows;
				ppcMain.AutoZoom = true;
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	/// <summary>
	/// Shared by auto zoom and the multi-page layouts to clear the page box and disable stepping.
	/// </summary>
	private void DisableNavigationButtons()
	{
		try
		{
			txtPageCount.Text       = String.Empty;
			btnNextPage.Enabled     = false;
			btnPrevPage.Enabled     = false;
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	/// <summary>
	/// Reads both fit boxes and pushes them onto the document. Across "2" and down "0" give
	/// FitToAcross = 2 and FitToDown = null. int.Parse throws on non-numeric text, and the
	/// exception propagates to btnApplyFit_Click.
	/// </summary>
	private void FitPages()
	{
		try
		{
			int fitToAcross = int.Parse(txtFitAcross.Text);
			int fitToDown   = int.Parse(txtFitDown.Text);

			if (fitToAcross > 0)
			{
				_pdoc.FitToAcross = fitToAcross;
			}
			else
			{
				_pdoc.FitToAcross = null;
			}

			if (fitToDown > 0)
			{
				_pdoc.FitToDown = fitToDown;
			}
			else
			{
				_pdoc.FitToDown = null;
			}

			// Forces the control to render the pages again with the new fit limits.
			ppcMain.InvalidatePreview();
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void btnClose_Click(object sender, System.EventArgs e)
	{
		try
		{
			Close();
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void btnPrint_Click(object sender, System.EventArgs e)
	{
		try
		{
			try
			{
				// Seeds the dialog with the document's current printer so it opens on that
				// printer.
				this.pdPrint.PrinterSettings = _pdoc.PrinterSettings;

				// Lets the user choose a page range, which is carried back in the printer
				// settings.
				this.pdPrint.AllowSomePages = true;

				if (pdPrint.ShowDialog(this) == DialogResult.OK)
				{
					// The settings are written back before Print so the chosen printer and range
					// apply to this job.
					_pdoc.PrinterSettings = pdPrint.PrinterSettings;
					_pdoc.Print();
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void btnPageSetup_Click(object sender, System.EventArgs e)
	{
		bool originalLandscape;

		try
		{
			try
			{
				// Captured before the dialog opens so an orientation change can be detected
				// afterwards.
				originalLandscape = _pdoc.DefaultPageSettings.Landscape;
				psdPrint.PageSettings   = _pdoc.DefaultPageSettings;
				psdPrint.PrinterSettings= _pdoc.PrinterSettings;

				if (psdPrint.ShowDialog(this) == DialogResult.OK)
				{
					_pdoc.DefaultPageSettings = psdPrint.PageSettings;
					_pdoc.PrinterSettings     = psdPrint.PrinterSettings;

					if (_pdoc.DefaultPageSettings.Landscape != originalLandscape)
					{
						// The document's own Landscape property is updated only when the dialog
						// changed the orientation.
						_pdoc.Landscape = _pdoc.DefaultPageSettings.Landscape;
					}
					// Renders the preview again with the new margins, paper or orientation.
					ppcMain.InvalidatePreview();
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	/// <summary>
	/// Clicking the button part of the split button does the same as the Auto menu item.
	/// </summary>
	private void sbtnZoom_ButtonClick(object sender, System.EventArgs e)
	{
		try
		{
			try
			{
				DisableNavigationButtons();
				this.ppcMain.AutoZoom       = true;
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void tsmiZoomAuto_Click(object sender, System.EventArgs e)
	{
		try
		{
			try
			{
				DisableNavigationButtons();
				this.ppcMain.AutoZoom       = true;
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void tsmiZoom500_Click(object sender, System.EventArgs e)
	{
		try
		{
			try
			{
				// Zoom is a scale factor where 1.0 is 100%; assigning it turns off the control's
				// auto zoom.
				this.ppcMain.Zoom           = 5.0;
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void tsmiZoom200_Click(object sender, System.EventArgs e)
	{
		try
		{
			try
			{
				this.ppcMain.Zoom           = 2.0;
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void tsmiZoom150_Click(object sender, System.EventArgs e)
	{
		try
		{
			try
			{
				this.ppcMain.Zoom           = 1.5;
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void tsmiZoom100_Click(object sender, System.EventArgs e)
	{
		try
		{
			try
			{
				this.ppcMain.Zoom           = 1.0;
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void tsmiZoom75_Click(object sender, System.EventArgs e)
	{
		try
		{
			try
			{
				this.ppcMain.Zoom           = 0.75;
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void tsmiZoom50_Click(object sender, System.EventArgs e)
	{
		try
		{
			try
			{
				this.ppcMain.Zoom           = 0.5;
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void tsmiZoom25_Click(object sender, System.EventArgs e)
	{
		try
		{
			try
			{
				this.ppcMain.Zoom           = 0.25;
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void tsmiZoom10_Click(object sender, System.EventArgs e)
	{
		try
		{
			try
			{
				this.ppcMain.Zoom           = 0.1;
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void sbtnPages_ButtonClick(object sender, System.EventArgs e)
	{
		try
		{
			try
			{
				// Clicking the button part of the pages split button does the same as the All
				// Pages item.
				ZoomToAllPages();
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void tsmi1Page_Click(object sender, System.EventArgs e)
	{
		try
		{
			try
			{
				// Returns to the first page and re-enables stepping, since only this layout shows
				// a single current page.
				this.ppcMain.StartPage      = 0;
				this.txtPageCount.Text      = "1";

				this.btnNextPage.Enabled    = true;
				this.btnPrevPage.Enabled    = true;
				this.ppcMain.Columns        = 1;
				this.ppcMain.Rows           = 1;
				this.ppcMain.AutoZoom       = true;
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void tsmi2Pages_Click(object sender, System.EventArgs e)
	{
		try
		{
			try
			{
				DisableNavigationButtons();
				this.ppcMain.Columns        = 2;
				this.ppcMain.Rows           = 1;
				this.ppcMain.AutoZoom       = true;
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void tsmi3Pages_Click(object sender, System.EventArgs e)
	{
		try
		{
			try
			{
				DisableNavigationButtons();
				this.ppcMain.Columns        = 3;
				this.ppcMain.Rows           = 1;
				this.ppcMain.AutoZoom       = true;
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void tsmi4Pages_Click(object sender, System.EventArgs e)
	{
		try
		{
			try
			{
				DisableNavigationButtons();
				// Four pages are laid out as 2 columns by 2 rows.
				this.ppcMain.Columns        = 2;
				this.ppcMain.Rows           = 2;
				this.ppcMain.AutoZoom       = true;
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void tsmi6Pages_Click(object sender, System.EventArgs e)
	{
		try
		{
			try
			{
				DisableNavigationButtons();
				// Six pages are laid out as 3 columns by 2 rows.
				this.ppcMain.Columns        = 3;
				this.ppcMain.Rows           = 2;
				this.ppcMain.AutoZoom       = true;
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void tsmiAll_Click(object sender, System.EventArgs e)
	{
		try
		{
			try
			{
				ZoomToAllPages();
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void PrintPreview_Activated(object sender, System.EventArgs e)
	{
		try
		{
			try
			{
				// Runs each time the window is activated; a null page count shows " / 0".
				this.lblTotalPages.Text  = " / " + (_pdoc.PageCount == null ? "0": _pdoc.PageCount.ToString());
				// Stepping is enabled whenever a positive page count is known.
				if ((_pdoc.PageCount != null) && (_pdoc.PageCount > 0))
				{
					this.btnNextPage.Enabled     = true;
					this.btnPrevPage.Enabled     = true;
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void btnNextPage_Click(object sender, System.EventArgs e)
	{
		try
		{
			try
			{
				// When PageCount is null the lifted comparison is false, so no step happens.
				if (ppcMain.StartPage < _pdoc.PageCount)
				{
					ppcMain.StartPage++;
					txtPageCount.Text = (ppcMain.StartPage + 1).ToString();
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void btnPrevPage_Click(object sender, System.EventArgs e)
	{
		try
		{
			try
			{
				// Stops at page index 0, so the box never shows less than "1".
				if (ppcMain.StartPage > 0)
				{
					ppcMain.StartPage--;
					txtPageCount.Text = (ppcMain.StartPage + 1).ToString();
				}
			}
			catch (Exception exception)
			{
				Program.HandleError(exception);
			}
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void txtFitAcross_Leave(object sender, System.EventArgs e)
	{
		try
		{
			// Text that is not a number, or is zero or negative, is reset to "0", which FitPages
			// treats as no limit across.
			if (!int.TryParse(txtFitAcross.Text, out int across) || across <= 0) txtFitAcross.Text = "0";
		}
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void txtFitDown_Leave(object sender, System.EventArgs e)
	{
		try
		{
			// Same normalisation as the across box: invalid or non-positive text becomes "0",
			// meaning no limit down.
			if (!int.TryParse(txtFitDown.Text, out int down) || down <= 0) txtFitDown.Text = "0";
		} 
		catch (Exception exception)
		{

			throw ;
		}
	}


	private void btnApplyFit_Click(object sender, System.EventArgs e)
	{
		try
		{
			// A parse failure or document error raised by FitPages is reported here through
			// Program.HandleError.
			FitPages();
		}
		catch (Exception exception)
		{
			Program.HandleError(exception);
		}
	}


	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		try
		{
			// The designer's components container is disposed only on an explicit Dispose, not
			// from a finalizer.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}
		catch (Exception exception)
		{

			throw ;
		}
	}
	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		try
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrintPreview));
			this.tsPrint = new System.Windows.Forms.ToolStrip();
			this.btnPrint = new System.Windows.Forms.ToolStripButton();
			this.btnPageSetup = new System.Windows.Forms.ToolStripButton();
			this.tssZoom = new System.Windows.Forms.ToolStripSeparator();
			this.sbtnZoom = new System.Windows.Forms.ToolStripSplitButton();
			this.tsmiZoomAuto = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiZoom500 = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiZoom200 = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiZoom150 = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiZoom100 = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiZoom75 = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiZoom50 = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiZoom25 = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiZoom10 = new System.Windows.Forms.ToolStripMenuItem();
			this.tssPages = new System.Windows.Forms.ToolStripSeparator();
			this.sbtnPages = new System.Windows.Forms.ToolStripSplitButton();
			this.tsmi1Page = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmi2Pages = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmi3Pages = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmi4Pages = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmi6Pages = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiAll = new System.Windows.Forms.ToolStripMenuItem();
			this.tssPageCount = new System.Windows.Forms.ToolStripSeparator();
			this.lblPageCount = new System.Windows.Forms.ToolStripLabel();
			this.btnPrevPage = new System.Windows.Forms.ToolStripButton();
			this.txtPageCount = new System.Windows.Forms.ToolStripTextBox();
			this.lblTotalPages = new System.Windows.Forms.ToolStripLabel();
			this.btnNextPage = new System.Windows.Forms.ToolStripButton();
			this.tssFitTo = new System.Windows.Forms.ToolStripSeparator();
			this.lblFitTo = new System.Windows.Forms.ToolStripLabel();
			this.txtFitAcross = new ToolStripNumericTextBox();
			this.lblFitAcross = new System.Windows.Forms.ToolStripLabel();
			this.txtFitDown = new ToolStripNumericTextBox();
			this.lblFitDown = new System.Windows.Forms.ToolStripLabel();
			this.btnApplyFit = new System.Windows.Forms.ToolStripButton();
			this.tssClose = new System.Windows.Forms.ToolStripSeparator();
			this.btnClose = new System.Windows.Forms.ToolStripButton();
			this.ppcMain = new System.Windows.Forms.PrintPreviewControl();
			this.pdPrint = new System.Windows.Forms.PrintDialog();
			this.psdPrint = new System.Windows.Forms.PageSetupDialog();
			this.tsPrint.SuspendLayout();
			this.SuspendLayout();
			// 
			// tsPrint
			// 
			this.tsPrint.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tsPrint.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnPrint,
            this.btnPageSetup,
            this.tssZoom,
            this.sbtnZoom,
            this.tssPages,
            this.sbtnPages,
            this.tssPageCount,
            this.lblPageCount,
            this.btnPrevPage,
            this.txtPageCount,
            this.lblTotalPages,
            this.btnNextPage,
            this.tssFitTo,
            this.lblFitTo,
            this.txtFitAcross,
            this.lblFitAcross,
            this.txtFitDown,
            this.lblFitDown,
            this.btnApplyFit,
            this.tssClose,
            this.btnClose});
			this.tsPrint.Location = new System.Drawing.Point(0, 0);
			this.tsPrint.Name = "tsPrint";
			this.tsPrint.Size = new System.Drawing.Size(735, 25);
			this.tsPrint.TabIndex = 0;
			this.tsPrint.Text = "Print Preview";
			// 
			// btnPrint
			// 
			this.btnPrint.Image = global::RenveFen.Client.Properties.Resources.printer;
			this.btnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Size = new System.Drawing.Size(61, 22);
			this.btnPrint.Text = "&Print...";
			this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
			// 
			// btnPageSetup
			// 
			this.btnPageSetup.Image = global::RenveFen.Client.Properties.Resources.print_setup;
			this.btnPageSetup.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnPageSetup.Name = "btnPageSetup";
			this.btnPageSetup.Size = new System.Drawing.Size(94, 22);
			this.btnPageSetup.Text = "Page &Setup...";
			this.btnPageSetup.Click += new System.EventHandler(this.btnPageSetup_Click);
			// 
			// tssZoom
			// 
			this.tssZoom.Name = "tssZoom";
			this.tssZoom.Size = new System.Drawing.Size(6, 25);
			// 
			// sbtnZoom
			// 
			this.sbtnZoom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.sbtnZoom.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiZoomAuto,
            this.tsmiZoom500,
            this.tsmiZoom200,
            this.tsmiZoom150,
            this.tsmiZoom100,
            this.tsmiZoom75,
            this.tsmiZoom50,
            this.tsmiZoom25,
            this.tsmiZoom10});
			this.sbtnZoom.Image = global::RenveFen.Client.Properties.Resources.zoom;
			this.sbtnZoom.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.sbtnZoom.Name = "sbtnZoom";
			this.sbtnZoom.Size = new System.Drawing.Size(32, 22);
			this.sbtnZoom.Text = "Zoom";
			this.sbtnZoom.ButtonClick += new System.EventHandler(this.sbtnZoom_ButtonClick);
			// 
			// tsmiZoomAuto
			// 
			this.tsmiZoomAuto.Name = "tsmiZoomAuto";
			this.tsmiZoomAuto.Size = new System.Drawing.Size(103, 22);
			this.tsmiZoomAuto.Text = "&Auto";
			this.tsmiZoomAuto.Click += new System.EventHandler(this.tsmiZoomAuto_Click);
			// 
			// tsmiZoom500
			// 
			this.tsmiZoom500.Name = "tsmiZoom500";
			this.tsmiZoom500.Size = new System.Drawing.Size(103, 22);
			this.tsmiZoom500.Text = "&500%";
			this.tsmiZoom500.Click += new System.EventHandler(this.tsmiZoom500_Click);
			// 
			// tsmiZoom200
			// 
			this.tsmiZoom200.Name = "tsmiZoom200";
			this.tsmiZoom200.Size = new System.Drawing.Size(103, 22);
			this.tsmiZoom200.Text = "&200%";
			this.tsmiZoom200.Click += new System.EventHandler(this.tsmiZoom200_Click);
			// 
			// tsmiZoom150
			// 
			this.tsmiZoom150.Name = "tsmiZoom150";
			this.tsmiZoom150.Size = new System.Drawing.Size(103, 22);
			this.tsmiZoom150.Text = "150%";
			this.tsmiZoom150.Click += new System.EventHandler(this.tsmiZoom150_Click);
			// 
			// tsmiZoom100
			// 
			this.tsmiZoom100.Name = "tsmiZoom100";
			this.tsmiZoom100.Size = new System.Drawing.Size(103, 22);
			this.tsmiZoom100.Text = "&100%";
			this.tsmiZoom100.Click += new System.EventHandler(this.tsmiZoom100_Click);
			// 
			// tsmiZoom75
			// 
			this.tsmiZoom75.Name = "tsmiZoom75";
			this.tsmiZoom75.Size = new System.Drawing.Size(103, 22);
			this.tsmiZoom75.Text = "75%";
			this.tsmiZoom75.Click += new System.EventHandler(this.tsmiZoom75_Click);
			// 
			// tsmiZoom50
			// 
			this.tsmiZoom50.Name = "tsmiZoom50";
			this.tsmiZoom50.Size = new System.Drawing.Size(103, 22);
			this.tsmiZoom50.Text = "50%";
			this.tsmiZoom50.Click += new System.EventHandler(this.tsmiZoom50_Click);
			// 
			// tsmiZoom25
			// 
			this.tsmiZoom25.Name = "tsmiZoom25";
			this.tsmiZoom25.Size = new System.Drawing.Size(103, 22);
			this.tsmiZoom25.Text = "25%";
			this.tsmiZoom25.Click += new System.EventHandler(this.tsmiZoom25_Click);
			// 
			// tsmiZoom10
			// 
			this.tsmiZoom10.Name = "tsmiZoom10";
			this.tsmiZoom10.Size = new System.Drawing.Size(103, 22);
			this.tsmiZoom10.Text = "10%";
			this.tsmiZoom10.Click += new System.EventHandler(this.tsmiZoom10_Click);
			// 
			// tssPages
			// 
			this.tssPages.Name = "tssPages";
			this.tssPages.Size = new System.Drawing.Size(6, 25);
			// 
			// sbtnPages
			// 
			this.sbtnPages.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.sbtnPages.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmi1Page,
            this.tsmi2Pages,
            this.tsmi3Pages,
            this.tsmi4Pages,
            this.tsmi6Pages,
            this.tsmiAll});
			this.sbtnPages.Image = global::RenveFen.Client.Properties.Resources.multiple_pages;
			this.sbtnPages.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.sbtnPages.Name = "sbtnPages";
			this.sbtnPages.Size = new System.Drawing.Size(32, 22);
			this.sbtnPages.Text = "Pages";
			this.sbtnPages.ButtonClick += new System.EventHandler(this.sbtnPages_ButtonClick);
			// 
			// tsmi1Page
			// 
			this.tsmi1Page.Name = "tsmi1Page";
			this.tsmi1Page.Size = new System.Drawing.Size(117, 22);
			this.tsmi1Page.Text = "&1 Page";
			this.tsmi1Page.Click += new System.EventHandler(this.tsmi1Page_Click);
			// 
			// tsmi2Pages
			// 
			this.tsmi2Pages.Name = "tsmi2Pages";
			this.tsmi2Pages.Size = new System.Drawing.Size(117, 22);
			this.tsmi2Pages.Text = "&2 Pages";
			this.tsmi2Pages.Click += new System.EventHandler(this.tsmi2Pages_Click);
			// 
			// tsmi3Pages
			// 
			this.tsmi3Pages.Name = "tsmi3Pages";
			this.tsmi3Pages.Size = new System.Drawing.Size(117, 22);
			this.tsmi3Pages.Text = "&3 Pages";
			this.tsmi3Pages.Click += new System.EventHandler(this.tsmi3Pages_Click);
			// 
			// tsmi4Pages
			// 
			this.tsmi4Pages.Name = "tsmi4Pages";
			this.tsmi4Pages.Size = new System.Drawing.Size(117, 22);
			this.tsmi4Pages.Text = "&4 Pages";
			this.tsmi4Pages.Click += new System.EventHandler(this.tsmi4Pages_Click);
			// 
			// tsmi6Pages
			// 
			this.tsmi6Pages.Name = "tsmi6Pages";
			this.tsmi6Pages.Size = new System.Drawing.Size(117, 22);
			this.tsmi6Pages.Text = "&6 Pages";
			this.tsmi6Pages.Click += new System.EventHandler(this.tsmi6Pages_Click);
			// 
			// tsmiAll
			// 
			this.tsmiAll.Name = "tsmiAll";
			this.tsmiAll.Size = new System.Drawing.Size(117, 22);
			this.tsmiAll.Text = "&All Pages";
			this.tsmiAll.Click += new System.EventHandler(this.tsmiAll_Click);
			// 
			// tssPageCount
			// 
			this.tssPageCount.Name = "tssPageCount";
			this.tssPageCount.Size = new System.Drawing.Size(6, 25);
			// 
			// lblPageCount
			// 
			this.lblPageCount.Name = "lblPageCount";
			this.lblPageCount.Size = new System.Drawing.Size(46, 22);
			this.lblPageCount.Text = "Pages : ";
			// 
			// btnPrevPage
			// 
			this.btnPrevPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnPrevPage.Enabled = false;
			this.btnPrevPage.Image = global::RenveFen.Client.Properties.Resources.triangle_left;
			this.btnPrevPage.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnPrevPage.Name = "btnPrevPage";
			this.btnPrevPage.Size = new System.Drawing.Size(23, 22);
			this.btnPrevPage.Text = "Previous Page";
			this.btnPrevPage.Click += new System.EventHandler(this.btnPrevPage_Click);
			// 
			// txtPageCount
			// 
			this.txtPageCount.Name = "txtPageCount";
			this.txtPageCount.ReadOnly = true;
			this.txtPageCount.Size = new System.Drawing.Size(50, 25);
			// 
			// lblTotalPages
			// 
			this.lblTotalPages.Name = "lblTotalPages";
			this.lblTotalPages.Size = new System.Drawing.Size(23, 22);
			this.lblTotalPages.Text = " / 1";
			// 
			// btnNextPage
			// 
			this.btnNextPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnNextPage.Enabled = false;
			this.btnNextPage.Image = global::RenveFen.Client.Properties.Resources.triangle_right;
			this.btnNextPage.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnNextPage.Name = "btnNextPage";
			this.btnNextPage.Size = new System.Drawing.Size(23, 22);
			this.btnNextPage.Text = "Next Page";
			this.btnNextPage.Click += new System.EventHandler(this.btnNextPage_Click);
			// 
			// tssFitTo
			// 
			this.tssFitTo.Name = "tssFitTo";
			this.tssFitTo.Size = new System.Drawing.Size(6, 25);
			// 
			// lblFitTo
			// 
			this.lblFitTo.Name = "lblFitTo";
			this.lblFitTo.Size = new System.Drawing.Size(39, 22);
			this.lblFitTo.Text = "Fit to :";
			// 
			// txtFitAcross
			// 
			this.txtFitAcross.Name = "txtFitAcross";
			this.txtFitAcross.Size = new System.Drawing.Size(30, 25);
			this.txtFitAcross.Text = "0";
			this.txtFitAcross.Leave += new System.EventHandler(this.txtFitAcross_Leave);
			// 
			// lblFitAcross
			// 
			this.lblFitAcross.Name = "lblFitAcross";
			this.lblFitAcross.Size = new System.Drawing.Size(45, 22);
			this.lblFitAcross.Text = "across, ";
			// 
			// txtFitDown
			// 
			this.txtFitDown.Name = "txtFitDown";
			this.txtFitDown.Size = new System.Drawing.Size(30, 25);
			this.txtFitDown.Text = "0";
			this.txtFitDown.Leave += new System.EventHandler(this.txtFitDown_Leave);
			// 
			// lblFitDown
			// 
			this.lblFitDown.Name = "lblFitDown";
			this.lblFitDown.Size = new System.Drawing.Size(40, 22);
			this.lblFitDown.Text = "down :";
			// 
			// btnApplyFit
			// 
			this.btnApplyFit.Image = global::RenveFen.Client.Properties.Resources.resize;
			this.btnApplyFit.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnApplyFit.Name = "btnApplyFit";
			this.btnApplyFit.Size = new System.Drawing.Size(54, 22);
			this.btnApplyFit.Text = "Apply";
			this.btnApplyFit.Click += new System.EventHandler(this.btnApplyFit_Click);
			// 
			// tssClose
			// 
			this.tssClose.Name = "tssClose";
			this.tssClose.Size = new System.Drawing.Size(6, 25);
			// 
			// btnClose
			// 
			this.btnClose.Image = global::RenveFen.Client.Properties.Resources.cross;
			this.btnClose.ImageTransparentColor = System.Drawing.Color.Transparent;
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(53, 22);
			this.btnClose.Text = "&Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// ppcMain
			// 
			this.ppcMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ppcMain.Location = new System.Drawing.Point(0, 25);
			this.ppcMain.Name = "ppcMain";
			this.ppcMain.Size = new System.Drawing.Size(735, 322);
			this.ppcMain.TabIndex = 1;
			// 
			// pdPrint
			// 
			this.pdPrint.UseEXDialog = true;
			// 
			// PrintPreview
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(735, 347);
			this.Controls.Add(this.ppcMain);
			this.Controls.Add(this.tsPrint);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimizeBox = false;
			this.Name = "PrintPreview";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Print Preview";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Activated += new System.EventHandler(this.PrintPreview_Activated);
			this.tsPrint.ResumeLayout(false);
			this.tsPrint.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		catch (Exception exception)
		{

			throw ;
		}
	}
	#endregion
}
