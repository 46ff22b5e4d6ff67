/*
 * Holds a report section's column groups and treats their columns as one ordered sequence:
 * counting, enumerating, positional lookup and lookup by code all walk the groups in list order.
 * Add passes the current group count as the index to Set, which builds a group owned by this list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RenveFen.Logic.Reporting.Base;

using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic.Reporting
{
    public class ColumnGroupList : KeyedObject<ColumnGroup>
    {
        private static LoggerAdapter _Logger = LogManagerAdapter.GetLogger( typeof( ColumnGroupList ) );

        public Section Parent
        {
            get;
            private set;
        }

        public int ColumnCount
        {
            get
            {
                var m_Result = this.Sum( cg => cg.Columns.Count );

                return m_Result;
            }
        }


        public IEnumerable< Column > Columns
        {
            get
            {
                foreach( var columnGroup in this )
                {
                    foreach( var column in columnGroup.Columns )
                    {
                        yield return column;
                    }
                }
            }
        }


        public ColumnGroupList( Section parent )
            : this( parent, null )
        {
        }

        public ColumnGroupList( Section parent, params object[] metaData )
            : this( parent, "Default", "Column Group List", metaData )
        {
        }

        public ColumnGroupList( Section parent, string code, string name, params object[] metaData )
            : base( code, name, metaData )
        {
            Parent = parent;
        }

        /// <summary>
        /// The cast throws InvalidCastException when the given parent is not a Section.
        /// </summary>
        public void SetParent( CodedReportObjectWithColumnGroups parent )
        {
            Parent = ( Section )parent;
        }

        public int IndexOf( Column column )
        {
            int m_FoundIndex = -1;
            int m_Offset = 0;

            // FirstOrDefault stops at the first group containing the column, so the offset only
            // sums groups before it. Example: groups of 3 and 2 columns, column at index 1 of the
            // second group gives 3 + 1 = 4.
            var m_Result = this.FirstOrDefault( cg =>
            {
                m_FoundIndex = cg.IndexOf( column );
                if( m_FoundIndex == -1 )
                {
                    m_Offset += cg.Columns.Count;
                }

                return m_FoundIndex != -1;
            } );

            // With no match, or an empty list, the found index stays -1, so the accumulated offset
            // is ignored.
            if( m_FoundIndex == -1 )
            {
                return -1;
            }
            else
            {
                return m_Offset + m_FoundIndex;
            }
        }

        public Column GetColumn( string code )
        {
            Column m_FoundColumn = null;

            var m_Result = this.FirstOrDefault( cg =>
            {
                // The lambda keeps the indexer's result for the first group whose result is
                // non-null; if no group matches, null is returned.
                m_FoundColumn = cg[ code ];

                return m_FoundColumn != null;
            } );

            return m_FoundColumn;
        }

        public ColumnGroup Add( string code, string name, params object[] metaData )
        {
            // Using the current count as the index places the new group after the existing ones.
            var m_Index = this.Count;
            var m_Result = this.Set( m_Index, code, name, metaData );

            return m_Result;
        }

        public ColumnGroup Set( int index, string code, string name, params object[] metaData )
        {
            var m_Result = new ColumnGroup( this, index, code, name, metaData );

            return m_Result;
        }
    }

}
