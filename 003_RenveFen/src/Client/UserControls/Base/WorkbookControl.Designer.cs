#pragma warning disable IDE0044
#pragma warning disable IDE1006

namespace RenveFen.Client.UserControls.Base
{
    /// <summary>
    /// Summary description for WorkbookControl.
    /// </summary>
    public partial class WorkbookControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
    
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkbookControl));
            tsMain = new System.Windows.Forms.ToolStrip();
            btnGo = new System.Windows.Forms.ToolStripDropDownButton();
            tssGo = new System.Windows.Forms.ToolStripSeparator();
            btnDataSheetDesignerToolStripMenuItem = new System.Windows.Forms.ToolStripDropDownButton();
            btnNewDataSheetStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            btnRedesignDataSheetStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            btnRenameDataSheetStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            btnDeleteDataSheetStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            btnImportIntoDataSheetStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            compareImportsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            btnFile = new System.Windows.Forms.ToolStripDropDownButton();
            newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            importToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            saveAttachmentsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            printPreviewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            debugModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            workbookExplorerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            btnEdit = new System.Windows.Forms.ToolStripDropDownButton();
            undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            btnInsert = new System.Windows.Forms.ToolStripDropDownButton();
            pictureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            attachmentOnSelectedCellToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            btnSheet = new System.Windows.Forms.ToolStripDropDownButton();
            insertWorksheetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            deleteWorksheetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            btnTB = new System.Windows.Forms.ToolStripDropDownButton();
            tbImportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            tbReFilterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            tbDeleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            btnReports = new System.Windows.Forms.ToolStripDropDownButton();
            manageReportsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            btnTools = new System.Windows.Forms.ToolStripDropDownButton();
            listMappableCellsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            showBalanceGroupingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            updateMappedValuesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
            showReconCellsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
            mappedCellOptionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            drawHighlightBackgroundToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            highlightBordersToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            flashHighlightsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            showIconsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            tsslFormatCount = new System.Windows.Forms.ToolStripLabel();
            tssProv = new System.Windows.Forms.ToolStripSeparator();
            tsslProv = new System.Windows.Forms.ToolStripLabel();
            tssTaxReturn = new System.Windows.Forms.ToolStripSeparator();
            tsslTaxReturn = new System.Windows.Forms.ToolStripLabel();
            tssReadOnly = new System.Windows.Forms.ToolStripSeparator();
            tsslReadOnly = new System.Windows.Forms.ToolStripLabel();
            updateIndexToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator16 = new System.Windows.Forms.ToolStripSeparator();
            tsWorkbook = new System.Windows.Forms.ToolStrip();
            btnImport = new System.Windows.Forms.ToolStripButton();
            btnSave = new System.Windows.Forms.ToolStripButton();
            btnSaveAll = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            btnInsertSheet = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
            btnPrintPreview = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            btnCut = new System.Windows.Forms.ToolStripButton();
            btnCopy = new System.Windows.Forms.ToolStripButton();
            btnPaste = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            btnUndo = new System.Windows.Forms.ToolStripButton();
            btnRedo = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            btnHyperlink = new System.Windows.Forms.ToolStripButton();
            btnSum = new System.Windows.Forms.ToolStripButton();
            btnSortAsc = new System.Windows.Forms.ToolStripButton();
            btnSortDesc = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            btnChart = new System.Windows.Forms.ToolStripButton();
            tscZoom = new System.Windows.Forms.ToolStripComboBox();
            toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            tscFont = new RenveFen.Client.Helpers.Components.ToolStripFontComboBox();
            tscFontSize = new System.Windows.Forms.ToolStripComboBox();
            tssWeight = new System.Windows.Forms.ToolStripSeparator();
            btnBold = new System.Windows.Forms.ToolStripButton();
            btnItalic = new System.Windows.Forms.ToolStripButton();
            btnUnderline = new System.Windows.Forms.ToolStripButton();
            tssJustify = new System.Windows.Forms.ToolStripSeparator();
            btnLeft = new System.Windows.Forms.ToolStripButton();
            btnCentre = new System.Windows.Forms.ToolStripButton();
            btnRight = new System.Windows.Forms.ToolStripButton();
            btnMerge = new System.Windows.Forms.ToolStripButton();
            tssFormat = new System.Windows.Forms.ToolStripSeparator();
            btnAccounting = new System.Windows.Forms.ToolStripSplitButton();
            southAfricaRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            unitedStatesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem12 = new System.Windows.Forms.ToolStripSeparator();
            otherFormatsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            btnPercent = new System.Windows.Forms.ToolStripButton();
            btnThousands = new System.Windows.Forms.ToolStripButton();
            btnIncDecimal = new System.Windows.Forms.ToolStripButton();
            btnDecDecimal = new System.Windows.Forms.ToolStripButton();
            tssColour = new System.Windows.Forms.ToolStripSeparator();
            btnFill = new System.Windows.Forms.ToolStripButton();
            btnHighlight = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            tssMappableCells = new System.Windows.Forms.ToolStripSeparator();
            btnShowAttachments = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            btnResizeCells = new System.Windows.Forms.ToolStripButton();
            tscMain = new System.Windows.Forms.ToolStripContainer();
            wbMain = new SpreadsheetGear.Windows.Forms.WorkbookView();
            fbMain = new SpreadsheetGear.Windows.Forms.FormulaBar();
            ofdImport = new System.Windows.Forms.OpenFileDialog();
            ofdTB = new System.Windows.Forms.OpenFileDialog();
            cdColour = new System.Windows.Forms.ColorDialog();
            ofdPicture = new System.Windows.Forms.OpenFileDialog();
            imagelistHighlightIcons = new System.Windows.Forms.ImageList(components);
            imageCollection1 = new DevExpress.Utils.ImageCollection(components);
            tsMain.SuspendLayout();
            tsWorkbook.SuspendLayout();
            tscMain.ContentPanel.SuspendLayout();
            tscMain.TopToolStripPanel.SuspendLayout();
            tscMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)imageCollection1).BeginInit();
            SuspendLayout();
            // 
            // tsMain
            // 
            tsMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            tsMain.ImageScalingSize = new System.Drawing.Size(20, 20);
            tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { btnGo, tssGo, btnDataSheetDesignerToolStripMenuItem, btnFile, btnEdit, btnInsert, btnSheet, btnTB, btnReports, btnTools, tsslFormatCount, tssProv, tsslProv, tssTaxReturn, tsslTaxReturn, tssReadOnly, tsslReadOnly });
            tsMain.Location = new System.Drawing.Point(0, 0);
            tsMain.Name = "tsMain";
            tsMain.Size = new System.Drawing.Size(1696, 31);
            tsMain.TabIndex = 0;
            tsMain.Text = "Main Menu";
            // 
            // btnGo
            // 
            btnGo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            btnGo.Image = (System.Drawing.Image)resources.GetObject("btnGo.Image");
            btnGo.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnGo.Name = "btnGo";
            btnGo.Size = new System.Drawing.Size(51, 28);
            btnGo.Text = "&Go...";
            btnGo.ToolTipText = "Navigate to related calculations";
            // 
            // tssGo
            // 
            tssGo.Name = "tssGo";
            tssGo.Size = new System.Drawing.Size(6, 27);
            //
            // btnDataSheetDesignerToolStripMenuItem
            btnDataSheetDesignerToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
             btnNewDataSheetStripMenuItem, btnRedesignDataSheetStripMenuItem, btnRenameDataSheetStripMenuItem, btnDeleteDataSheetStripMenuItem, btnImportIntoDataSheetStripMenuItem, compareImportsToolStripMenuItem
            });
            btnDataSheetDesignerToolStripMenuItem.Name = "btnDataSheetDesignerToolStripMenuItem";
            btnDataSheetDesignerToolStripMenuItem.Size = new System.Drawing.Size(96, 24);
            btnDataSheetDesignerToolStripMenuItem.Text = "Data&sheets";
            btnDataSheetDesignerToolStripMenuItem.ToolTipText = "Datasheets";
            // 
            // btnNewDataSheetStripMenuItem
            // 
            btnNewDataSheetStripMenuItem.Name = "btnNewDataSheetStripMenuItem";
            btnNewDataSheetStripMenuItem.Size = new System.Drawing.Size(208, 26);
            btnNewDataSheetStripMenuItem.Text = "&New";
            btnNewDataSheetStripMenuItem.Click += new System.EventHandler(btnNewDataSheetStripMenuItem_Click);
            // 
            // btnRedesignDataSheetStripMenuItem
            // 
            btnRedesignDataSheetStripMenuItem.Name = "btnRedesignDataSheetStripMenuItem";
            btnRedesignDataSheetStripMenuItem.Size = new System.Drawing.Size(208, 26);
            btnRedesignDataSheetStripMenuItem.Text = "&Redesign ";
            btnRedesignDataSheetStripMenuItem.Click += new System.EventHandler(btnRedesignDataSheetStripMenuItem_Click);
            // 
            // btnRenameDataSheetStripMenuItem
            // 
            btnRenameDataSheetStripMenuItem.Name = "btnRenameDataSheetStripMenuItem";
            btnRenameDataSheetStripMenuItem.Size = new System.Drawing.Size(208, 26);
            btnRenameDataSheetStripMenuItem.Text = "Rename";
            btnRenameDataSheetStripMenuItem.Click += new System.EventHandler(btnRenameDataSheetStripMenuItem_Click);
            // 
            // btnDeleteDataSheetStripMenuItem
            // 
            btnDeleteDataSheetStripMenuItem.Name = "btnDeleteDataSheetStripMenuItem";
            btnDeleteDataSheetStripMenuItem.Size = new System.Drawing.Size(208, 26);
            btnDeleteDataSheetStripMenuItem.Text = "&Delete ";
            btnDeleteDataSheetStripMenuItem.Click += new System.EventHandler(btnDeleteDataSheetStripMenuItem_Click);
            // 
            // btnImportIntoDataSheetStripMenuItem
            // 
            btnImportIntoDataSheetStripMenuItem.Name = "btnImportIntoDataSheetStripMenuItem";
            btnImportIntoDataSheetStripMenuItem.Size = new System.Drawing.Size(208, 26);
            btnImportIntoDataSheetStripMenuItem.Text = "&Import into ";
            btnImportIntoDataSheetStripMenuItem.Click += new System.EventHandler(btnImportIntoDataSheetStripMenuItem_Click);
            // 
            // compareImportsToolStripMenuItem
            // 
            compareImportsToolStripMenuItem.Name = "compareImportsToolStripMenuItem";
            compareImportsToolStripMenuItem.Size = new System.Drawing.Size(208, 26);
            compareImportsToolStripMenuItem.Text = "Compare Imports";
            compareImportsToolStripMenuItem.Visible = false;
            compareImportsToolStripMenuItem.Click += new System.EventHandler(compareImportsToolStripMenuItem_Click);
            // 
            // btnFile
            // 
            btnFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            btnFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { newToolStripMenuItem, importToolStripMenuItem, toolStripMenuItem1, saveToolStripMenuItem, saveAttachmentsToolStripMenuItem, toolStripMenuItem2, printPreviewToolStripMenuItem, debugModeToolStripMenuItem, workbookExplorerToolStripMenuItem });
            btnFile.Image = (System.Drawing.Image)resources.GetObject("btnFile.Image");
            btnFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnFile.Name = "btnFile";
            btnFile.Size = new System.Drawing.Size(46, 24);
            btnFile.Text = "&File";
            // 
            // newToolStripMenuItem
            // 
            newToolStripMenuItem.Name = "newToolStripMenuItem";
            newToolStripMenuItem.Size = new System.Drawing.Size(227, 26);
            newToolStripMenuItem.Text = "&New...";
            newToolStripMenuItem.Click += new System.EventHandler(newToolStripMenuItem_Click);
            // 
            // importToolStripMenuItem
            // 
            importToolStripMenuItem.Name = "importToolStripMenuItem";
            importToolStripMenuItem.Size = new System.Drawing.Size(227, 26);
            importToolStripMenuItem.Text = "&Import...";
            importToolStripMenuItem.Click += new System.EventHandler(importToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            toolStripMenuItem1.Size = new System.Drawing.Size(224, 6);
            // 
            // saveToolStripMenuItem
            // 
            saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            saveToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S;
            saveToolStripMenuItem.Size = new System.Drawing.Size(227, 26);
            saveToolStripMenuItem.Text = "&Save";
            saveToolStripMenuItem.Click += new System.EventHandler(saveToolStripMenuItem_Click);
            // 
            // saveAttachmentsToolStripMenuItem
            // 
            saveAttachmentsToolStripMenuItem.Name = "saveAttachmentsToolStripMenuItem";
            saveAttachmentsToolStripMenuItem.Size = new System.Drawing.Size(227, 26);
            saveAttachmentsToolStripMenuItem.Text = "Save Attachments";
            saveAttachmentsToolStripMenuItem.Visible = false;
            saveAttachmentsToolStripMenuItem.Click += new System.EventHandler(saveAttachmentsToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            toolStripMenuItem2.Size = new System.Drawing.Size(224, 6);
            // 
            // printPreviewToolStripMenuItem
            // 
            printPreviewToolStripMenuItem.Name = "printPreviewToolStripMenuItem";
            printPreviewToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P;
            printPreviewToolStripMenuItem.Size = new System.Drawing.Size(227, 26);
            printPreviewToolStripMenuItem.Text = "&Print Preview";
            printPreviewToolStripMenuItem.Click += new System.EventHandler(printPreviewToolStripMenuItem_Click);
            // 
            // debugModeToolStripMenuItem
            // 
            debugModeToolStripMenuItem.Name = "debugModeToolStripMenuItem";
            debugModeToolStripMenuItem.Size = new System.Drawing.Size(227, 26);
            debugModeToolStripMenuItem.Text = "Debug Mode";
            debugModeToolStripMenuItem.Visible = false;
            debugModeToolStripMenuItem.Click += new System.EventHandler(debugModeToolStripMenuItem_Click);
            // 
            // workbookExplorerToolStripMenuItem
            // 
            workbookExplorerToolStripMenuItem.Name = "workbookExplorerToolStripMenuItem";
            workbookExplorerToolStripMenuItem.Size = new System.Drawing.Size(227, 26);
            workbookExplorerToolStripMenuItem.Text = "Workbook Explorer";
            workbookExplorerToolStripMenuItem.Click += new System.EventHandler(workbookExplorerToolStripMenuItem_Click);
            // 
            // btnEdit
            // 
            btnEdit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            btnEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { undoToolStripMenuItem, redoToolStripMenuItem, toolStripMenuItem3, cutToolStripMenuItem, copyToolStripMenuItem, pasteToolStripMenuItem });
            btnEdit.Image = (System.Drawing.Image)resources.GetObject("btnEdit.Image");
            btnEdit.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnEdit.Name = "btnEdit";
            btnEdit.Size = new System.Drawing.Size(49, 24);
            btnEdit.Text = "&Edit";
            // 
            // undoToolStripMenuItem
            // 
            undoToolStripMenuItem.Name = "undoToolStripMenuItem";
            undoToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z;
            undoToolStripMenuItem.Size = new System.Drawing.Size(179, 26);
            undoToolStripMenuItem.Text = "&Undo";
            undoToolStripMenuItem.Click += new System.EventHandler(undoToolStripMenuItem_Click);
            // 
            // redoToolStripMenuItem
            // 
            redoToolStripMenuItem.Name = "redoToolStripMenuItem";
            redoToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Y;
            redoToolStripMenuItem.Size = new System.Drawing.Size(179, 26);
            redoToolStripMenuItem.Text = "&Redo";
            redoToolStripMenuItem.Click += new System.EventHandler(redoToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            toolStripMenuItem3.Name = "toolStripMenuItem3";
            toolStripMenuItem3.Size = new System.Drawing.Size(176, 6);
            // 
            // cutToolStripMenuItem
            // 
            cutToolStripMenuItem.Name = "cutToolStripMenuItem";
            cutToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X;
            cutToolStripMenuItem.Size = new System.Drawing.Size(179, 26);
            cutToolStripMenuItem.Text = "Cu&t";
            cutToolStripMenuItem.Click += new System.EventHandler(cutToolStripMenuItem_Click);
            // 
            // copyToolStripMenuItem
            // 
            copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            copyToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C;
            copyToolStripMenuItem.Size = new System.Drawing.Size(179, 26);
            copyToolStripMenuItem.Text = "&Copy";
            copyToolStripMenuItem.Click += new System.EventHandler(copyToolStripMenuItem_Click);
            // 
            // pasteToolStripMenuItem
            // 
            pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
            pasteToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V;
            pasteToolStripMenuItem.Size = new System.Drawing.Size(179, 26);
            pasteToolStripMenuItem.Text = "&Paste";
            pasteToolStripMenuItem.Click += new System.EventHandler(pasteToolStripMenuItem_Click);
            // 
            // btnInsert
            // 
            btnInsert.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            btnInsert.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { pictureToolStripMenuItem, attachmentOnSelectedCellToolStripMenuItem });
            btnInsert.Image = (System.Drawing.Image)resources.GetObject("btnInsert.Image");
            btnInsert.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnInsert.Name = "btnInsert";
            btnInsert.Size = new System.Drawing.Size(59, 24);
            btnInsert.Text = "&Insert";
            // 
            // pictureToolStripMenuItem
            // 
            pictureToolStripMenuItem.Name = "pictureToolStripMenuItem";
            pictureToolStripMenuItem.Size = new System.Drawing.Size(280, 26);
            pictureToolStripMenuItem.Text = "&Picture...";
            pictureToolStripMenuItem.Click += new System.EventHandler(pictureToolStripMenuItem_Click);
            // 
            // attachmentOnSelectedCellToolStripMenuItem
            // 
            attachmentOnSelectedCellToolStripMenuItem.Name = "attachmentOnSelectedCellToolStripMenuItem";
            attachmentOnSelectedCellToolStripMenuItem.Size = new System.Drawing.Size(280, 26);
            attachmentOnSelectedCellToolStripMenuItem.Text = "Attachment on Selected Cell";
            attachmentOnSelectedCellToolStripMenuItem.Visible = false;
            attachmentOnSelectedCellToolStripMenuItem.Click += new System.EventHandler(attachmentOnSelectedCellToolStripMenuItem_Click);
            // 
            // btnSheet
            // 
            btnSheet.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            btnSheet.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { insertWorksheetToolStripMenuItem, deleteWorksheetToolStripMenuItem, toolStripSeparator8 });
            btnSheet.Image = (System.Drawing.Image)resources.GetObject("btnSheet.Image");
            btnSheet.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnSheet.Name = "btnSheet";
            btnSheet.Size = new System.Drawing.Size(60, 24);
            btnSheet.Text = "&Sheet";
            // 
            // insertWorksheetToolStripMenuItem
            // 
            insertWorksheetToolStripMenuItem.Name = "insertWorksheetToolStripMenuItem";
            insertWorksheetToolStripMenuItem.Size = new System.Drawing.Size(136, 26);
            insertWorksheetToolStripMenuItem.Text = "&Insert";
            insertWorksheetToolStripMenuItem.Click += new System.EventHandler(insertWorksheetToolStripMenuItem_Click);
            // 
            // deleteWorksheetToolStripMenuItem
            // 
            deleteWorksheetToolStripMenuItem.Name = "deleteWorksheetToolStripMenuItem";
            deleteWorksheetToolStripMenuItem.Size = new System.Drawing.Size(136, 26);
            deleteWorksheetToolStripMenuItem.Text = "&Delete";
            deleteWorksheetToolStripMenuItem.Click += new System.EventHandler(deleteWorksheetToolStripMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            toolStripSeparator8.Name = "toolStripSeparator8";
            toolStripSeparator8.Size = new System.Drawing.Size(133, 6);
            // 
            // btnTB
            // 
            btnTB.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            btnTB.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { tbImportToolStripMenuItem, tbReFilterToolStripMenuItem, toolStripSeparator6, tbDeleteToolStripMenuItem });
            btnTB.Image = (System.Drawing.Image)resources.GetObject("btnTB.Image");
            btnTB.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnTB.Name = "btnTB";
            btnTB.Size = new System.Drawing.Size(107, 24);
            btnTB.Text = "Trial &Balance";
            // 
            // tbImportToolStripMenuItem
            // 
            tbImportToolStripMenuItem.Name = "tbImportToolStripMenuItem";
            tbImportToolStripMenuItem.Size = new System.Drawing.Size(157, 26);
            tbImportToolStripMenuItem.Text = "&Import...";
            tbImportToolStripMenuItem.Click += new System.EventHandler(tbImportToolStripMenuItem_Click);
            // 
            // tbReFilterToolStripMenuItem
            // 
            tbReFilterToolStripMenuItem.Name = "tbReFilterToolStripMenuItem";
            tbReFilterToolStripMenuItem.Size = new System.Drawing.Size(157, 26);
            tbReFilterToolStripMenuItem.Text = "&Re-&Filter...";
            tbReFilterToolStripMenuItem.Click += new System.EventHandler(tbReFilterToolStripMenuItem_Click);
            // 
            // toolStripSeparator6
            // 
            toolStripSeparator6.Name = "toolStripSeparator6";
            toolStripSeparator6.Size = new System.Drawing.Size(154, 6);
            // 
            // tbDeleteToolStripMenuItem
            // 
            tbDeleteToolStripMenuItem.Name = "tbDeleteToolStripMenuItem";
            tbDeleteToolStripMenuItem.Size = new System.Drawing.Size(157, 26);
            tbDeleteToolStripMenuItem.Text = "Delete...";
            tbDeleteToolStripMenuItem.Click += new System.EventHandler(tbDeleteToolStripMenuItem_Click);
            // 
            // btnReports
            // 
            btnReports.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            btnReports.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { manageReportsToolStripMenuItem });
            btnReports.Image = (System.Drawing.Image)resources.GetObject("btnReports.Image");
            btnReports.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnReports.Name = "btnReports";
            btnReports.Size = new System.Drawing.Size(74, 24);
            btnReports.Text = "&Reports";
            // 
            // manageReportsToolStripMenuItem
            // 
            manageReportsToolStripMenuItem.Name = "manageReportsToolStripMenuItem";
            manageReportsToolStripMenuItem.Size = new System.Drawing.Size(155, 26);
            manageReportsToolStripMenuItem.Text = "&Manage...";
            manageReportsToolStripMenuItem.Click += new System.EventHandler(manageReportsToolStripMenuItem_Click);
            // 
            // btnTools
            // 
            btnTools.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            btnTools.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { listMappableCellsToolStripMenuItem, showBalanceGroupingsToolStripMenuItem, toolStripSeparator5, updateMappedValuesToolStripMenuItem, toolStripSeparator15, showReconCellsToolStripMenuItem, toolStripSeparator13, mappedCellOptionsToolStripMenuItem });
            btnTools.Image = (System.Drawing.Image)resources.GetObject("btnTools.Image");
            btnTools.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnTools.Name = "btnTools";
            btnTools.Size = new System.Drawing.Size(58, 24);
            btnTools.Text = "&Tools";
            // 
            // listMappableCellsToolStripMenuItem
            // 
            listMappableCellsToolStripMenuItem.Image = Properties.Resources.MappedCell_ListIcon;
            listMappableCellsToolStripMenuItem.Name = "listMappableCellsToolStripMenuItem";
            listMappableCellsToolStripMenuItem.Size = new System.Drawing.Size(247, 26);
            listMappableCellsToolStripMenuItem.Text = "List Mappable Cells";
            listMappableCellsToolStripMenuItem.Click += new System.EventHandler(listMappableCellsToolStripMenuItem_Click);
            // 
            // showBalanceGroupingsToolStripMenuItem
            // 
            showBalanceGroupingsToolStripMenuItem.Image = Properties.Resources.BalanceGroupingOpen_ListIcon;
            showBalanceGroupingsToolStripMenuItem.Name = "showBalanceGroupingsToolStripMenuItem";
            showBalanceGroupingsToolStripMenuItem.Size = new System.Drawing.Size(247, 26);
            showBalanceGroupingsToolStripMenuItem.Text = "List Balance Groupings";
            showBalanceGroupingsToolStripMenuItem.Click += new System.EventHandler(showBalanceGroupingsToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            toolStripSeparator5.Name = "toolStripSeparator5";
            toolStripSeparator5.Size = new System.Drawing.Size(244, 6);
            // 
            // updateMappedValuesToolStripMenuItem
            // 
            updateMappedValuesToolStripMenuItem.Name = "updateMappedValuesToolStripMenuItem";
            updateMappedValuesToolStripMenuItem.Size = new System.Drawing.Size(247, 26);
            updateMappedValuesToolStripMenuItem.Text = "Update Mapped Values";
            updateMappedValuesToolStripMenuItem.Click += new System.EventHandler(updateMappedValuesToolStripMenuItem_Click);
            // 
            // toolStripSeparator15
            // 
            toolStripSeparator15.Name = "toolStripSeparator15";
            toolStripSeparator15.Size = new System.Drawing.Size(244, 6);
            // 
            // showReconCellsToolStripMenuItem
            // 
            showReconCellsToolStripMenuItem.Name = "showReconCellsToolStripMenuItem";
            showReconCellsToolStripMenuItem.Size = new System.Drawing.Size(247, 26);
            showReconCellsToolStripMenuItem.Text = "Show Recon Cells...";
            showReconCellsToolStripMenuItem.Click += new System.EventHandler(showReconCellsToolStripMenuItem_Click);
            // 
            // toolStripSeparator13
            // 
            toolStripSeparator13.Name = "toolStripSeparator13";
            toolStripSeparator13.Size = new System.Drawing.Size(244, 6);
            // 
            // mappedCellOptionsToolStripMenuItem
            // 
            mappedCellOptionsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { drawHighlightBackgroundToolStripMenuItem, highlightBordersToolStripMenuItem, flashHighlightsToolStripMenuItem, showIconsToolStripMenuItem });
            mappedCellOptionsToolStripMenuItem.Name = "mappedCellOptionsToolStripMenuItem";
            mappedCellOptionsToolStripMenuItem.Size = new System.Drawing.Size(247, 26);
            mappedCellOptionsToolStripMenuItem.Text = "Mapped Cell Options";
            // 
            // drawHighlightBackgroundToolStripMenuItem
            // 
            drawHighlightBackgroundToolStripMenuItem.Name = "drawHighlightBackgroundToolStripMenuItem";
            drawHighlightBackgroundToolStripMenuItem.Size = new System.Drawing.Size(237, 26);
            drawHighlightBackgroundToolStripMenuItem.Text = "Highlight Background";
            drawHighlightBackgroundToolStripMenuItem.Click += new System.EventHandler(drawHighlightBackgroundToolStripMenuItem_Click_1);
            // 
            // highlightBordersToolStripMenuItem
            // 
            highlightBordersToolStripMenuItem.Name = "highlightBordersToolStripMenuItem";
            highlightBordersToolStripMenuItem.Size = new System.Drawing.Size(237, 26);
            highlightBordersToolStripMenuItem.Text = "Highlight Border";
            highlightBordersToolStripMenuItem.Click += new System.EventHandler(highlightBordersToolStripMenuItem_Click);
            // 
            // flashHighlightsToolStripMenuItem
            // 
            flashHighlightsToolStripMenuItem.Name = "flashHighlightsToolStripMenuItem";
            flashHighlightsToolStripMenuItem.Size = new System.Drawing.Size(237, 26);
            flashHighlightsToolStripMenuItem.Text = "Flash Highlights";
            flashHighlightsToolStripMenuItem.Click += new System.EventHandler(flashHighlightsToolStripMenuItem_Click);
            // 
            // showIconsToolStripMenuItem
            // 
            showIconsToolStripMenuItem.Name = "showIconsToolStripMenuItem";
            showIconsToolStripMenuItem.Size = new System.Drawing.Size(237, 26);
            showIconsToolStripMenuItem.Text = "Show Icons";
            showIconsToolStripMenuItem.Click += new System.EventHandler(showIconsToolStripMenuItem_Click);
            // 
            // tsslFormatCount
            // 
            tsslFormatCount.Name = "tsslFormatCount";
            tsslFormatCount.Size = new System.Drawing.Size(17, 24);
            tsslFormatCount.Text = "0";
            // 
            // tssProv
            // 
            tssProv.Name = "tssProv";
            tssProv.Size = new System.Drawing.Size(6, 27);
            tssProv.Visible = false;
            // 
            // tsslProv
            // 
            tsslProv.BackgroundImage = Properties.Resources.blue;
            tsslProv.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            tsslProv.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            tsslProv.Image = (System.Drawing.Image)resources.GetObject("tsslProv.Image");
            tsslProv.ImageTransparentColor = System.Drawing.Color.Magenta;
            tsslProv.Name = "tsslProv";
            tsslProv.Size = new System.Drawing.Size(98, 24);
            tsslProv.Text = "  Provisional  ";
            tsslProv.Visible = false;
            // 
            // tssTaxReturn
            // 
            tssTaxReturn.Name = "tssTaxReturn";
            tssTaxReturn.Size = new System.Drawing.Size(6, 27);
            tssTaxReturn.Visible = false;
            // 
            // tsslTaxReturn
            // 
            tsslTaxReturn.BackgroundImage = Properties.Resources.blue_tr;
            tsslTaxReturn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            tsslTaxReturn.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            tsslTaxReturn.Image = (System.Drawing.Image)resources.GetObject("tsslTaxReturn.Image");
            tsslTaxReturn.ImageTransparentColor = System.Drawing.Color.Magenta;
            tsslTaxReturn.Name = "tsslTaxReturn";
            tsslTaxReturn.Size = new System.Drawing.Size(101, 24);
            tsslTaxReturn.Text = "  Tax Return  ";
            tsslTaxReturn.Visible = false;
            // 
            // tssReadOnly
            // 
            tssReadOnly.Name = "tssReadOnly";
            tssReadOnly.Size = new System.Drawing.Size(6, 27);
            tssReadOnly.Visible = false;
            // 
            // tsslReadOnly
            // 
            tsslReadOnly.BackColor = System.Drawing.Color.Red;
            tsslReadOnly.BackgroundImage = Properties.Resources.red;
            tsslReadOnly.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            tsslReadOnly.ForeColor = System.Drawing.Color.Black;
            tsslReadOnly.Name = "tsslReadOnly";
            tsslReadOnly.Size = new System.Drawing.Size(182, 24);
            tsslReadOnly.Text = "          Save Disabled          ";
            tsslReadOnly.Visible = false;
            // 
            // updateIndexToolStripMenuItem
            // 
            updateIndexToolStripMenuItem.Name = "updateIndexToolStripMenuItem";
            updateIndexToolStripMenuItem.Size = new System.Drawing.Size(144, 22);
            updateIndexToolStripMenuItem.Text = "Update Index";
            updateIndexToolStripMenuItem.Click += new System.EventHandler(updateIndexToolStripMenuItem_Click);
            // 
            // toolStripSeparator16
            // 
            toolStripSeparator16.Name = "toolStripSeparator16";
            toolStripSeparator16.Size = new System.Drawing.Size(6, 25);
            // 
            // tsWorkbook
            //
            tsWorkbook.Dock = System.Windows.Forms.DockStyle.None;
            tsWorkbook.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            tsWorkbook.ImageScalingSize = new System.Drawing.Size(20, 20);
            tsWorkbook.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { btnImport, btnSave, btnSaveAll, toolStripSeparator1, btnInsertSheet, toolStripSeparator14, btnPrintPreview, toolStripSeparator2, btnCut, btnCopy, btnPaste, toolStripSeparator3, btnUndo, btnRedo, toolStripSeparator4, btnHyperlink, btnSum, btnSortAsc, btnSortDesc, toolStripSeparator10, btnChart, tscZoom, toolStripSeparator11, tscFont, tscFontSize, tssWeight, btnBold, btnItalic, btnUnderline, tssJustify, btnLeft, btnCentre, btnRight, btnMerge, tssFormat, btnAccounting, btnPercent, btnThousands, btnIncDecimal, btnDecDecimal, tssColour, btnFill, btnHighlight, toolStripSeparator12, tssMappableCells, btnShowAttachments, toolStripSeparator7, btnResizeCells });
            tsWorkbook.Location = new System.Drawing.Point(4, 0);
            tsWorkbook.Name = "tsWorkbook";
            tsWorkbook.Size = new System.Drawing.Size(952, 31);
            tsWorkbook.TabIndex = 0;
            tsWorkbook.Text = "toolStrip1";
            // 
            // btnImport
            // 
            btnImport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnImport.Image = Properties.Resources.tb_import;
            btnImport.ImageTransparentColor = System.Drawing.Color.White;
            btnImport.Name = "btnImport";
            btnImport.Size = new System.Drawing.Size(29, 24);
            btnImport.Text = "Import";
            btnImport.Click += new System.EventHandler(importToolStripMenuItem_Click);
            // 
            // btnSave
            //
            btnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnSave.Image = Properties.Resources.tb_save;
            btnSave.ImageTransparentColor = System.Drawing.Color.White;
            btnSave.Name = "btnSave";
            btnSave.Size = new System.Drawing.Size(29, 24);
            btnSave.Text = "Save";
            btnSave.Click += new System.EventHandler(saveToolStripMenuItem_Click);
            //
            // btnSaveAll
            //
            btnSaveAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnSaveAll.Image = (System.Drawing.Image)resources.GetObject("btnSaveAll.Image");
            btnSaveAll.ImageTransparentColor = System.Drawing.Color.Magenta; 
            btnSaveAll.Name = "btnSaveAll";
            btnSaveAll.Size = new System.Drawing.Size(29, 25);
            btnSaveAll.Text = "Save all open and modified workbooks";
            btnSaveAll.Visible = false;
            btnSaveAll.Click += new System.EventHandler(btnSaveAll_Click);
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new System.Drawing.Size(6, 27);
            // 
            // btnInsertSheet
            // 
            btnInsertSheet.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnInsertSheet.Image = Properties.Resources.tb_new;
            btnInsertSheet.ImageTransparentColor = System.Drawing.Color.White;
            btnInsertSheet.Name = "btnInsertSheet";
            btnInsertSheet.Size = new System.Drawing.Size(29, 24);
            btnInsertSheet.Text = "New Sheet";
            btnInsertSheet.Click += new System.EventHandler(insertWorksheetToolStripMenuItem_Click);
            // 
            // toolStripSeparator14
            // 
            toolStripSeparator14.Name = "toolStripSeparator14";
            toolStripSeparator14.Size = new System.Drawing.Size(6, 27);
            // 
            // btnPrintPreview
            // 
            btnPrintPreview.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnPrintPreview.Image = Properties.Resources.tb_printpreview;
            btnPrintPreview.ImageTransparentColor = System.Drawing.Color.White;
            btnPrintPreview.Name = "btnPrintPreview";
            btnPrintPreview.Size = new System.Drawing.Size(29, 24);
            btnPrintPreview.Text = "Print Preview";
            btnPrintPreview.Click += new System.EventHandler(printPreviewToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new System.Drawing.Size(6, 27);
            // 
            // btnCut
            // 
            btnCut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnCut.Image = Properties.Resources.tb_cut;
            btnCut.ImageTransparentColor = System.Drawing.Color.White;
            btnCut.Name = "btnCut";
            btnCut.Size = new System.Drawing.Size(29, 24);
            btnCut.Text = "Cut";
            btnCut.Click += new System.EventHandler(cutToolStripMenuItem_Click);
            // 
            // btnCopy
            // 
            btnCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnCopy.Image = Properties.Resources.tb_copy;
            btnCopy.ImageTransparentColor = System.Drawing.Color.White;
            btnCopy.Name = "btnCopy";
            btnCopy.Size = new System.Drawing.Size(29, 24);
            btnCopy.Text = "Copy";
            btnCopy.Click += new System.EventHandler(copyToolStripMenuItem_Click);
            // 
            // btnPaste
            // 
            btnPaste.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnPaste.Image = Properties.Resources.tb_paste;
            btnPaste.ImageTransparentColor = System.Drawing.Color.White;
            btnPaste.Name = "btnPaste";
            btnPaste.Size = new System.Drawing.Size(29, 24);
            btnPaste.Text = "Paste";
            btnPaste.Click += new System.EventHandler(pasteToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            toolStripSeparator3.Name = "toolStripSeparator3";
            toolStripSeparator3.Size = new System.Drawing.Size(6, 27);
            // 
            // btnUndo
            // 
            btnUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnUndo.Image = Properties.Resources.tb_undo;
            btnUndo.ImageTransparentColor = System.Drawing.Color.White;
            btnUndo.Name = "btnUndo";
            btnUndo.Size = new System.Drawing.Size(29, 24);
            btnUndo.Text = "Undo";
            btnUndo.Click += new System.EventHandler(undoToolStripMenuItem_Click);
            // 
            // btnRedo
            // 
            btnRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnRedo.Image = Properties.Resources.tb_redo;
            btnRedo.ImageTransparentColor = System.Drawing.Color.White;
            btnRedo.Name = "btnRedo";
            btnRedo.Size = new System.Drawing.Size(29, 24);
            btnRedo.Text = "Redo";
            btnRedo.Click += new System.EventHandler(redoToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            toolStripSeparator4.Size = new System.Drawing.Size(6, 28);
            toolStripSeparator4.Visible = false;
            // 
            // btnHyperlink
            // 
            btnHyperlink.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnHyperlink.Image = Properties.Resources.tb_hyperlink;
            btnHyperlink.ImageTransparentColor = System.Drawing.Color.White;
            btnHyperlink.Name = "btnHyperlink";
            btnHyperlink.Size = new System.Drawing.Size(29, 25);
            btnHyperlink.Text = "Insert Hyperlink";
            btnHyperlink.Visible = false;
            // 
            // btnSum
            // 
            btnSum.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnSum.Image = Properties.Resources.tb_sum;
            btnSum.ImageTransparentColor = System.Drawing.Color.White;
            btnSum.Name = "btnSum";
            btnSum.Size = new System.Drawing.Size(29, 25);
            btnSum.Text = "Insert Sum";
            btnSum.Visible = false;
            btnSum.Click += new System.EventHandler(btnSum_Click);
            // 
            // btnSortAsc
            // 
            btnSortAsc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnSortAsc.Image = Properties.Resources.tb_sortasc;
            btnSortAsc.ImageTransparentColor = System.Drawing.Color.White;
            btnSortAsc.Name = "btnSortAsc";
            btnSortAsc.Size = new System.Drawing.Size(29, 25);
            btnSortAsc.Text = "Sort Ascending";
            btnSortAsc.Visible = false;
            btnSortAsc.Click += new System.EventHandler(btnSortAsc_Click);
            // 
            // btnSortDesc
            // 
            btnSortDesc.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnSortDesc.Image = Properties.Resources.tb_sortdesc;
            btnSortDesc.ImageTransparentColor = System.Drawing.Color.White;
            btnSortDesc.Name = "btnSortDesc";
            btnSortDesc.Size = new System.Drawing.Size(29, 25);
            btnSortDesc.Text = "Sort Descending";
            btnSortDesc.Visible = false;
            btnSortDesc.Click += new System.EventHandler(btnSortDesc_Click);
            // 
            // toolStripSeparator10
            // 
            toolStripSeparator10.Name = "toolStripSeparator10";
            toolStripSeparator10.Size = new System.Drawing.Size(6, 28);
            toolStripSeparator10.Visible = false;
            // 
            // btnChart
            // 
            btnChart.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnChart.Image = Properties.Resources.tb_chart;
            btnChart.ImageTransparentColor = System.Drawing.Color.White;
            btnChart.Name = "btnChart";
            btnChart.Size = new System.Drawing.Size(29, 25);
            btnChart.Text = "Insert Chart";
            btnChart.Visible = false;
            // 
            // tscZoom
            // 
            tscZoom.AutoSize = false;
            tscZoom.Items.AddRange(new object[] { "25%", "50%", "75%", "100%", "200%", "400%", "Custom..." });
            tscZoom.Name = "tscZoom";
            tscZoom.Size = new System.Drawing.Size(70, 28);
            tscZoom.Text = "100%";
            tscZoom.ToolTipText = "Zoom";
            tscZoom.Visible = false;
            // 
            // toolStripSeparator11
            // 
            toolStripSeparator11.Name = "toolStripSeparator11";
            toolStripSeparator11.Size = new System.Drawing.Size(6, 28);
            toolStripSeparator11.Visible = false;
            // 
            // tscFont
            // 
            tscFont.Name = "tscFont";
            tscFont.Size = new System.Drawing.Size(121, 28);
            tscFont.ToolTipText = "Font";
            tscFont.Visible = false;
            // 
            // tscFontSize
            // 
            tscFontSize.AutoSize = false;
            tscFontSize.DropDownWidth = 60;
            tscFontSize.Items.AddRange(new object[] { "8", "9", "10", "11", "12", "14", "16", "18", "20", "22", "24", "26", "28", "36", "48", "72" });
            tscFontSize.Name = "tscFontSize";
            tscFontSize.Size = new System.Drawing.Size(60, 28);
            tscFontSize.Text = "11";
            tscFontSize.ToolTipText = "Font Size";
            tscFontSize.Visible = false;
            // 
            // tssWeight
            // 
            tssWeight.Name = "tssWeight";
            tssWeight.Size = new System.Drawing.Size(6, 27);
            // 
            // btnBold
            // 
            btnBold.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnBold.Image = Properties.Resources.tb_bold;
            btnBold.ImageTransparentColor = System.Drawing.Color.White;
            btnBold.Name = "btnBold";
            btnBold.Size = new System.Drawing.Size(29, 24);
            btnBold.Text = "Bold";
            btnBold.Click += new System.EventHandler(btnBold_Click);
            // 
            // btnItalic
            // 
            btnItalic.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnItalic.Image = Properties.Resources.tb_italic;
            btnItalic.ImageTransparentColor = System.Drawing.Color.White;
            btnItalic.Name = "btnItalic";
            btnItalic.Size = new System.Drawing.Size(29, 24);
            btnItalic.Text = "Italic";
            btnItalic.Click += new System.EventHandler(btnItalic_Click);
            // 
            // btnUnderline
            // 
            btnUnderline.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnUnderline.Image = Properties.Resources.tb_underline;
            btnUnderline.ImageTransparentColor = System.Drawing.Color.White;
            btnUnderline.Name = "btnUnderline";
            btnUnderline.Size = new System.Drawing.Size(29, 24);
            btnUnderline.Text = "Underline";
            btnUnderline.Click += new System.EventHandler(btnUnderline_Click);
            // 
            // tssJustify
            // 
            tssJustify.Name = "tssJustify";
            tssJustify.Size = new System.Drawing.Size(6, 27);
            // 
            // btnLeft
            // 
            btnLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnLeft.Image = Properties.Resources.tb_left;
            btnLeft.ImageTransparentColor = System.Drawing.Color.White;
            btnLeft.Name = "btnLeft";
            btnLeft.Size = new System.Drawing.Size(29, 24);
            btnLeft.Text = "Left Justify";
            btnLeft.Click += new System.EventHandler(btnLeft_Click);
            // 
            // btnCentre
            // 
            btnCentre.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnCentre.Image = Properties.Resources.tb_centre;
            btnCentre.ImageTransparentColor = System.Drawing.Color.White;
            btnCentre.Name = "btnCentre";
            btnCentre.Size = new System.Drawing.Size(29, 24);
            btnCentre.Text = "Centre";
            btnCentre.Click += new System.EventHandler(btnCentre_Click);
            // 
            // btnRight
            // 
            btnRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnRight.Image = Properties.Resources.tb_right;
            btnRight.ImageTransparentColor = System.Drawing.Color.White;
            btnRight.Name = "btnRight";
            btnRight.Size = new System.Drawing.Size(29, 24);
            btnRight.Text = "Right Justify";
            btnRight.Click += new System.EventHandler(btnRight_Click);
            // 
            // btnMerge
            // 
            btnMerge.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnMerge.Image = Properties.Resources.tb_merge;
            btnMerge.ImageTransparentColor = System.Drawing.Color.White;
            btnMerge.Name = "btnMerge";
            btnMerge.Size = new System.Drawing.Size(29, 24);
            btnMerge.Text = "Merge and Centre";
            btnMerge.Click += new System.EventHandler(btnMerge_Click);
            // 
            // tssFormat
            // 
            tssFormat.Name = "tssFormat";
            tssFormat.Size = new System.Drawing.Size(6, 27);
            // 
            // btnAccounting
            // 
            btnAccounting.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnAccounting.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { southAfricaRToolStripMenuItem, unitedStatesToolStripMenuItem, toolStripMenuItem12, otherFormatsToolStripMenuItem });
            btnAccounting.Image = Properties.Resources.tb_financial;
            btnAccounting.ImageTransparentColor = System.Drawing.Color.White;
            btnAccounting.Name = "btnAccounting";
            btnAccounting.Size = new System.Drawing.Size(39, 24);
            btnAccounting.Text = "Financial Style";
            btnAccounting.ButtonClick += new System.EventHandler(btnAccounting_ButtonClick);
            // 
            // southAfricaRToolStripMenuItem
            // 
            southAfricaRToolStripMenuItem.Name = "southAfricaRToolStripMenuItem";
            southAfricaRToolStripMenuItem.Size = new System.Drawing.Size(202, 26);
            southAfricaRToolStripMenuItem.Text = "South Africa (R)";
            southAfricaRToolStripMenuItem.Click += new System.EventHandler(southAfricaRToolStripMenuItem_Click);
            // 
            // unitedStatesToolStripMenuItem
            // 
            unitedStatesToolStripMenuItem.Name = "unitedStatesToolStripMenuItem";
            unitedStatesToolStripMenuItem.Size = new System.Drawing.Size(202, 26);
            unitedStatesToolStripMenuItem.Text = "United States ($)";
            unitedStatesToolStripMenuItem.Click += new System.EventHandler(unitedStatesToolStripMenuItem_Click);
            // 
            // toolStripMenuItem12
            // 
            toolStripMenuItem12.Name = "toolStripMenuItem12";
            toolStripMenuItem12.Size = new System.Drawing.Size(199, 6);
            // 
            // otherFormatsToolStripMenuItem
            // 
            otherFormatsToolStripMenuItem.Name = "otherFormatsToolStripMenuItem";
            otherFormatsToolStripMenuItem.Size = new System.Drawing.Size(202, 26);
            otherFormatsToolStripMenuItem.Text = "Other Formats...";
            otherFormatsToolStripMenuItem.Click += new System.EventHandler(otherFormatsToolStripMenuItem_Click);
            // 
            // btnPercent
            // 
            btnPercent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnPercent.Image = Properties.Resources.tb_percent;
            btnPercent.ImageTransparentColor = System.Drawing.Color.White;
            btnPercent.Name = "btnPercent";
            btnPercent.Size = new System.Drawing.Size(29, 24);
            btnPercent.Text = "Percentage Style";
            btnPercent.Click += new System.EventHandler(btnPercent_Click);
            // 
            // btnThousands
            // 
            btnThousands.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnThousands.Image = Properties.Resources.tb_thousands;
            btnThousands.ImageTransparentColor = System.Drawing.Color.White;
            btnThousands.Name = "btnThousands";
            btnThousands.Size = new System.Drawing.Size(29, 24);
            btnThousands.Text = "Comma Style";
            btnThousands.Click += new System.EventHandler(btnThousands_Click);
            // 
            // btnIncDecimal
            // 
            btnIncDecimal.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnIncDecimal.Image = Properties.Resources.tb_incdecimal;
            btnIncDecimal.ImageTransparentColor = System.Drawing.Color.White;
            btnIncDecimal.Name = "btnIncDecimal";
            btnIncDecimal.Size = new System.Drawing.Size(29, 24);
            btnIncDecimal.Text = "Increase Decimal Places";
            btnIncDecimal.Click += new System.EventHandler(btnIncDecimal_Click);
            // 
            // btnDecDecimal
            // 
            btnDecDecimal.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnDecDecimal.Image = Properties.Resources.tb_decdecimal;
            btnDecDecimal.ImageTransparentColor = System.Drawing.Color.White;
            btnDecDecimal.Name = "btnDecDecimal";
            btnDecDecimal.Size = new System.Drawing.Size(29, 24);
            btnDecDecimal.Text = "Decrease Decimal Places";
            btnDecDecimal.Click += new System.EventHandler(btnDecDecimal_Click);
            // 
            // tssColour
            // 
            tssColour.Name = "tssColour";
            tssColour.Size = new System.Drawing.Size(6, 27);
            // 
            // btnFill
            // 
            btnFill.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnFill.Image = Properties.Resources.tb_backcolour;
            btnFill.ImageTransparentColor = System.Drawing.Color.White;
            btnFill.Name = "btnFill";
            btnFill.Size = new System.Drawing.Size(29, 24);
            btnFill.Text = "Fill Colour";
            btnFill.Click += new System.EventHandler(btnFill_Click);
            // 
            // btnHighlight
            //
            btnHighlight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            btnHighlight.Image = Properties.Resources.tb_highlight;
            btnHighlight.ImageTransparentColor = System.Drawing.Color.White;
            btnHighlight.Name = "btnHighlight";
            btnHighlight.Size = new System.Drawing.Size(29, 24);
            btnHighlight.Text = "Highlight Colour";
            btnHighlight.Click += new System.EventHandler(btnHighlight_Click);
            //
            // toolStripSeparator12
            // 
            toolStripSeparator12.Name = "toolStripSeparator12";
            toolStripSeparator12.Size = new System.Drawing.Size(6, 27);
            // 
            // tssMappableCells
            // 
            tssMappableCells.Name = "tssMappableCells";
            tssMappableCells.Size = new System.Drawing.Size(6, 27);
            // 
            // btnShowAttachments
            // 
            btnShowAttachments.Image = Properties.Resources.attachment;
            btnShowAttachments.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnShowAttachments.Name = "btnShowAttachments";
            btnShowAttachments.Size = new System.Drawing.Size(116, 24);
            btnShowAttachments.Text = "Attachments";
            btnShowAttachments.Click += new System.EventHandler(btnShowAttachments_Click);
            // 
            // toolStripSeparator7
            // 
            toolStripSeparator7.Name = "toolStripSeparator7";
            toolStripSeparator7.Size = new System.Drawing.Size(6, 27);
            // 
            // btnResizeCells
            // 
            btnResizeCells.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            btnResizeCells.Image = (System.Drawing.Image)resources.GetObject("btnResizeCells.Image");
            btnResizeCells.ImageTransparentColor = System.Drawing.Color.Magenta;
            btnResizeCells.Name = "btnResizeCells";
            btnResizeCells.Size = new System.Drawing.Size(90, 24);
            btnResizeCells.Text = "Resize Cells";
            btnResizeCells.Click += new System.EventHandler(btnResizeCells_Click);
            // 
            // tscMain
            // 
            tscMain.BottomToolStripPanelVisible = false;
            // 
            // tscMain.ContentPanel
            // 
            tscMain.ContentPanel.Controls.Add(wbMain);
            tscMain.ContentPanel.Controls.Add(fbMain);
            tscMain.ContentPanel.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            tscMain.ContentPanel.Size = new System.Drawing.Size(1696, 763);
            tscMain.ContentPanel.RegionChanged += new System.EventHandler(tscMain_ContentPanel_RegionChanged);
            tscMain.Dock = System.Windows.Forms.DockStyle.Fill;
            tscMain.LeftToolStripPanelVisible = false;
            tscMain.Location = new System.Drawing.Point(0, 31);
            tscMain.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            tscMain.Name = "tscMain";
            tscMain.RightToolStripPanelVisible = false;
            tscMain.Size = new System.Drawing.Size(1696, 794);
            tscMain.TabIndex = 1;
            tscMain.Text = "toolStripContainer1";
            // 
            // tscMain.TopToolStripPanel
            // 
            tscMain.TopToolStripPanel.Controls.Add(tsWorkbook);
            // 
            // wbMain
            //
            wbMain.AllowShapeExplorer = false;
            wbMain.AllowWorkbookDesigner = false;
            wbMain.AllowWorkbookExplorer = false;
            wbMain.Dock = System.Windows.Forms.DockStyle.Fill;
            wbMain.FormulaBar = fbMain;
            wbMain.Location = new System.Drawing.Point(0, 31);
            wbMain.Margin = new System.Windows.Forms.Padding(3, 7, 3, 7);
            wbMain.Name = "wbMain";
            wbMain.Size = new System.Drawing.Size(1696, 732);
            wbMain.TabIndex = 1;
            wbMain.WorkbookSetState = resources.GetString("wbMain.WorkbookSetState");
            wbMain.ActiveTabChanged += new SpreadsheetGear.Windows.Forms.ActiveTabChangedEventHandler(WbMain_ActiveTabChanged);
            wbMain.CellBeginEdit += new SpreadsheetGear.Windows.Forms.CellBeginEditEventHandler(wbMain_CellBeginEdit);
            wbMain.CellEndEdit += new SpreadsheetGear.Windows.Forms.CellEndEditEventHandler(wbMain_CellEndEdit);
            wbMain.RangeChanged += new SpreadsheetGear.Windows.Forms.RangeChangedEventHandler(wbMain_RangeChanged);
            wbMain.RangeSelectionChanged += new SpreadsheetGear.Windows.Forms.RangeSelectionChangedEventHandler(wbMain_RangeSelectionChanged);
            wbMain.ShapeAction += new SpreadsheetGear.Windows.Forms.ShapeActionEventHandler(wbMain_ShapeAction);
            wbMain.SizeChanged += new System.EventHandler(wbMain_SizeChanged);
            wbMain.Click += new System.EventHandler(wbMain_Click);
            wbMain.Paint += new System.Windows.Forms.PaintEventHandler(wbMain_Paint);
            wbMain.KeyPress += new System.Windows.Forms.KeyPressEventHandler(wbMain_KeyPress);
            wbMain.KeyUp += new System.Windows.Forms.KeyEventHandler(wbMain_KeyUp);
            wbMain.Layout += new System.Windows.Forms.LayoutEventHandler(wbMain_Layout);
            wbMain.MouseDown += new System.Windows.Forms.MouseEventHandler(wbMain_MouseDown);
            wbMain.MouseMove += new System.Windows.Forms.MouseEventHandler(wbMain_MouseMove);
            wbMain.MouseUp += new System.Windows.Forms.MouseEventHandler(wbMain_MouseUp);
            wbMain.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(wbMain_PreviewKeyDown);
            // 
            // fbMain
            // 
            fbMain.Dock = System.Windows.Forms.DockStyle.Top;
            fbMain.Location = new System.Drawing.Point(0, 0);
            fbMain.Margin = new System.Windows.Forms.Padding(3, 7, 3, 7);
            fbMain.Name = "fbMain";
            fbMain.Size = new System.Drawing.Size(1696, 31);
            fbMain.TabIndex = 0;
            fbMain.TabStop = false;
            // 
            // ofdImport
            // 
            ofdImport.DefaultExt = "xls";
            ofdImport.Filter = "Excel Files (*.xls, *.xlsx, *.xlsm)|*.xls;*.xlsx;*.xlsm|All Files|*.*";
            ofdImport.SupportMultiDottedExtensions = true;
            ofdImport.Title = "Open Workbook";
            // 
            // ofdTB
            // 
            ofdTB.DefaultExt = "csv";
            ofdTB.Filter = "Excel Files (*.xls,*.xlsx,*.xlsm,*.csv)|*.xls;*.xlsx;*.xlsm;*.csv|Text Files (*.txt)|*.txt|All Files|*.*";
            ofdTB.SupportMultiDottedExtensions = true;
            ofdTB.Title = "Open CSV File...";
            // 
            // cdColour
            // 
            cdColour.AnyColor = true;
            // 
            // ofdPicture
            // 
            ofdPicture.AddExtension = false;
            ofdPicture.Filter = resources.GetString("ofdPicture.Filter");
            ofdPicture.SupportMultiDottedExtensions = true;
            ofdPicture.Title = "Insert Picture...";
            // 
            // imagelistHighlightIcons
            // 
            imagelistHighlightIcons.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("imagelistHighlightIcons.ImageStream");
            imagelistHighlightIcons.TransparentColor = System.Drawing.Color.Transparent;
            imagelistHighlightIcons.Images.SetKeyName(0, "BottomMarker.png");
            imagelistHighlightIcons.Images.SetKeyName(1, "letter_w.png");
            imagelistHighlightIcons.Images.SetKeyName(2, "letter_Ob.png");
            imagelistHighlightIcons.Images.SetKeyName(3, "letter_Ob.png");
            imagelistHighlightIcons.Images.SetKeyName(4, "attachment.png");
            imagelistHighlightIcons.Images.SetKeyName(5, "Folder_Icon.png");
            imagelistHighlightIcons.Images.SetKeyName(6, "LookupCell_ListIcon.png");
            // 
            // imageCollection1
            // 
            imageCollection1.ImageStream = (DevExpress.Utils.ImageCollectionStreamer)resources.GetObject("imageCollection1.ImageStream");
            imageCollection1.Images.SetKeyName(0, "attachmentobject_16x16.png");
            // 
            // WorkbookControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(tscMain);
            Controls.Add(tsMain);
            Margin = new System.Windows.Forms.Padding(3, 14, 3, 14);
            Name = "WorkbookControl";
            Size = new System.Drawing.Size(1696, 825);
            Controls.SetChildIndex(tsMain, 0);
            Controls.SetChildIndex(tscMain, 0);
            tsMain.ResumeLayout(false);
            tsMain.PerformLayout();
            tsWorkbook.ResumeLayout(false);
            tsWorkbook.PerformLayout();
            tscMain.ContentPanel.ResumeLayout(false);
            tscMain.TopToolStripPanel.ResumeLayout(false);
            tscMain.TopToolStripPanel.PerformLayout();
            tscMain.ResumeLayout(false);
            tscMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)imageCollection1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
