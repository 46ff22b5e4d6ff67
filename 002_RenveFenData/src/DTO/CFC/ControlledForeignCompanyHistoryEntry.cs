using System;

namespace RenveFen.Data.DTO.CFC
{
    /// <summary>
    /// Single entry in the CFC qualification history timeline.
    /// </summary>
    public class ControlledForeignCompanyHistoryEntry
    {
        /// <summary>
        /// Database ID of the history entry
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// CFC ID this history entry belongs to
        /// </summary>
        public int ControlledForeignCompanyId { get; set; }
        
        /// <summary>
        /// Date when the action occurred
        /// </summary>
        public DateTime ActionDate { get; set; }
        
        /// <summary>
        /// Type of action
        /// </summary>
        public int Action { get; set; }
        
        /// <summary>
        /// Ownership percentage at this point in time
        /// </summary>
        public decimal OwnershipPercentage { get; set; }
        
        /// <summary>
        /// CFC qualification status at this point in time
        /// </summary>
        public bool CfcQualification { get; set; }
    }
}
