/*
 * Converts between the company, facility, activity, device, year, period and reference-table
 * entities and their DTOs with AutoMapper. Entity-to-DTO maps rename keys, flatten values from
 * related entities and map child collections through the other maps declared here. Most reverse
 * maps ignore navigation properties and child collections, so mapping a DTO back leaves those
 * relations on the entity as they are. Years are the exception: their device-year values are
 * copied onto the entity's existing rows by Id once the main map has run.
 */
using System.Linq;
using RenveFen.Data.DTO.CarbonX;
using AutoMapper;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic.CarbonX
{
    public class CarbonXMappingProfile : Profile
    {
        public CarbonXMappingProfile()
        {
            // List items carry only Id and Name, renamed from CompanyID and CompanyName; any other
            // members map by matching names.
            CreateMap<Company, CompanyForListDto>()
                .ForMember(x => x.Id, expression => { expression.MapFrom(y => y.CompanyID); })
                .ForMember(x => x.Name, expression => { expression.MapFrom(y => y.CompanyName); });

            // Facilities and company years go through their own maps below, and TaxYear rows are
            // reduced to their end dates, so two tax years become a list of two dates.
            CreateMap<Company, CompanyDto>()
                .ForMember(x => x.Id, expression => { expression.MapFrom(y => y.CompanyID); })
                .ForMember(x => x.Name, expression => { expression.MapFrom(y => y.CompanyName); })
                .ForMember(x => x.Facilities, expression => { expression.MapFrom(y => y.carbonx_Facility); })
                .ForMember(x => x.CompanyYears, y => { y.MapFrom(z => z.carbonx_CompanyYear); })
                .ForMember(x => x.FinancialYearEndDates, y => { y.MapFrom(z => z.TaxYear.Select(year => year.EndDate).ToList()); });

            // Reference tables, contacts and address books map both ways by matching member names
            // only.
            CreateMap<carbonx_ReferenceTableB1, ReferenceTableB1Dto>().ReverseMap();
            CreateMap<carbonx_ReferenceTableEFCH4, ReferenceTableEFCH4Dto>().ReverseMap();
            CreateMap<carbonx_ReferenceTableEFCO2, ReferenceTableEFCO2Dto>().ReverseMap();
            CreateMap<carbonx_ReferenceTableEFN2O, ReferenceTableEFN2ODto>().ReverseMap();
            CreateMap<carbonx_ReferenceTableNCV, ReferenceTableNCVDto>().ReverseMap();
            CreateMap<Contact, ContactDto>().ReverseMap();
            // The reverse map ignores Company and carbonx_Year, so mapping a DTO back neither
            // replaces nor adds related companies or years.
            CreateMap<carbonx_DataProvider, DataProviderDto>()
                .ForMember(x => x.Companies, y => { y.MapFrom(x => x.Company); })
                .ForMember(x => x.Years, y => { y.MapFrom(z => z.carbonx_Year); })
                .ReverseMap()
                .ForMember(x => x.Company, y => { y.Ignore(); })
                .ForMember(x => x.carbonx_Year, y => { y.Ignore(); });

            CreateMap<AddressBook, AddressBookDto>().ReverseMap();

            // Facilities nest activities and activities nest devices, so a CompanyDto carries the
            // whole facility, activity and device tree.
            CreateMap<carbonx_Facility, FacilityDto>()
                .ForMember(x => x.Activities, y => { y.MapFrom(z => z.carbonx_Activity); })
                .ReverseMap()
                .ForMember(x => x.carbonx_Activity, y => { y.Ignore(); });

            CreateMap<carbonx_ReferenceTableIPCCCodes, ReferenceTableIPCCCodeDto>().ReverseMap();
            // As with facilities, the reverse map leaves the entity's device collection untouched.
            CreateMap<carbonx_Activity, ActivityDto>()
                .ForMember(x => x.Devices, expression => { expression.MapFrom(y => y.carbonx_Device); })
                .ReverseMap()
                .ForMember(X => X.carbonx_Device, Y => { Y.Ignore(); });

            CreateMap<carbonx_Device, DeviceDto>().ReverseMap();

            // The year description is flattened in from the linked year; the reverse map ignores
            // the periods collection, so it is not mapped back like the other
            // members.
            CreateMap<carbonx_CompanyYear, CompanyYearDto>()
                .ForMember(x => x.Description, y => { y.MapFrom(z => z.carbonx_Year.Description); })
                .ForMember(x => x.Periods, expression => { expression.MapFrom(y => y.carbonx_Period); })
                .ReverseMap()
                .ForMember(x => x.carbonx_Period, y => { y.Ignore(); });

            CreateMap<carbonx_Year, YearDto>()
                .ForMember(x => x.DeviceYearValues, y => { y.MapFrom(z => z.carbonx_DeviceYearValues); });

            // The reverse map for years is declared separately. The nested device-year values are
            // mapped onto the year's own rows with the same Id, so edited keys are kept and no new
            // rows are added for Entity Framework to insert again.
            CreateMap< YearDto,carbonx_Year >()
                .ForMember(x => x.carbonx_DeviceYearValues, y => { y.Ignore(); })
                .AfterMap((src, dest, context) =>
                {
                    // Only rows already on the entity are visited. A DTO entry whose Id matches no
                    // row is skipped, and a row with no matching entry keeps its values.
                    foreach (var value in dest.carbonx_DeviceYearValues)
                    {
                        // With a null DTO list no row changes; if Ids repeat in the DTO, the first
                        // entry wins.
                        var valueDto = src.DeviceYearValues?.FirstOrDefault(x => x.Id == value.Id);
                        // Mapping onto the existing instance uses the DTO-to-entity map below,
                        // which keeps the row's device link.
                        if (valueDto != null)
                            context.Mapper.Map(valueDto, value);
                    }
                });

            // Device name, IPCC code, facility name and company name are read by walking device,
            // activity, facility and company.
            CreateMap<carbonx_DeviceYearValues, DeviceYearValuesDto>()
                .ForMember(x => x.DeviceName, y => { y.MapFrom(z => z.carbonx_Device.Name); })
                .ForMember(x => x.Activity, y => { y.MapFrom(z => z.carbonx_Device.carbonx_Activity.IPCCCode); })
                .ForMember(x => x.Facility,
                    y => { y.MapFrom(z => z.carbonx_Device.carbonx_Activity.carbonx_Facility.Name); })
                .ForMember(x => x.CompanyName, y =>
                {
                    y.MapFrom(z =>
                        z.carbonx_Device.carbonx_Activity.carbonx_Facility.Company.CompanyName);
                });

            // Ignoring carbonx_Device keeps the row's device relation when values come back from a
            // DTO.
            CreateMap<DeviceYearValuesDto, carbonx_DeviceYearValues>()
             .ForMember(x => x.carbonx_Device, y => { y.Ignore(); });

            // The state's StateName is shown as display text, and the reverse map ignores
            // CalculationState and the inputs.
            CreateMap<carbonx_Period, PeriodDto>()
                .ForMember(x => x.CalculationStateDisplay, y => { y.MapFrom(z => z.CalculationState.StateName); })
                .ForMember(x => x.Inputs, y => { y.MapFrom(z => z.carbonx_PeriodInput); })

                .ReverseMap()
                .ForMember(x => x.CalculationState, y => { y.Ignore(); })
                .ForMember(x => x.carbonx_PeriodInput, y => { y.Ignore(); });

            // Each input's device is nested as a DeviceDto through the device map above; the
            // reverse map ignores it.
            CreateMap<carbonx_PeriodInput, PeriodInputDto>()
                .ForMember(x => x.Device, y => { y.MapFrom(z => z.carbonx_Device); })
                .ReverseMap()
                .ForMember(x => x.carbonx_Device, y => { y.Ignore(); });
        }
    }
}
