namespace RenveFen.Logic.CarbonX.Units
{
    /// <summary>Units of <see cref="ExtraEnergy"/>: energy units UnitsNet's EnergyUnit does not hold.</summary>
    public enum ExtraEnergyUnit
    {
        /// <summary>Terajoule (TJ), the base unit of ExtraEnergy.</summary>
        Terajoule = 1,
    }

    /// <summary>Units of <see cref="ExtraVolume"/>: gas volumes at normal conditions.</summary>
    public enum ExtraVolumeUnit
    {
        /// <summary>Normal cubic metre (Nm³).</summary>
        NormalMetreCubed = 1,
    }

    /// <summary>Units of <see cref="Currency"/>.</summary>
    public enum CurrencyUnit
    {
        /// <summary>South African rand (R).</summary>
        Rand = 1,
    }
}
