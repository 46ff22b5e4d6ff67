/*
 * Registers with EnumsNET a custom enum format that renders each member as the Description of its
 * CalculationDescriptionAttribute. RegisterEnumFormats must run before enums are formatted this
 * way.
 */
using EnumsNET;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DTO.CarbonX;

public class CarbonxEnumsNETProfile
{
    private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(CarbonxEnumsNETProfile));

    public void RegisterEnumFormats()
    {
        Enums.RegisterCustomEnumFormat(member =>
        {
            var descAttr = member.Attributes.Get<CalculationDescriptionAttribute>();

            return descAttr?.Description;
        });
    }
}
