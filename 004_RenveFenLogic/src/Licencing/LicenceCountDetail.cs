using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using Logger = RenveFen.Tracer.Serilog.Adapters.LoggerAdapter;

namespace RenveFen.Logic.Licencing
{
    /// <summary>
    /// This class implements a data store for the various counts of the licences. It contains all counts together in one place.
    /// </summary>
    [ForceJsonTypeNameHandling]
    public class LicenceCountDetail
    {
        #region LoggerAdapter

        /// <summary>
        /// Shared by all instances; the summary states that every read is traced through this
        /// logger, though the getters shown write nothing to it.
        /// </summary>
        private static readonly Logger Logger = LogManagerAdapter.GetLogger(typeof(LicenceCountDetail));

        #endregion
        
        #region Fields

        /// <summary>
        /// The fields are readonly and set only in the constructor, so the counts never change
        /// after construction.
        /// </summary>
        readonly string _name;

        readonly int _totalLicenceCount;

        readonly int _usedLicenceCount;

        #endregion

        #region Constructor

        /// <summary>
        /// This constructor creates a fully populated LicenceCountDetail object.
        /// </summary>
        /// <param name="name">Name of the module</param>
        /// <param name="totalLicenceCount">Total number of licences; -1 means unlimited</param>
        /// <param name="usedLicenceCount">Total number of licences that are assigned to users</param>
        public LicenceCountDetail(string name, int totalLicenceCount, int usedLicenceCount)
        {
            // The -1 sentinel is replaced by int.MaxValue so that the available count and the
            // validity check need no special case; TotalLicenceCount therefore never returns -1.
            if (totalLicenceCount == -1)
            {
                totalLicenceCount = int.MaxValue;
            }

            _name               = name;

            _totalLicenceCount = totalLicenceCount;
            _usedLicenceCount = usedLicenceCount;
        }

        #endregion

        #region Properties

        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// This property returns the total count of licences available to this organisation for this module.
        /// </summary>
        /// <remarks>
        /// When this value returns 0 (zero), it indicates that there is no licence for the module available.
        /// </remarks>
        /// <preconditions>
        /// None
        /// </preconditions>
        /// <postconditions>
        ///  None
        /// </postconditions>
        public int TotalLicenceCount
        {
            get
            {
                return _totalLicenceCount;
            }
        }

        /// <summary>
        /// This property returns the total number licences currently in used.
        /// </summary>
        /// <preconditions>
        /// None
        /// </preconditions>
        /// <postconditions>
        ///  None
        /// </postconditions>
        public int UsedLicenceCount
        {
            get
            {
                return _usedLicenceCount;
            }
        }

        /// <summary>
        /// This property returns the total number licences that are still available for assigning to users.
        /// </summary>
        /// <preconditions>
        /// None
        /// </preconditions>
        /// <postconditions>
        ///  None
        /// </postconditions>
        public int AvailableLicenceCount
        {
            get
            {
                // With an unlimited total this stays large, e.g. int.MaxValue - 5 = 2147483642. A
                // negative used count would overflow here, as the constructor does not check its
                // range.
                return TotalLicenceCount - UsedLicenceCount;
            }
        }

        /// <summary>
        /// This property returns if the module licences are in a valid state to increase users.
        /// </summary>
        /// <preconditions>
        /// None
        /// </preconditions>
        /// <postconditions>
        ///  None
        /// </postconditions>
        public bool IsValid
        {
            get
            {
                // Valid only while at least one licence is left unassigned; a module with a total
                // of 0, or with every licence in use, cannot take another user.
                return AvailableLicenceCount > 0;
            }
        }

        #endregion

    }
}
