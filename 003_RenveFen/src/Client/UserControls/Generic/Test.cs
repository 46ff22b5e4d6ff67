/*
 * Builds a sample YearDto action that sets Description to the end date's year as text. The action
 * is registered for changes to EndDate and StartDate.
 */
using System;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.UserControls.Generic
{
	public class Test
    {

        public Test()
        {
            var testUpdateAllData = new System.Action<YearDto>((dto) =>
            {
                dto.Description = dto.EndDate.Year.ToString();
            });

            var test = new GenericUpdateFieldAction<YearDto>(testUpdateAllData, dto => dto.EndDate, dto => dto.StartDate);





        }


    }
}
