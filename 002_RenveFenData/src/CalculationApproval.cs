/*
 * Holds one approval record for a transaction: its current approval level, workflow stage and
 * workflow instance ID, linked back through the Transaction navigation.
 */
namespace RenveFen.Data
{
    public partial class CalculationApproval : ITransactionData
    {
        public long CalcApprovalID { get; set; }
        public long TransactionID { get; set; }
        public string CurrentApprovalLevel { get; set; }
        public string WorkflowStage { get; set; }
        public string WFInstanceID { get; set; }
    
        public virtual Transaction Transaction { get; set; }
    }
}
