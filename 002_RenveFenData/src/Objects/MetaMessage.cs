using RenveFen.Utilities;

namespace RenveFen.Data.Objects
{
    /// <summary>
    /// A system message the server sends with calculation data ("SystemMessages" on the client),
    /// telling the screen what happened to the data, for example that mappings were removed.
    /// </summary>
    public class MetaMessage : XmlObject
    {
        public enum Messages
        {
            None,
            Default,
            Done,
            Success,
            Updated,
            Refresh,
            UnableToSave,
            MappingsRemoved,
            OperationalLossesUpdated,
            RemoveBroughtforwardLosses,
            RemovedPads,
            SetProvDataFromCTC,
        }

        //Fields
        public Messages Message;

        public MetaMessage()
            : base("metaMsg")
        {
        }
    }
}
