using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraTab;
using DevExpress.XtraBars;
using Exceptionless.DateTimeExtensions;
using DevExpress.XtraEditors;
using RenveFen.Client.Helpers;
using RenveFen.Data;
using RenveFen.Data.Enumerations;
using RenveFen.Utilities.Configuration;
using System.Collections.Generic;
using System.Collections.Concurrent;
using DevExpress.Spreadsheet;
using DevExpress.LookAndFeel;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.Utils.Menu;
using DevExpress.XtraSpreadsheet;
using DevExpress.Utils.Commands;
using DevExpress.Data.Helpers;
using RenveFen.Tracer.Serilog.Adapters;
using DevExpress.Utils.Design;
using System.Drawing.Drawing2D;


namespace RenveFen.Client.Forms
{
    public partial class MainForm : XtraForm
    {

        /// <summary>
        /// Uses the Workbook Manager class to set the auto save interval.
        /// </summary>
        public void SetWorkbookManagerAutoSaveSettings(int TimeInterval)
        {
            // Zero or negative intervals are ignored and the previous interval stays in effect.
            if (TimeInterval > 0)
            {
                WorkbookManager.AutoSaveInterval = TimeInterval;
            }
        }


        /// <summary>
        /// Uses the Workbook Manager class to get the auto save interval.
        /// </summary>
        public int GetWorkbookManagerAutoSaveInterval()
        {
            return WorkbookManager.AutoSaveInterval;
        }


        /// <summary>
        /// Creates the request headers for the user.
        /// </summary>
        private RenveFenRequestHeaders CreateUserRequestHeaders(AuthenticationProviders authenticationProvider = AuthenticationProviders.OfflineMode)
        {
            // Without an explicit provider the headers report OfflineMode.
            return new RenveFenRequestHeaders
            {
                InstanceID = Program.InstanceToken.InstanceID.ToString(),
                MachineName = Program.InstanceToken.MachineName,
                DBVersion = Program.InstanceToken.DBVersion,
                UserId = Program.InstanceToken.CurrentUserID,
                SessionId = Program.InstanceToken.SessionID,
                AuthenticationProvider = authenticationProvider,
            };
        }


        /// <summary>
        /// Closes all calculation windows that match the specified calculation type and ID.
        /// </summary>
        /// <param name="calcType">The type of calculation (e.g., "depreciation", "property tax").</param>
        /// <param name="calcID">The calculation ID to match.</param>
        public void CloseMatchingCalcWindows(string calcType, int calcID)
        {
            // Matches are collected first and closed afterwards, because closing a document
            // removes it from tvMain.Documents and closing inside the first loop would change the
            // collection while it is being enumerated.
            var documentsToClose = new List<BaseDocument>();

            foreach (BaseDocument doc in tvMain.Documents)
            {
                // Documents whose control is not a RefreshControl are never closed here.
                if (doc.Control is RenveFen.Client.UserControls.Base.RefreshControl refreshControl)
                {
                    // Both type and ID must match, and the string comparison is ordinal and
                    // case-sensitive.
                    if (refreshControl.CalculationType == calcType && refreshControl.CalculationID == calcID)
                    {
                        documentsToClose.Add(doc);
                    }
                }
            }

            foreach (var doc in documentsToClose)
            {
                tvMain.Controller.Close(doc);
            }
        }


        /// <summary>
        /// Overrides the event to stop listening for changes of the active authentication providers.
        /// </summary>
        /// <param name="e">The form closed event arguments</param>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {

            base.OnFormClosed(e);
            // After this, provider changes no longer call UpdateMenuStripAuthenticationProviders
            // for this closed form.
            Helpers.EventManager.RenveFenEventManager.Unsubscribe<Helpers.EventManager.RenveFenEvents.ActiveAuthenticationProvidersChangedEvent>(UpdateMenuStripAuthenticationProviders);

        }


        /// <summary>
        /// Tells the broken link label control on the main form to show the specified string as its text.
        /// </summary>
        /// <param name="testToShow">The information text to show in the control for quick testing.</param>
        public FlyoutPanelControl GetFlyoutPanel(string testToShow)
        {

            BrokenLinksLabel.Text = testToShow;
            // Only the label text is set here; showing the returned panel is up to the caller.
            return MainFlyoutPanel;

        }

        /// <summary>
        /// Handles the document activated event for the tabbed view.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event data.</param>
        private void tvMain_DocumentActivated(object sender, DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e)
        {
            foreach (var dg in TabGroups.Keys)
            {
                if (dg.Contains(e.Document.Control))
                {
                    TabGroups[dg].MoveControlToTop(e.Document);
                    // Only the first tab group containing the control is brought to the top; later
                    // groups are not checked.
                    break;
                }
            }
        }


        /// <summary>
        /// Handles the document deactivated event for the tabbed view.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event data.</param>
        private void tvMain_DocumentDeactivated(object sender, DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e)
        {
        }


        /// <summary>
        /// Creates the user bitmap size from the overview settings.
        /// </summary>
        private Size CreateBitmapSizeFromSettings()
        {
            // The icon is square, for example an IconSize of 16 gives 16 by 16 pixels.
            return new Size(_overviewSettings.IconSize, _overviewSettings.IconSize);
        }


        /// <summary>
        /// Gets a standard bitmap by name, caching it for future use.
        /// </summary>
        public Bitmap GetStandardBitmap(string name)
        {

            // The cache key is the name alone, so the size comes from the icon settings at the
            // first request; later IconSize changes do not affect bitmaps already cached. Every
            // caller gets the same Bitmap instance for a given name.
            if (_standardBitmapCache.TryGetValue(name, out var cachedBitmap))
            {
                return cachedBitmap;
            }

            var bitmap = new Bitmap(SharedImageCollection.GetImage(name, _svgPaletteProvider, CreateBitmapSizeFromSettings()));
            _standardBitmapCache[name] = bitmap;

            return bitmap;
        }


#if RENVEFEN_OTHER_VERSION // the same Dispose stands in MainForm.designer.cs, which is built
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
#endif
    }
}
