using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.DataIntegration
{
    /// <summary>
    /// Represents the settings for <see cref="IntegrationDefinition"/> objects.
    /// </summary>
    public class IntegrationDefinitionSettings
    {
        #region Private Data Members

        /// <summary>
        /// An instance variable to hold onto the ReconTargetAddress property.
        /// </summary>
        private string reconTargetAddress;

        /// <summary>
        /// An instance variable to hold onto the ReconDifferenceLocation property.
        /// </summary>
        private string reconDifferenceLocation;

        /// <summary>
        /// An instance variable to hold onto the ReconTargetTotalLocalAddress property.
        /// </summary>
        private string reconTargetTotalLocalAddress;

        /// <summary>
        /// An instance variable to hold onto the ReconTargetCurrentTotalLocalAddress property.
        /// </summary>
        private string reconTargetCurrentTotalLocalAddress;

        /// <summary>
        /// An instance variable to hold onto the DataStartRow property.
        /// </summary>
        private int dataStartRow;

        /// <summary>
        /// An instance variable to hold onto the ReconColumnID property.
        /// </summary>
        private Guid reconColumnID;

        #endregion Private Data Members

        #region Public Properties

        /// <summary>
        /// Gets or sets the recon target cell address.
        /// </summary>
        public string ReconTargetAddress { get => reconTargetAddress; set => reconTargetAddress = value; }

        /// <summary>
        /// Gets or sets the recon difference cell address.
        /// </summary>
        public string ReconDifferenceLocation { get => reconDifferenceLocation; set => reconDifferenceLocation = value; }

        /// <summary>
        /// Gets or sets the recon target total local cell address.
        /// </summary>
        public string ReconTargetTotalLocalAddress { get => reconTargetTotalLocalAddress; set => reconTargetTotalLocalAddress = value; }

        /// <summary>
        /// Gets or sets the recon target current total local cell address.
        /// </summary>
        public string ReconTargetCurrentTotalLocalAddress { get => reconTargetCurrentTotalLocalAddress; set => reconTargetCurrentTotalLocalAddress = value; }

        /// <summary>
        /// Gets or sets the data start row.
        /// </summary>
        public int DataStartRow { get => dataStartRow; set => dataStartRow = value; }

        /// <summary>
        /// Gets or sets the recon column ID.
        /// </summary>
        public Guid ReconColumnID { get => reconColumnID; set => reconColumnID = value; }

        #endregion Public Properties

        #region Constructors and Finalizers

        /// <summary>
        /// Initializes an instance of the <see cref="IntegrationDefinitionSettings"/> class.
        /// </summary>
        public IntegrationDefinitionSettings()
        {

        }

        #endregion Constructors and Finalizers

        #region Logging Data Members

        /// <summary>
        /// A static variable holding onto the logger implementation.
        /// </summary>
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(IntegrationDefinitionSettings));

        #endregion Logging Data Members
    }
}
