/*
 * Supplies a DataTable subclass whose rows are AMLDataRow, so a NewRow result can be cast to it.
 * Each row links to item objects, a parent row and its child rows, which RelationTreeGrid uses to
 * build an expandable tree over the flat table.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace AMLViewer
{
    public class AMLDataTable : DataTable
    {
        public AMLDataTable()
            : base()
        { }

        public AMLDataTable(String tableName)
            : base(tableName)
        { }

        public AMLDataTable(String tableName, String tableNamespace)
            : base(tableName, tableNamespace)
        { }

        /// <summary>
        /// GetRowType and NewRowFromBuilder must agree, so that the rows DataTable creates are
        /// AMLDataRow instances.
        /// </summary>
        protected override Type GetRowType()
        {
            return typeof(AMLDataRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new AMLDataRow(builder);
        }
    }
    class AMLDataRow : DataRow
    {
        public AMLItem ReferenceItemObject { get; set; }
        public AMLItem RelationshipItemObject;
        public AMLDataRow ParentRow { get; set; }
        /// <summary>
        /// Holds the rows created for this row's children, in insertion order. Each constructor
        /// creates it, so it starts empty, never null.
        /// </summary>
        public List<AMLDataRow> ChildList { get; set; }

        public AMLDataRow()
            : base(null)
        {
            ChildList = new List<AMLDataRow>();
        }

        public AMLDataRow(DataRowBuilder builder)
            : base(builder)
        {
            ChildList = new List<AMLDataRow>();
        }
    }
}
