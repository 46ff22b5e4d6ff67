/*
 * Handles the PDF menu item by building label/value pairs and a single-row table, posting them to
 * a report endpoint and showing the returned stream in a modal viewer. The fields travel as a list
 * of tuples, while the tables are first turned into a JSON string. Disposal releases designer
 * components before the base control.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

using RenveFen.Client.UserControls.Base;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Calculations.CarbonX {
    public partial class CarbonTaxControl : MappableControl {

        #region Variables

        private void pDFToolStripMenuItem_Click(object sender, EventArgs e) {
            // The second value appends the current local time, formatted by the current culture,
            // so its text differs between runs and machines.
            var seralizedObject = new List<Tuple<string, string>>()
            {
                Tuple.Create("Licensee", ThisCalculation.ID.ToString()),
                Tuple.Create("Warehouse Number", "BWH " +DateTime.Now.ToString())
            };

            var serializedTableObjects = new List<Tuple<string, DataTable>>();

            // Columns are added by name only, so they hold untyped values; the row below must use
            // these exact names.
            DataTable table_1 = new DataTable();
            table_1.Columns.Add("Col1");
            table_1.Columns.Add("Col2");
            table_1.Columns.Add("Col3");
            table_1.Columns.Add("Col4");
            table_1.Columns.Add("Col5");
            table_1.Columns.Add("Col6");

            DataRow newRow = table_1.NewRow();
            newRow["Col1"] = "Sam";
            newRow["Col2"] = "Was";
            newRow["Col3"] = "Here";
            newRow["Col4"] = "ont";
            newRow["Col5"] = "im";
            newRow["Col6"] = "e..:P";
            table_1.Rows.Add(newRow);

            serializedTableObjects.Add(Tuple.Create("Table_B_1", table_1));

            // Json.NET writes each Tuple as an object with Item1 and Item2 properties.
            string serlizedTables = JsonConvert.SerializeObject(serializedTableObjects);

            var result = Client.Helpers.Utils.ServerPostCall<MemoryStream>("PDFReports/GetPDFReportDocument", new Dictionary<string, object>() {
                {"ReportID", "3c3b6015-1b19-4e54-acd8-560e82e4ac27"},
                {"FieldData" , seralizedObject },
                {"TableData", serlizedTables}
            });
            // ShowDialog blocks until the viewer is closed.
            var pdfViewer = new Forms.PDFViewer.PDFViewer();
            pdfViewer.SetFile(result);
            pdfViewer.ShowDialog();
        }

        /// <summary>
        /// Components are released only on an explicit Dispose, not from a finalizer; the base call
        /// runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components is not null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

    }
}
