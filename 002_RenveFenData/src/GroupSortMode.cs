namespace RenveFen.Data
{
    /// <summary>
    /// Order in which the companies of a group are sorted.
    /// </summary>
    public enum GroupSortMode
    {
        UserDefined,
        Alpha,
        Alphabetical,
        Alphanumeric,
        ByMineNumber,
        COID,
        CoNum,
        Company,
        CompanyNum,
        CompanyOrder,
        CompanyReference,
        GroupFirst,
        Numeric,
        User,
    }
}
