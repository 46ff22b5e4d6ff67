namespace RenveFen.Client.Forms.Dialogs.Managers
{
    /// <summary>
    /// The change of a company's functional currency: the same currency and effective-date choice as the local
    /// currency change (<see cref="ChangeLocalCurrency"/>); the callers send no spot rate for it.
    /// </summary>
    public class ChangeCurrency : ChangeLocalCurrency
    {
        public ChangeCurrency()
        {
            Text = "Change Functional Currency";
        }
    }
}
