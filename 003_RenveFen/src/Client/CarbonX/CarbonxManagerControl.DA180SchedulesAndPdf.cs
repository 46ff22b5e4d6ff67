using RenveFen.Client.Helpers;
using RenveFen.Client.UserControls.Base;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraTreeList.Nodes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DeleteObjectResult = RenveFen.Data.DeleteObjectResult;

namespace RenveFen.Client.CarbonX;

public partial class CarbonxManagerControl : XtraUserControl, IDocumentControl
{
    // PDF: Generate dispatcher for specific PDF reports
    private byte[] GetDA180_01B2(List<CarbonCalculation> carbonCalculations,
        List<Tuple<string, string>> fieldData, CalculationLabel calculationLabel)
    {
        // PDF: Create table
        List<Tuple<string, DataTable>> tblFixedData = new List<Tuple<string, DataTable>>();
        DataTable dtCarbonCalculations = CreateDataTableWithColumns(8);

        // PDF: Fill and add populated datatable in all DataTables
        foreach (var group in carbonCalculations.Where(x => x.IsDA180_01B_2).GroupBy(x => new { x.IPCCCode, x.Gas }))
        {
            // Factors are taken from the first item of each IPCC code group, so every calculation
            // sharing a code is expected to carry the same factors; only ActivityInTonnes is
            // summed.
            double factorA = group.First().FugitiveEmissionFactor;
            double factorB = group.First().FugitiveConversionFactor;
            double FactorGWPCO2 = group.Key.Gas == GasType.CH4 ? 23 : 1;
            double factorDE = 1000;

            // Example: A=0.5, B=2, GWP 23 (methane; carbon dioxide is 1) and 1000 give D =
            // 0.5*2*23*1000 = 23000; with F=3 tonnes summed over the group, D1E = 69000.
            double factorD = (factorA * factorB) * FactorGWPCO2 * factorDE;
            double factorF = group.Sum(x => x.ActivityInTonnes);
            double factorD1E = factorD * factorF;


            // Column values must follow the order of the 8 columns made above, because the server
            // fills the PDF table by position (Col1..Col8).
            dtCarbonCalculations.Rows.Add(SplitIPCCCodeAndSourceCategoryActivity(group.Key.IPCCCode).Item1,
                group.First().IndustryActivity,
                factorA,
                factorB,
                1000,
                factorD,
                factorF,
                factorD1E);
        }

        tblFixedData.Add(new Tuple<string, DataTable>("New Table", dtCarbonCalculations));

        // Each report ID selects the server-side PDF template that the tables are filled into.
        return PolulateSpecificPdf("06995f15-2c94-45c5-a8c9-66dc129aafac", fieldData, tblFixedData);
    }

