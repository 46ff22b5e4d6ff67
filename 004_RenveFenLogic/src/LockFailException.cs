namespace RenveFen.Logic
{
    using RenveFen.Framework.Model.Entities;

    /// <summary>
    /// Represents an exception that is thrown reporting a lock failure during a calculation.
    /// </summary>
    [System.Serializable]
    public class LockFailException : System.Exception
    {
        private static Tracer.Serilog.Adapters.LoggerAdapter logger = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(LockFailException));
        /// <summary>
        /// <para>Gets the ID of the lock that failed.</para>
        /// </summary>
        public System.Guid LockID { get; private set; }

        /// <summary>
        /// <para>Gets the type of calculation that is in progress and has a lock on the resource.</para>
        /// </summary>
        public string CalculationType { get; private set; }

        /// <summary>
        /// <para>Gets the ID of the item that is locked.</para>
        /// </summary>
        public long ItemID { get; private set; }

        /// <summary>
        /// <para>Gets the ID of the instance that is being calculated and has a lock on the resource.</para>
        /// </summary>
        public System.Guid InstanceID { get; private set; }

        /// <summary>
        /// <para>Gets the date and time that the lock was created.</para>
        /// </summary>
        public System.DateTime LockTime { get; private set; }

        /// <summary>
        /// Gets the screen references where the lock was previously created.
        /// </summary>
        public string ScreenReferences { get; private set; }

        /// <summary>
        /// <para>Gets the ID of the user that has a lock on the resource.</para>
        /// </summary>
        public int UserID { get; private set; }

        /// <summary>
        /// Initializes the LockFailException class.
        /// </summary>
        public LockFailException()
            : base("The calculation has been locked by another user.") { }

        /// <summary>
        /// Initializes the LockFailException class.
        /// </summary>
        public LockFailException(RenveFen.Framework.Model.Entities.Lock lockInfo)
            : this()
        {
            // The message comes from the parameterless constructor, so callers get the standard
            // "locked by another user" text along with the lock details. A null lockInfo throws a
            // NullReferenceException here rather than this exception.
            this.LockID = lockInfo.LockID;
            this.CalculationType = lockInfo.CalculationType;
            this.ItemID = lockInfo.ItemID;
            this.InstanceID = lockInfo.InstanceID;
            this.LockTime = lockInfo.LockTime;
            this.ScreenReferences = lockInfo.ScreenReferences;
            // UserID holds the user who created the lock, which is the holder being reported, not
            // the user whose request failed.
            this.UserID = lockInfo.CreatedByUserID;
        }

        /// <summary>
        /// Initializes the LockFailException class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public LockFailException(string message) : base(message) { }

        /// <summary>
        /// Initializes the LockFailException class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="lockInfo">The Lock object that was created by another user that caused this exception.</param>
        public LockFailException(string message, Lock lockInfo) : base(message) 
        {
            // This copies the same fields as the Lock-only constructor. Keep both lists in step
            // when Lock gains or loses a field, or one constructor will leave a property at its
            // default value. A null lockInfo throws a NullReferenceException here as well.
            this.LockID = lockInfo.LockID;
            this.CalculationType = lockInfo.CalculationType;
            this.ItemID = lockInfo.ItemID;
            this.InstanceID = lockInfo.InstanceID;
            this.LockTime = lockInfo.LockTime;
            this.ScreenReferences = lockInfo.ScreenReferences;
            this.UserID = lockInfo.CreatedByUserID;
        }

        /// <summary>
        /// Initializes the LockFailException class.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data.</param>
        /// <param name="context">The contextual information about the source or destination.</param>
        [System.Security.SecuritySafeCritical]  // Exception base class has a LinkDemand and therefore this requires SecuritySafeCritical.
        protected LockFailException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Initializes the LockFailException class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference if no inner exception is specified.</param>
        public LockFailException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
