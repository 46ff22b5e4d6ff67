/*
 * Lists the mine types a company income category can carry, numbered implicitly from zero in the
 * listed order.
 */
namespace RenveFen.Data
{
    /// <summary>
    /// Mine type of a company income category.
    /// </summary>
    public enum MineTypeEnum
    {
        /// <summary>
        /// None is zero, so an unset field reads as None.
        /// </summary>
        None,
        Additional,
        Coal_Mine,
        Colliery,
        DeepSee,
        Exploration,
        Flotation,
        Gold,
        GoldMine,
        Greenfields,
        HardRock,
        Isolated,
        Main,
        Mica,
        Mining,
        NonMine,
        NonMining,
        Other,
        PerGoldMine,
        Producing,
        Prospecting,
        Refinery,
        RsaGold,
        Surface,
        Training,
        Underground,
        Yes,
        YesStampDutyAccessRights,
    }
}