    // PDF: Generate dispatcher for specific PDF reports
    private byte[] GetDA180_02(List<CarbonCalculation> carbonCalculations,
        List<Tuple<string, string>> fieldData, CalculationLabel calculationLabel)
    {
        // USing a different list of carbon calculations to NOT remover the indicators A-G in the activity descirption. We do this since in the A & B section we want to show the whole IPCCCode
        // but in this section the A-G indicator should be removed
        var carbonCalculationsWithModifiedIPCCCode = RemoveAtivityFromFugitiveIPCCCodes(carbonCalculations);

        // PDF: Create table
        List<Tuple<string, DataTable>> tblFixedData = new List<Tuple<string, DataTable>>();
        // Column counts have to equal the number of values added per row, otherwise
        // DataTable.Rows.Add throws.
        DataTable dtBenchmark = CreateDataTableWithColumns(6);
        DataTable dtCarbonCalculations = CreateDataTableWithColumns(11);

        // PDF: Fill and add populated datatable in all DataTables
        foreach (var group in carbonCalculationsWithModifiedIPCCCode.GroupBy(x => x.IPCCCode))
        {
            string activityDescription = SplitIPCCCodeAndSourceCategoryActivity(group.Key).Item1;


            // Stored values are percentages and are divided by 100 into fractions; Allowance7=10
            // becomes 0.1. If Allowance7 is an integer type this is integer division and 10/100
            // gives 0.
            double allowance7 = group.First().Allowance7 / 100;
            double allowance8 = group.First().Allowance8 / 100;
            double allowance9 = group.First().Allowance9 / 100;
            double allowance10 = group.First().Allowance10 / 100;
            double allowance11 = group.First().Allowance11 / 100;
            double allowance12 = group.First().Allowance12 / 100;
            double allowance13 = group.First().Allowance13 / 100;

            double totalEmissionRate = allowance7 + allowance8 + allowance9 + allowance10 + allowance11 + allowance12 + allowance13;
            double adjustmentValue = 0;
            // Guards against division by zero; a zero intensity leaves the adjustment at 0.
            if (group.First().EmissionIntensity != 0)
            {
                // Example: Benchmark 90, EmissionIntensity 100 gives (0.9 - 1) / 100 = -0.001.
                adjustmentValue = (group.First().Benchmark / group.First().EmissionIntensity - 1) / 100;
            }


            dtBenchmark.Rows.Add(activityDescription,
                group.First().Benchmark,
                group.First().EmissionIntensity,
                1,
                100,
                adjustmentValue);


            // 11 values: description, activity, seven allowance fractions, their total and the max
            // allowance, matching the 11 columns made above.
            dtCarbonCalculations.Rows.Add(
                // PDF: Activity Description
                activityDescription,

                // PDF: Industrial Activity
                group.First().IndustryActivity,

                // PDF: Emission Rate Column
                allowance7, allowance8, allowance9, allowance10, allowance11,
                allowance12, allowance13,

                // PDF: Total Emission Rate
                totalEmissionRate,

                // PDF: Max Allowance
                group.First().MaxAllowance / 100);
        }

        // The names "New Table" and "New Table01" identify the tables on the server side and pair
        // each DataTable with its place in the report.
        tblFixedData.Add(new Tuple<string, DataTable>("New Table", dtBenchmark));
        tblFixedData.Add(new Tuple<string, DataTable>("New Table01", dtCarbonCalculations));

        return PolulateSpecificPdf("4c3c2048-117b-4848-b7de-cb29e376bfe3", fieldData, tblFixedData);
    }

    // PDF: Helper function to copy the calculations with the activity removed from fugitive IPCC codes
    private List<CarbonCalculation> RemoveAtivityFromFugitiveIPCCCodes(List<CarbonCalculation> carbonCalculations)
    {
        // Works on clones so that trimming IPCCCode here does not change the caller's list, which
        // other sections still need with the full code.
        var carbonCalculationsWithModifiedIPCCCode = carbonCalculations.Select(carbonCalc => carbonCalc.Clone()).ToList();
        foreach (var carbon in carbonCalculationsWithModifiedIPCCCode.Where(x => x.IsDA180_01B_1 || x.IsDA180_01B_2))
        {
            // PDF: Remove activity from the ipcc code if 1B1 or 1B2
            carbon.IPCCCode = SplitIPCCCodeAndSourceCategoryActivity(carbon.IPCCCode).Item1;
        }
        return carbonCalculationsWithModifiedIPCCCode;
    }

