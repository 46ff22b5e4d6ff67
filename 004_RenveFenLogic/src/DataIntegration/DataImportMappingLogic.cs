using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data.DataIntegration;
using RenveFen.Data.Extensions;
using RenveFen.Framework.Model;

namespace RenveFen.Logic.DataIntegration;

public static class DataImportMappingLogic
{
    /// <summary>
    /// Asynchronously prepares the next data import mapping for the specified integration definition.
    /// </summary>
    /// <param name="db">The Entity Framework database context used to query data import map definitions and mapped columns.</param>
    /// <param name="integrationDefinitionId">The identifier of the integration definition whose mapping should be retrieved.</param>
    /// <returns>
    /// A task that represents the asynchronous operation. The task result contains a new <see cref="DataImportMapDefinition"/>
    /// following the latest stored map version, carrying over its data table, data source type, settings, last import
    /// information and mapped columns when such a version exists.
    /// </returns>
    public static async Task<DataImportMapDefinition> GetImportDataMapping(IRenveFenDbContext db, int integrationDefinitionId)
    {
        // Every version with its columns is loaded and sorted newest first, and only the first one
        // is kept, so the highest MapVersion becomes the base. When no version exists the result
        // is null and a fresh version 1 is built.
        var dataMappingEnt = (await db.DataImportMapDefinition.Include(d => d.DataImportMappedColumn)
                .Where(c => c.IntegrationDefinitionID == integrationDefinitionId)
                .OrderByDescending(c => c.MapVersion)
                .ToListAsync())
                .FirstOrDefault();
        
        // The sheet name of the integration definition gives the new mapping its name, for example
        // a sheet "Sales" gives "SalesImport".
        var integrationDef = DataIntegrationLogic.GetIntegrationDefinition(db, new IntegrationDefinition
        {
            ID = integrationDefinitionId
        });
        
        var newDataMapping = new
            DataImportMapDefinition
            {
                IntegrationDefinition = integrationDef,
                Name = $"{integrationDef.SheetName}Import",
                MapVersion = dataMappingEnt != null ? dataMappingEnt.MapVersion + 1 : 1,
                IntegrationDefinitionID = integrationDef.ID,
                ID = 0,
                PreviousVersionDataTableBytes = dataMappingEnt?.DataTableBytes ?? Array.Empty<byte>(),
                DataSourceType = dataMappingEnt?.DataSourceType,
                Settings = dataMappingEnt?.Settings,
                LastImportRunBy = dataMappingEnt?.LastImportRunBy ?? string.Empty,
                LastImportDate = dataMappingEnt?.LastImportDate ?? DateTime.MinValue
            };


        //map the entity data mapped columns into ui bllogic mapped columns
        if (dataMappingEnt != null)
        {
            foreach (var dmc in dataMappingEnt.DataImportMappedColumn)
            {
                var newDmc = new DataImportMappedColumn
                {
                    DefinitionID = dmc.DefinitionID,
                    ColumnName = dmc.ColumnName,
                    IsPrimaryKeyColumn = dmc.IsPrimaryKeyColumn,
                    MapsToSpreadSheetColumn = dmc.MapsToSpreadSheetColumn,
                    DoImport = dmc.DoImport                    
                };

                // Just inject existing columns directly
                newDataMapping.MappedColumns.Add(newDmc);
            }
        }
        return newDataMapping;


    }


    /// <summary>
    /// Retrieves all import data mappings for a specified integration definition.
    /// </summary>
    /// <param name="db">The Entity Framework database context used to access data import mappings.</param>
    /// <param name="integrationDefinitionId">The identifier of the integration definition whose import mappings should be retrieved.</param>
    /// <returns>
    /// A task that represents the asynchronous operation. The task result contains a list of
    /// <see cref="DataImportMapDefinition"/> objects for the specified integration definition, one per stored version,
    /// newest first.
    /// </returns>
    public static async Task<List<DataImportMapDefinition>> GetAllImportDataMapping(
        IRenveFenDbContext db,
        int                integrationDefinitionId
    )
    {
        var dataMappingEnt = await
            db
                .DataImportMapDefinition.Include(d
                    => d.DataImportMappedColumn) // Include the related DataImportMappedColumn entities
                .Where(c => c.IntegrationDefinitionID == integrationDefinitionId)
                .OrderByDescending(c => c.MapVersion)
                .ToListAsync();

        var newDataMappingDefinitions = new List<DataImportMapDefinition>();
        foreach (var dm in dataMappingEnt)
        {
            // Only the summary fields are copied here. Mapped columns, Settings and the
            // integration definition are left out even though the columns were loaded.
            var newDataMapping =
                new DataImportMapDefinition
                {
                    ID = dm.Id,
                    LastImportRunBy       = dm.LastImportRunBy,
                    LastImportDate        = dm.LastImportDate,
                    Name = dm.Name,
                    MapVersion = dm.MapVersion,
                    DataTableBytes    = dm.DataTableBytes,
                    DataSourceType    = dm.DataSourceType,
                };
            newDataMappingDefinitions.Add(newDataMapping);
        }

        return newDataMappingDefinitions;
    }


    /// <summary>
    /// Asynchronously saves a data import mapping definition and its mapped columns to the database.
    /// </summary>
    /// <param name="db">The Entity Framework database context used to persist the data import mapping definition and its mapped columns.</param>
    /// <param name="defData">The data import mapping definition to save. Its <see cref="DataImportMapDefinition.MappedColumns"/>
    /// property provides the mapped columns to persist along with the definition itself.</param>
    /// <returns>
    /// A task that represents the asynchronous operation. The task result is the mapping returned by
    /// <see cref="GetImportDataMapping"/> for the saved definition's integration definition.
    /// </returns>
    public static async Task<DataImportMapDefinition> SaveDataImportMappingDef(IRenveFenDbContext           db
                                                          , DataImportMapDefinition defData)
    {
        // Each save inserts a new row and never updates an existing one, so saving the same
        // MapVersion twice stores it twice.
        var dmdef = new Framework.Model.Entities.DataImportMapDefinition()
                    {
                        LastImportDate       = defData.LastImportDate,
                        LastImportRunBy      = defData.LastImportRunBy,
                        IntegrationDefinitionID = defData.IntegrationDefinitionID,
                        DataSourceType       = defData.DataSourceType,
                        DataTableBytes       = defData.DataTableBytes,
                        Name                 = defData.Name,
                        MapVersion           = defData.MapVersion,
                        TaxPeriod            = defData.TaxPeriod,
                        Settings             = defData.Settings
                    };
        db.DataImportMapDefinition.Add(dmdef);
        await db.SaveChangesAsync();
        // Dmdef.Id is only filled in once the first SaveChangesAsync has inserted the definition,
        // so the columns must be added after that save and not in the same batch, or every column
        // would get DefinitionID 0.
        var dmdefId = dmdef.Id;
        foreach (var col in defData.MappedColumns)
        {
            var dbcol = new Framework.Model.Entities.DataImportMappedColumn()
                        {
                            DefinitionID = dmdefId,
                            ColumnName = col.ColumnName,
                            IsPrimaryKeyColumn = col.IsPrimaryKeyColumn,
                            MapsToSpreadSheetColumn = col.MapsToSpreadSheetColumn,
                            DoImport = col.DoImport
                        };
            db.DataImportMappedColumn.Add(dbcol);
        }
        await db.SaveChangesAsync();
    
        // The result is not the saved version. It is the following version built from it, so
        // saving version 3 returns version 4 with the columns that were just saved.
        var imap = await GetImportDataMapping(db, defData.IntegrationDefinitionID);
        return imap;
    }
}
