using System;

namespace RenveFen.Utilities.Comments
{
    /// <summary>
    /// What a system template comment is for: an income category, mining income, a gold mine.
    /// </summary>
    [Flags]
    public enum SystemCommentFlags
    {
        None = 0,
        IncomeCategory = 1,
        MineIncome = 2,
        GoldMine = 4
    }
}
