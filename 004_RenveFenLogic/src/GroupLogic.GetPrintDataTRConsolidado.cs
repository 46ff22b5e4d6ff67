/*
 * Builds the printable consolidated group report for one TR year. It loads the group, its
 * companies and the matching calculation template parts, then runs the company and combined TRRTC
 * calculations inside a progress channel. It turns the results into TR parts and fills a grid's
 * columns, rows and print data from them. The grid is returned with converted grid styles and a
 * group caption, and any exception inside the method is logged and rethrown as RenveFenException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.WaitOperations;
using System.Data.Entity;
using DevExpress.Spreadsheet;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using Style = DevExpress.Spreadsheet.Style;
using RenveFen.Logic.Reporting;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        /// <summary>
        /// Static logger tagged with the GroupLogic type; the catch block below writes failures to
        /// it.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger( typeof(GroupLogic) );

        public static async Task<GridResult> GetPrintDataTR_Consolidado( IRenveFenDbContext db,
            int groupID, int currentUserID, int trYearID )
        {
            try
            {
                var grp = await db.Group.FindAsync( groupID );
                var companyList = await GroupLogic.GetCompanies( db, groupID, currentUserID );
                var trYear = await db.TRYear.FindAsync( trYearID );
                // Keeps only parts whose Code equals the group-calculation algorithm constant,
                // ignoring case; a null Code is filtered out before Equals is called, so it cannot
                // throw NullReferenceException.
                var templateGroups = ( await RenveFenCalculationHandler.GetTRCalcParts( db ) )
                    .Where( g => g.Code != null && g.Code.Equals( RenveFenCalculationHandler.TR_AlgoritmoParaImpdesGrupoCalculo, StringComparison.OrdinalIgnoreCase ) )
                    .ToList();

                var companyGroupTrrtcDataList = new List<CompanyGroupTRRTCData>();
                var trrtcHeadersByCompany = new Dictionary<int, bool>();
                var trrtcHeadersList = new List<TRRTCHeader>();
                Data.Group group = null;

                var trData = true;

                if ( trData )
                {
                    // The channel is disposed when the using block ends, after progress is reset
                    // to zero, so its label only spans the calculation steps.
                    using ( WaitOperationUpdateChannel waitUpdateChannel = new WaitOperationUpdateChannel( "Datos tablas de renta modelos 180 y 347" ) )
                    {
                        var measureOp = new MeasuredWaitOperationTask( "TR_ConsolidadoGrupo", waitUpdateChannel );
                        // Both Primario and Garrulo incomes are requested for the company headers,
                        // although only the Primario group-calculation entry is read back below.
                        var incomeTypes = new List<RTCIncomeType> { RTCIncomeType.Primario, RTCIncomeType.Garrulo };
                        var calcType = CalcType.Calculate;
                        var calcOptions = new CalcOptions.GeneralCalcOptions();
                        XmlList xmlListB1Parts = await RenveFenCalculationHandler.GetXmlListB1Parts( db );
                        // Reloads the group through GroupHandler by the found entity's ID; its
                        // Alternative feeds both the header and the combined calculation.
                        group = await GroupHandler.GetGroup(null, grp.ID );
                        Data.TRYear year = await TRYearHandler.GetTRYear( null, trYearID );
                        XmlList xmlListB2Parts = await RenveFenCalculationHandler.GetXmlListB2Parts( db );
                        XmlList xmlListImpdesB2Parts = await RenveFenCalculationHandler.GetXmlListImpdesB2PartsCompany( db );
                        Alternative alternative = group.Alternative;
                        var trrtcData = await GroupLogic.GetCompaniesTrrtcHeaders( db, companyList, xmlListB1Parts, alternative, incomeTypes, calcType );
                        // Starts empty, is handed to CalculateCombinedTrrtc and is then read by
                        // income type.
                        var trrtcHeadersGroupCalculationDictionary = new Dictionary<RTCIncomeType, Dictionary<int, bool>>();
                        var combinedTrrtc = await GroupLogic.CalculateCombinedTrrtc( group
                            , alternative
                            , calcType
                            , trrtcData
                            , xmlListB2Parts
                            , xmlListImpdesB2Parts
                            , templateGroups
                            , trrtcHeadersGroupCalculationDictionary
                            , string.Empty );

                        companyGroupTrrtcDataList = trrtcData.ToList();
                        // Indexing a missing Primario key throws KeyNotFoundException, which ends
                        // in the catch below.
                        trrtcHeadersByCompany = trrtcHeadersGroupCalculationDictionary[ RTCIncomeType.Primario ];
                        trrtcHeadersList = combinedTrrtc.TrrtcHeaders;
                        waitUpdateChannel.UpdatePercentageUnbuffered( 0f );
                    }
                }

                var xmlListB1Parts2 = await RenveFenCalculationHandler.GetXmlListB1Parts( db );
                // Merges the template groups, freshly loaded B1 parts, per-company data, Primario
                // header flags and combined headers into the TR parts that drive the grid.
                var partList = await GetTRParts( db, trYear, group, templateGroups, xmlListB1Parts2, companyGroupTrrtcDataList, trrtcHeadersByCompany, string.Empty, trrtcHeadersList );

                // Empty containers that GetPrintData_TR_GroupConsolidation fills in place; they
                // are wrapped into GridData only after that call returns.
                var grid01ColumnList = new RenveFen.Data.Grid.ColumnList();
                var grid01RowList = new RenveFen.Data.Grid.RowList();
                var grid01PrintData = new RenveFen.Data.Grid.PrintData();

                await GroupLogic.GetPrintData_TR_GroupConsolidation( db, grp, trYear, partList, grid01ColumnList, grid01RowList, grid01PrintData );
                var grid01 = new GridData { ColumnList = grid01ColumnList, RowList = grid01RowList, PrintData = grid01PrintData };

                var style = await PrintReportHandler.GetGridStyles( null );
                // Shared grid styles from the print handler, mapped to the RenveFen style list
                // that GridResult carries.
                var convertedStyle = ConvertToRenveFenStyleList( style );

                // Report caption joining code and description with a space, so Code G01 and
                // Description Norte give "G01 Norte".
                var additionalData = new Dictionary<string, object>
                {
                    { "Grupo", $"{grp.Code} {grp.Description}" }
                };

                return new GridResult
                {
                    Grid = grid01,
                    Style = convertedStyle,
                    AdditionalData = additionalData
                };
            }
            catch ( Exception ex )
            {
                // Any failure, including a missing group or year, is logged with its stack trace
                // and rethrown as RenveFenException carrying only the message.
                log.Error( ex, "Error en GetPrintDataTR_Consolidado" );
                // The prefix names the method, so an inner message "X" becomes
                // "GroupLogic.GetPrintDataTR_Consolidado> X".
                throw new RenveFenException( "GroupLogic.GetPrintDataTR_Consolidado> " + ex.Message );
            }
        }
    }
}