    private void barButtonItem1_ItemClick(object sender, ItemClickEventArgs e)
    {
        // PDF: Load the IPCC Code Management Control
        ChangeControl(new IPCCCodeManagement());
    }

#if RENVEFEN_OTHER_VERSION // another version of this handler; the built one is in CarbonxManager.Control.cs
    private async void bbiDeletePeriod_ItemClick(object sender, ItemClickEventArgs e)
    {
        // PDF: Get the currently selected node's underlying DTO
        var carbonCalc = GetSelectedMappedObject<CarbonCalculation>();
        // Nothing happens when the selected node is not a CarbonCalculation.
        if (carbonCalc is null) return;

        var confirm = MessageBox.Show(
            $"Are you sure you want to remove '{carbonCalc.Label}'?",
            "Confirm Deletion",
            MessageBoxButtons.OKCancel,
            MessageBoxIcon.Warning);

        if (confirm != DialogResult.OK) return;
        // Async void is needed for the event handler signature; exceptions thrown by the awaited
        // delete are not caught here.
        await DeleteNodeItem(() => CarbonCalculationEndpoint.Delete(carbonCalc.Id));
    }
#endif

#if RENVEFEN_OTHER_VERSION // another version of this handler; the built one is in CarbonxManager.Control.cs
    private async void bbiDeleteDevice_ItemClick(object sender, ItemClickEventArgs e)
    {
        var dev = GetSelectedMappedObject<Device>();
        if (dev is null) return;

        var confirm = MessageBox.Show(
            $"Are you sure you want to remove '{dev.UniqueID}'?",
            "Confirm Deletion",
            MessageBoxButtons.OKCancel,
            MessageBoxIcon.Warning);

        if (confirm != DialogResult.OK) return;
        // Devices are deleted by UniqueID instead of by Id.
        await DeleteNodeItem(() => DeviceEndpoint.Delete(dev.UniqueID));
    }
#endif

#if RENVEFEN_OTHER_VERSION // another version of this member; the built one is in CarbonxManagerControl.LoadAndYearEditing.cs (it fits the CarbonX v2 clients and the Data.DeleteObjectResult enum)
    private async Task<DeleteObjectResult?> DeleteNodeItem(Func<Task<DeleteObjectResult>> serviceDelete)
    {
        // PDF: Call the service delete method
        var result = await serviceDelete();
        // Result is dereferenced without a null check, so serviceDelete must always return a
        // result.
        if (!result.Val)
        {
            // PDF: If it doesn't delete from DB, show message
            var errMsg = result.GetErrMsgStr();
            // PDF: Not all object are locked by the same customer, if this is the case then show the list
            if (string.IsNullOrEmpty(errMsg) && result.DependantErrors?.Count > 0)
            {
                // PDF: Getting a list of all the customers that use it not just the first 
                var customerGroups = result.DependantErrors
                    .GroupBy(error => error.Message).ToList();
                // With a single customer no list is shown here; only the main message box that
                // follows is displayed.
                if (customerGroups.Count > 1)
                {
                    var errors =
                        $"Cannot delete: Item is used by the following {customerGroups.Count} customers.\n\n";

                    // Dependant errors are grouped by Message, which holds the customer text, so
                    // each customer heading is printed once and its items are listed below it.
                    foreach (var group in customerGroups)
                    {
                        errors += $"{group.First().Message}\n";
                        foreach (var item in group)
                        {
                            errors +=
                                $"    Exporter SIC Code: {item.ObjectName}\n    Return Period: {item.ObjectDetail}\n    Exporter Name: {item.ObjectDescription}\n\n";
                        }
                    }

                    MessageBox.Show(errors, "Errors when trying to delete",
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Error);
                }
            }

            // PDF: Main message
            MessageBox.Show(errMsg, "Errors when trying to delete", MessageBoxButtons.OKCancel);

            // PDF: Don't delete it from tree view if return was false
            return result;
        }

        // PDF: Deleteing of node once deleted from DB
        DeleteSelectedNode();

        return result;
    }
#endif

#if RENVEFEN_OTHER_VERSION // another version of this handler; the built one is in CarbonxManager.Control.cs
    private async void bbiDeleteDataProvider_ItemClick(object sender, ItemClickEventArgs e)
    {
        // PDF: Get the currently selected node's underlying DTO
        var dataProvider = GetSelectedMappedObject<DataProviderDto>();
        if (dataProvider is null) return;

        var confirm = MessageBox.Show(
            $"Are you sure you want to remove '{dataProvider.DataProviderCode}'?",
            "Confirm Deletion",
            MessageBoxButtons.OKCancel,
            MessageBoxIcon.Warning);

        if (confirm != DialogResult.OK) return;
        await DeleteNodeItem(() => DataProviderEndpoint.Delete(dataProvider.Id));
    }
#endif

#if RENVEFEN_OTHER_VERSION // another version of this handler; the built one is in CarbonxManager.Control.cs
    private async void bbiDeleteActivity_ItemClick(object sender, ItemClickEventArgs e)
    {
        // PDF: Get the currently selected node's underlying DTO
        var carbonActivity = GetSelectedMappedObject<CarbonActivityMultiYear>();
        if (carbonActivity is null) return;

        var confirm = MessageBox.Show(
            $"Are you sure you want to remove '{carbonActivity.Label} - {carbonActivity.YearOfDataTo}'?",
            "Confirm Deletion",
            MessageBoxButtons.OKCancel,
            MessageBoxIcon.Warning);

        if (confirm != DialogResult.OK)
        {
            return;
        }
        else
        {
            // The true argument is passed straight to DeleteActivityMultiyear; what it means is
            // defined by that endpoint.
            await DeleteNodeItem(() => CarbonxFacilityEndpoint.DeleteActivityMultiyear(carbonActivity.Id, true));
        }
    }
#endif
    private List<Tuple<string, string>> GenerateFieldDataHeader(CarbonCalculation carbonCalculation, DataProviderDto dataProvider)
    {
        // The keys must match the form field names in the PDF template. The null-forgiving
        // operator only quiets the compiler, so null values still reach the server.
        var fieldData = new List<Tuple<string, string>>
        {
            new Tuple<string, string>( "Licensee",  carbonCalculation.Licensee!),
            new Tuple<string, string>( "Warehouse Number",  carbonCalculation.WarehouseNumber!),
            new Tuple<string, string>( "Excise Client Code",  carbonCalculation.ExciseClientCode!),

            new Tuple<string, string>( "Physical Address Line 1",  dataProvider.AddressLine1!),
            new Tuple<string, string>( "Physical Address Line 2",  dataProvider.AddressLine2!),
            new Tuple<string, string>( "Trading As",  carbonCalculation.TradingAs!),
            new Tuple<string, string>( "Postal Code",  dataProvider.PostalCode!),

            new Tuple<string, string>( "Accounting Period From",  carbonCalculation.AccountingPeriodFrom!),
            new Tuple<string, string>( "Accounting Period To",  carbonCalculation.AccountingPeriodTo!),
        };
        return fieldData;
    }

