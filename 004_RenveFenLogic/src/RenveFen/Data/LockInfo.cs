/*
 * Records a lock on a movement header: its status, the user level holding it, remarks and when it
 * was taken.
 */
namespace RenveFen.Data
{
    using System;

    public partial class LockInfo
    {
        public long LockID { get; set; }
        public long MovementHdrID { get; set; }
        public string LockStatus { get; set; }
        public string UserLevel { get; set; }
        public string Remarks { get; set; }
        public System.DateTime LockDateTime { get; set; }
    }
}
