namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    /// The CarbonX reference tables. Callers name the net calorific value and emission factor tables
    /// in several ways (NCV, Ncv, ReferenceTableNCV, EFCH4, Ef_CH4, ...); those names are the same
    /// members.
    /// </summary>
    public enum ReferenceTable
    {
        NetCalorificValue,
        EmissionFactorCH4,
        EmissionFactorCO2,
        EmissionFactorN2O,
        IPCC,
        B1,
        Cct,
        Ncf,
        Group,
        CoalFuelMixAverage,
        NaturalGasFuelMixAverage,
        PetroleumFuelMixAverage,
        TransportationAndMobileCombustionFuelMixAverage,
        WasteFuelMixAverage,

        NCV = NetCalorificValue,
        Ncv = NetCalorificValue,
        ReferenceTableNCV = NetCalorificValue,
        EFCH4 = EmissionFactorCH4,
        Ef_CH4 = EmissionFactorCH4,
        ReferenceTableEFCH4 = EmissionFactorCH4,
        EFCO2 = EmissionFactorCO2,
        Ef_CO2 = EmissionFactorCO2,
        ReferenceTableEFCO2 = EmissionFactorCO2,
        EFN2O = EmissionFactorN2O,
        Ef_N2O = EmissionFactorN2O,
        ReferenceTableEFN2O = EmissionFactorN2O,
        IPCCCode = IPCC,
    }
}