    // PDF: Helper function to create a data table with the number of columns to create
    private DataTable CreateDataTableWithColumns(int columnCount)
    {
        var dt = new DataTable();
        // Columns are named Col1..ColN starting at 1, and untyped, so every value is stored as a
        // string.
        for (int i = 1; i <= columnCount; i++)
        {
            dt.Columns.Add($"Col{i}");
        }
        return dt;
    }

#if RENVEFEN_OTHER_VERSION // another version of this handler; the built one is in CarbonxManager.Control.cs
    private async void bbiDeleteFacility_ItemClick(object sender, ItemClickEventArgs e)
    {
        // PDF: Get the currently selected node's underlying DTO
        var facility = GetSelectedMappedObject<CarbonFacility>();
        if (facility is null) return;

        var confirm = MessageBox.Show(
            $"Are you sure you want to remove '{facility.VisionNumber} - {facility.Name}'?",
            "Confirm Deletion",
            MessageBoxButtons.OKCancel,
            MessageBoxIcon.Warning);

        if (confirm != DialogResult.OK) return;
        // Facilities are deleted by VisionNumber, the same key shown to the user in the prompt.
        await DeleteNodeItem(() => CarbonxFacilityEndpoint.Delete(facility.VisionNumber));
    }
#endif

    private byte[] PolulateSpecificPdf(string reportId, List<Tuple<string, string>> fieldData, List<Tuple<string, DataTable>> dataTables)
    {
        byte[] docPdf;
        // The field list goes to the server as an object while the tables are sent pre-serialized
        // as a JSON string, and the server has to read each in that form. This is a blocking call
        // on the UI thread.
        docPdf = Utils.ServerPostCall<byte[]>("PDFReports/GetPDFReportDocument", new Dictionary<string, object> {
            { "ReportID", reportId },
            { "FieldData", fieldData},
            { "TableData", JsonConvert.SerializeObject(dataTables) }
        });

        return docPdf;
    }

}
