using System;
using Serilog;
using RenveFen.Utilities;
using UnitsNet;
using UnitsNet.Units;

using RenveFen.Tracer;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.CarbonX
{
    /// <summary>
    /// Represents a single unit override that can be applied to a unit group
    /// </summary>
    public class SpecificUnitOverrides
    {
        #region Logger initialization

        /// <summary>
        /// Shared by all instances; each accessor traces entry, value and exit at level 3.
        /// </summary>
        static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof (SpecificUnitOverrides));

        #endregion Logger
        #region Properties

        /// <summary>
        /// Name of the unit on the calculator that will be overridden
        /// </summary>
        public string OriginalUnitName
        {
            // Each getter and setter is wrapped in try/catch only so any exception is traced
            // before it is rethrown unchanged.
            get
            {
                Logger?.Enter(3);

                string result;

                try
                {
                    // Returns null when the property was never set, for example after the
                    // parameterless constructor.
                    result = _originalUnitName;

                    Logger?.VarTrace("result", result);

                }
                catch (Exception e)
                {
                    Logger?.VarTraceException("e", e);
                    throw;
                }

                Logger?.Leave(3, result);
                return result;
            }
            set
            {
                Logger?.Enter(3);
                Logger?.VarTrace("value", value);

                try
                {
                    // Stored as given: null, empty and duplicate names are accepted without
                    // checks.
                    _originalUnitName = value;

                }
                catch (Exception e)
                {
                    Logger?.VarTraceException("e", e);
                    throw;
                }

                Logger?.Leave(3);}
        }

        /// <summary>
        /// Name of the unit when writing the unit's name
        /// </summary>
        public string UnitNameOverride
        {
            get
            {
                Logger?.Enter(3);

                string result;

                try
                {
                    // Null unless set; the getter returns the stored value as is.
                    result = _unitNameOverride;

                    Logger?.VarTrace("result", result);

                }
                catch (Exception e)
                {
                    Logger?.VarTraceException("e", e);
                    throw;
                }

                Logger?.Leave(3, result);
                return result;
            }
            set
            {
                Logger?.Enter(3);
                Logger?.VarTrace("value", value);

                try
                {
                    // Not checked against OriginalUnitName, so the override may equal the original
                    // name.
                    _unitNameOverride = value;

                }
                catch (Exception e)
                {
                    Logger?.VarTraceException("e", e);
                    throw;
                }

                Logger?.Leave(3);}
        }

        /// <summary>
        /// Name of the unit when writing the abbreviated form of the unit's name
        /// </summary>
        public string AbbreviationOverride
        {
            get
            {
                Logger?.Enter(3);

                string result;

                try
                {
                    // Null unless set; no fallback to the unit's own abbreviation happens here.
                    result = _abbreviationOverride;

                    Logger?.VarTrace("result", result);

                }
                catch (Exception e)
                {
                    Logger?.VarTraceException("e", e);
                    throw;
                }

                Logger?.Leave(3, result);
                return result;
            }
            set
            {
                Logger?.Enter(3);
                Logger?.VarTrace("value", value);

                try
                {
                    // Stored without trimming or validation.
                    _abbreviationOverride = value;

                }
                catch (Exception e)
                {
                    Logger?.VarTraceException("e", e);
                    throw;
                }

                Logger?.Leave(3);}
        }

        /// <summary>
        /// Name of the unit when including the plural form of the unit's name
        /// </summary>
        public string PluralOverride
        {
            get
            {
                Logger?.Enter(3);

                string result;

                try
                {
                    // Null unless set; no plural is derived from UnitNameOverride here.
                    result = _pluralOverride;

                    Logger?.VarTrace("result", result);

                }
                catch (Exception e)
                {
                    Logger?.VarTraceException("e", e);
                    throw;
                }

                Logger?.Leave(3, result);
                return result;
            }
            set
            {
                Logger?.Enter(3);
                Logger?.VarTrace("value", value);

                try
                {
                    // Stored as given, with no check against the singular form.
                    _pluralOverride = value;

                }
                catch (Exception e)
                {
                    Logger?.VarTraceException("e", e);
                    throw;
                }

                Logger?.Leave(3);}
        }

        #endregion Properties

        #region Private fields

        #region Unit Name Overrides

        /// <summary>
        /// Name of the unit on the calculator that will be overridden
        /// </summary>
        string _originalUnitName;

        /// <summary>
        /// Name of the unit when writing the unit's name
        /// </summary>
        string _unitNameOverride;

        /// <summary>
        /// Name of the unit when writing the abbreviated form of the unit's name
        /// </summary>
        string _abbreviationOverride;

        /// <summary>
        /// Name of the unit when including the plural form of the unit's name
        /// </summary>
        string _pluralOverride;

        #endregion Unit Name Overrides

        #endregion Private fields

        #region Constructors

        /// <summary>
        /// Create an empty instance of SpecificUnitOverrides
        /// </summary>
        public SpecificUnitOverrides()
        {
            // Leaves all four names null; callers must set OriginalUnitName before the override
            // can point at a unit.
            Logger?.Enter(3);

            // The empty try keeps the same trace pattern as the other constructor.
            try
            {
            }
            catch (Exception e)
            {
                Logger?.VarTraceException("e", e);
                throw;
            }

            Logger?.Leave(3);
        }

        /// <summary>
        /// Create an instance of SpecificUnitOverrides with the values provided
        /// </summary>
        /// <param name="originalUnitName"></param>
        /// <param name="unitNameOverride"></param>
        /// <param name="abbreviationOverride"></param>
        /// <param name="pluralOverride"></param>
        public SpecificUnitOverrides(string originalUnitName, string unitNameOverride, string abbreviationOverride, string pluralOverride)
        {
            Logger?.Enter(3);
            Logger?.VarTrace("originalUnitName", originalUnitName);
            Logger?.VarTrace("unitNameOverride", unitNameOverride);
            Logger?.VarTrace("abbreviationOverride", abbreviationOverride);
            Logger?.VarTrace("pluralOverride", pluralOverride);

            try
            {
                // Goes through the properties rather than the fields so each assignment is traced
                // as well; the order of the four assignments has no effect.
                OriginalUnitName = originalUnitName;
                UnitNameOverride = unitNameOverride;
                AbbreviationOverride = abbreviationOverride;
                PluralOverride = pluralOverride;
            }
            catch (Exception e)
            {
                Logger?.VarTraceException("e", e);
                throw;
            }

            Logger?.Leave(3);
        }

        #endregion Constructors
    }

    }
