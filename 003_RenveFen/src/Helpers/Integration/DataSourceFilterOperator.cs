/*
 * Holds a comparison operator for a data-source filter, chosen from a fixed enum. It can be built
 * from the enum's member name and read back as that same name.
 */
using System;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.Integration
{
    public class DataSourceFilterOperator
    {
        private static LoggerAdapter ms_trace_logger = LogManagerAdapter.GetLogger(
                                                          typeof(DataSourceFilterOperator)
                                                      );

        /// <summary>
        /// The member names double as the literal strings accepted by the string constructor and
        /// returned by GetLiteralStringOperator.
        /// </summary>
        public enum LogicOperators
        {
            Equals,
            NotEquals,
            GreaterThan,
            LessThan,
            GreaterThanOrEqual,
            LessThanOrEqual
        }

        /// <summary>
        /// Backing field for Operator. Its default value, Equals, is also what the parameterless
        /// constructor sets explicitly.
        /// </summary>
        LogicOperators _vOperator;

        public LogicOperators Operator
        {
            get
            {
                using (ms_trace_logger.ValueEntryExit())
                {
                    try
                    {
                        return _vOperator;
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
            set
            {
                using (ms_trace_logger.VoidEntryExitWithArguments(value))
                {
                    try
                    {
                        _vOperator = value;
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
        }

        public DataSourceFilterOperator()
        {
            using (ms_trace_logger.VoidEntryExit())
            {
                try
                {
                    Operator = LogicOperators.Equals;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Enum.Parse is case-sensitive here. It accepts a member name such as "GreaterThan" or a
        /// numeric string such as "2". An unknown name throws ArgumentException and null throws
        /// ArgumentNullException. A number outside the defined members is accepted as is.
        /// </summary>
        public DataSourceFilterOperator(string literaloperator)
        {
            using (ms_trace_logger.VoidEntryExitWithArguments(literaloperator))
            {
                try
                {
                    Operator = (LogicOperators)Enum.Parse(typeof(LogicOperators), literaloperator);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the enum member name, such as "LessThanOrEqual", which the string constructor
        /// can parse back into the same operator.
        /// </summary>
        public virtual string GetLiteralStringOperator()
        {
            using (ms_trace_logger.ValueEntryExit())
            {
                try
                {
                    var _toReturn = Operator;
                    return _toReturn.ToString();

                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        public virtual string GetString()
        {
            using (ms_trace_logger.ValueEntryExit())
            {
                try
                {
                    return "";
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
    }
}
