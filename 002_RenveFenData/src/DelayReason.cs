namespace RenveFen.Data
{
    /// <summary>
    /// Why a calculation's payment is delayed (shown in the overview tooltip).
    /// </summary>
    public class DelayReason
    {
        public int ID;
        public string Description;
    }
}
