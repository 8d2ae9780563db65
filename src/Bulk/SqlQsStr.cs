/*
 * SQL text for reading SQL Server catalog data: user tables, foreign-key pairs between different
 * tables, and tables that no foreign key points to. The SqlUtils readers pick the results up by
 * the column aliases chosen here.
 */
using System;
using System.Linq;
using System.Data.SqlClient;

namespace _cyneVo.Bulk
{
    /// <summary>
    /// Usefull methods to use to Bulk copy of data
    /// </summary>


    #region Queries
    /// <summary>
    /// Strings a to be used for query
    /// </summary>
    public static class SqlQsStr
    {
        public const string GetSqlAllTables = "SELECT sobjects.name FROM sysobjects sobjects WHERE sobjects.xtype = 'U' order by name";

        /// <summary>
        /// Rows are ordered by foreign table so GetTablesWithRefs can reuse its last entry while
        /// consecutive rows share a foreign_table; a key from a table to itself is left out.
        /// </summary>
        public const string GetSqlTablesWithRefs = @"
select distinct 
    fk_tab.name as foreign_table,
    pk_tab.name as primary_table
from sys.foreign_keys fk
    inner join sys.tables fk_tab on fk_tab.object_id = fk.parent_object_id
    inner join sys.tables pk_tab on pk_tab.object_id = fk.referenced_object_id
where 
    pk_tab.name <> fk_tab.name
    -- fk_tab.[name] = 'TicketPeca'
order by fk_tab.name, pk_tab.name
";

        public static String GetSqlTableWithRefs(String TableName)
        {
            return String.Format(@"
select distinct 
    fk_tab.name as foreign_table,
    pk_tab.name as primary_table
from sys.foreign_keys fk
    inner join sys.tables fk_tab on fk_tab.object_id = fk.parent_object_id
    inner join sys.tables pk_tab on pk_tab.object_id = fk.referenced_object_id
where fk_tab.[name] = '{0}'
order by fk_tab.name, pk_tab.name
", TableName);
        }

        public static String GetSqlTblExists(String TableName)
        {
            return "SELECT count(*) FROM sysobjects sobjects WHERE sobjects.xtype = 'U' and name= '" + TableName + "'"; 
        }

        /// <summary>
        /// The left join on referenced_object_id keeps a table only when no key references it; a
        /// table that only holds foreign keys to other tables still qualifies.
        /// </summary>
        public static String GetSqlTableNoRefs = @"SELECT
    schema_name(fk_tab.schema_id) as schema_name,
    fk_tab.name as name
from sys.tables fk_tab
    left outer join sys.foreign_keys fk
        on fk_tab.object_id = fk.referenced_object_id
where fk.object_id is null
order by schema_name(fk_tab.schema_id),
    fk_tab.name";

    }

    #endregion
}
