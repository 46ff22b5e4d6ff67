/*
 * Holds a shared range of display years and opens a new overview tab in the main form. The tab is
 * pinned, focused and selected.
 */
using Serilog;
using RenveFen.Client.Forms;
using RenveFen.Client.UserControls.Calculations;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;

namespace RenveFen.Client.Helpers
{
    public static class OverviewHelper
    {
        public static int DisplayYearStart;
        public static int DisplayYearEnd;
        
        /// <summary>
        /// Runs once, on first use of the class. A current year Y gives a range from Y-2 to Y+1.
        /// </summary>
        static OverviewHelper() { 
            DisplayYearStart= System.DateTime.Now.Year-2;
            DisplayYearEnd=System.DateTime.Now.Year+1;
        }


        public static void OpenNewOverview()
        {
            MainForm MainForm = Program.MainTCForm;
            OverviewControl ToDoControl = new OverviewControl();
            Document Document;
            // The as-cast yields null if the added document is not a tabbed Document, and the
            // lines below use it without checking.
            Document = MainForm.AddDocument(ToDoControl, false) as Document;
            Document.Properties.ShowPinButton = DevExpress.Utils.DefaultBoolean.True;
            Document.Pinned = true;

            // Focusing, activating and selecting the document through the view and the controller
            // bring the new tab to the front.
            Document.Form.Focus();
            Document.Manager.View.ActivateDocument(ToDoControl);
            MainForm.tvMain.Controller.Activate(Document);
            MainForm.tvMain.Controller.Select(Document);
        }
    }
}
