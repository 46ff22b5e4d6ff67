/*
 * Copies edited IT10B fields onto stored controlled foreign company entities and persists them
 * with one save. Each record's entity is loaded by id, along with its linked foreign company, and
 * its fields are overwritten in turn. Nothing is written until every record has been applied.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data.DTO.CFC;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic.Calculations.Accrual.CFC
{
    public static partial class CfcData
    {
        public static async Task UpdateIT10BData(IRenveFenDbContext db, List<IT10BRecord> updatedRecords)
        {
            foreach (var record in updatedRecords)
            {
                // SingleAsync throws if no entity, or more than one, has this id; that ends the
                // method before the save, so none of the earlier records' changes are written.
                var cfc = await db.ControlledForeignCompany.Include(x => x.LinkedForeignCompany)
                    .SingleAsync(x => x.Id == record.ControlledForeignCompanyId);

                // Each field is overwritten with the record's value as it stands, null included;
                // nothing is merged.
                cfc.RegisteredName = record.RegisteredName;
                cfc.RegisteredAddress = record.RegisteredAddress;
                cfc.PhysicalAddress = record.PhysicalAddress;
                cfc.ContactEmail = record.ContactEmail;
                cfc.ContactPhoneNumber = record.ContactPhoneNumber;
                cfc.ForeignTaxReference = record.ForeignTaxReference;
                cfc.CountryOfIncorporation = record.CountryOfIncorporation;
                cfc.CountryOfEffectiveManagement = record.CountryOfEffectiveManagement;
                cfc.PrimaryActivity = record.PrimaryActivity;
                cfc.NumberOfEmployees = record.NumberOfEmployees;
                cfc.ProtectedCellCompany = record.ProtectedCellCompany;
                cfc.ParticipationRightsExcluded = record.ParticipationRightsExcluded;
                cfc.TaxableAsPartOfAGroupTaxation = record.TaxableAsPartOfAGroupTaxation;
            }
            // One save after the loop writes the changes to all tracked entities together.
            await db.SaveChangesAsync();
        }
    }
}
