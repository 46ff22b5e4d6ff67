namespace RenveFen.Client.Forms.Integration
{
    /// <summary>
    /// Provides objects to be mapped to integration parameter providers
    /// </summary>
    public interface IIntegrationDataObjectProvider
    {
        /// <summary>
        /// Each object may be mapped to integration parameter providers.
        /// </summary>
        object[] DataObjects { get; }
    }
}
