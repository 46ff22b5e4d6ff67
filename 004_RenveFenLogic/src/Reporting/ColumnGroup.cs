/*
 * Represents one named group of report columns that sits at a fixed index inside a ColumnGroupList
 * and owns its own ColumnList. The public constructor places the new group into its parent list,
 * so creating the object also inserts it. AddColumn appends a column at the current column count,
 * and SetColumn builds a Column at any given index against this group's list. Two groups are equal
 * when they share the same parent list instance and the same code. Every member runs inside a
 * tracing scope that logs entry and the returned value, and logs any exception before rethrowing
 * it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using RenveFen.Logic.Reporting.Base;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.Reporting;

public class ColumnGroup : CodedReportObject, IEquatable<ColumnGroup>
{
    /// <summary>
    /// One static logger is shared by all instances.
    /// </summary>
    private static LoggerAdapter s_logger = LogManagerAdapter.GetLogger(typeof(ColumnGroup));

    #region Properties

    /// <summary>
    /// Set only in the public constructor, which rejects null.
    /// </summary>
    private readonly ColumnGroupList parent;

    public ColumnGroupList Parent
    {
        get
        {
            using var logger = s_logger.MethodTraceLevel5Entry();
            try
            {
                return logger.Returning(parent);
            }
            catch (Exception exc)
            {
                logger.Throwing(exc);
                throw;
            }
        }
    }

    private readonly ColumnList columns;

    public ColumnList Columns
    {
        get
        {
            using var logger = s_logger.MethodTraceLevel5Entry();
            try
            {
                return logger.Returning(columns);
            }
            catch (Exception exc)
            {
                logger.Throwing(exc);
                throw;
            }
        }
    }

    /// <summary>
    /// Fixed at construction to the slot passed to Parent.Set.
    /// </summary>
    private readonly int index;

    public int Index
    {
        get
        {
            using var logger = s_logger.MethodTraceLevel5Entry();
            try
            {
                return logger.Returning(index);
            }
            catch (Exception exc)
            {
                logger.Throwing(exc);
                throw;
            }
        }
    }

    /// <summary>
    /// Delegates to the column list by position, so out-of-range handling is whatever ColumnList
    /// does.
    /// </summary>
    public Column this[int index]
    {
        get
        {
            using var logger = s_logger.MethodTraceLevel5Entry(index);
            try
            {
                return logger.Returning(Columns[index]);
            }
            catch (Exception exc)
            {
                logger.Throwing(exc);
                throw;
            }
        }
    }

    public Column this[string code]
    {
        get
        {
            using var logger = s_logger.MethodTraceLevel5Entry(code);
            try
            {
                return logger.Returning(Columns[code]);
            }
            catch (Exception exc)
            {
                logger.Throwing(exc);
                throw;
            }
        }
    }

    public int IndexOf(Column column)
    {
        using var logger = s_logger.MethodTraceLevel5Entry(column);
        try
        {
            return logger.Returning(Columns.IndexOf(column));
        }
        catch (Exception exc)
        {
            logger.Throwing(exc);
            throw;
        }
    }

    #endregion

    #region .ctor

    /// <summary>
    /// Leaves parent and columns unset and only traces, so an instance built this way has a null
    /// Parent and Columns.
    /// </summary>
    private ColumnGroup()
    {
        using var logger = s_logger.MethodTraceLevel3Entry();
        try
        {
        }
        catch (Exception exc)
        {
            logger.Throwing(exc);
            throw;
        }
    }

    public ColumnGroup(ColumnGroupList parent, int index, string code, string name, params object[] metaData) : base(code, name, metaData)
    {
        using var logger = s_logger.MethodTraceLevel3Entry(parent, index, code, name, metaData);
        try
        {
            // Checked first, so a null parent throws before any column list is created or any
            // registration happens.
            this.parent = parent ?? throw new ArgumentNullException(nameof(parent));
            // The column list is given this group as its owner.
            columns = new ColumnList(this);
            this.index = index;

            // Runs last, so the parent list only receives a group whose fields are already set; if
            // Set throws, the exception is logged and rethrown and no instance is returned.
            Parent.Set(index, this);
        }
        catch (Exception exc)
        {
            logger.Throwing(exc);
            throw;
        }
    }

    #endregion

    #region .Columns

    public Column AddColumn(string code, string name, Type valueType, params object[] metaData)
    {
        using var logger = s_logger.MethodTraceLevel5Entry(code, name, valueType, metaData);
        try
        {
            // Appending uses the current count as the new index, for example index 3 when three
            // columns already exist.
            var columnIndex = Columns.Count;
            return logger.Returning(SetColumn(columnIndex, code, name, valueType, metaData));
        }
        catch (Exception exc)
        {
            logger.Throwing(exc);
            throw;
        }
    }

    public Column SetColumn(int index, string code, string name, Type valueType, params object[] metaData)
    {
        using var logger = s_logger.MethodTraceLevel5Entry(index, code, name, valueType, metaData);
        try
        {
            // The column list and index go to the Column constructor, and metaData is passed as a
            // named argument.
            return logger.Returning(new Column(Columns, index, code, name, valueType, metaData: metaData));
        }
        catch (Exception exc)
        {
            logger.Throwing(exc);
            throw;
        }
    }

    #endregion

    #region IEquatable<ColumnGroup>

    public bool Equals(ColumnGroup? other)
    {
        using var logger = s_logger.MethodTraceLevel5Entry(other);
        try
        {
            if (other is null)
                return logger.Returning(false);

            // Compares list references, so groups with the same code in different lists are never
            // equal.
            if (!ReferenceEquals(Parent, other.Parent))
                return logger.Returning(false);

            return logger.Returning(Code.Equals(other.Code));
        }
        catch (Exception exc)
        {
            logger.Throwing(exc);
            throw;
        }
    }

    public override bool Equals(object? obj)
    {
        using var logger = s_logger.MethodTraceLevel5Entry(obj);
        try
        {
            // Any other type becomes null through the cast and so compares as not equal.
            return logger.Returning(Equals(obj as ColumnGroup));
        }
        catch (Exception exc)
        {
            logger.Throwing(exc);
            throw;
        }
    }

    public override int GetHashCode()
    {
        using var logger = s_logger.MethodTraceLevel5Entry();
        try
        {
            // Hashes the same pair Equals compares, parent and code, so equal groups produce equal
            // hash codes.
            return logger.Returning(Tuple.Create(Parent, Code).GetHashCode());
        }
        catch (Exception exc)
        {
            logger.Throwing(exc);
            throw;
        }
    }

    #endregion
}
