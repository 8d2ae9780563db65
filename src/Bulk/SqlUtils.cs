/*
 * Extension methods that run queries and commands on a SqlConnection and read the table and
 * foreign-key lists that the copy and delete code walks. Each command is attached to whatever
 * local transaction the connection already has, found through reflection on non-public
 * SqlConnection members. This lets these calls take part in a transaction begun elsewhere without
 * it being passed in. GetDataTable closes the connection again only if it opened it, while
 * GetDBValue and ExecSQL open a closed connection and leave it open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;  

namespace _cyneVo.Bulk
{
    /// <summary>
    ///  Método de extensão para sql datatables
    /// </summary>
    public static class SqlUtils
    {

        #region sql connection

        /// <summary>
        /// Quick access to private inner connection
        /// http://stackoverflow.com/questions/3483201/getting-sqlconnection-connection-object-from-sqltransaction-object
        /// </summary>
        private static readonly PropertyInfo ConnectionInfo = typeof(SqlConnection).GetProperty("InnerConnection", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>
        /// Verifica se a tabela existe na ligação
        /// </summary>
        /// <param name="sqc"></param>
        /// <param name="TableName"></param>
        /// <returns></returns>
        public static bool TableExists(this SqlConnection sqc, String TableName)
        {
            // A null name is sent as an empty string so the parameter carries a value; count(*)
            // comes back as int, which matches the int unboxing in GetDBValue.
            return GetDBValue<int>(sqc, "SELECT count(*) FROM sysobjects sobjects WHERE sobjects.xtype = 'U' and name= @TableName", new SqlParameter("@TableName", TableName ?? "")) > 0;
        }

        /// <summary>
        /// Preenche um datatable com dados de uma query
        /// </summary>
        /// <param name="SQL"></param>
        /// <param name="Parameters"></param>
        /// <returns></returns>
        public static DataTable GetDataTable(this SqlConnection sqc, string SQL, params SqlParameter[] Parameters)
        {
            var dt = new DataTable();
            // Remembers whether the connection was closed on entry, so it is closed on both exit
            // paths only in that case and a caller's open connection, with its transaction, is
            // left alone.
            var bcl = sqc.State != ConnectionState.Open;
            try
            {

                if (sqc.State != ConnectionState.Open)
                    sqc.Open();

                using (SqlCommand cmd = new SqlCommand(SQL, sqc))
                {
                    // ADO.NET refuses to run a command on a connection with a pending local
                    // transaction unless the command is given that transaction, hence the lookup;
                    // it yields null when there is none. The timeout is 3600 seconds.
                    cmd.Transaction = GetTransaction(sqc);
                    cmd.CommandTimeout = 60 * 60;
                    foreach (SqlParameter p in Parameters)
                    {
                        if (p != null) cmd.Parameters.Add(p);
                    }

                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(dt);
                    da.Dispose();
                };
                if (bcl)
                    sqc.Close();
            }

            catch (Exception ex)
            {
                if (bcl)
                    sqc.Close();
                throw ex;
            }
            return dt;
        }

        /// <summary>
        /// Obtem lista d tabelas com referencia as tabelas agregadoras
        /// </summary>
        /// <returns></returns>
        public static List<TblToTransfer> GetTablesWithRefs(this SqlConnection sqc)
        {
            var lstTables = new List<TblToTransfer>();

            var dt = GetDataTable(sqc, SqlQsStr.GetSqlAllTables);

            var lstTD = dt.AsEnumerable().Select(rw => new TblToTransfer { Name = Convert.ToString(rw["name"]) }).ToList();
            TblToTransfer curTD = null;

            dt = GetDataTable(sqc, SqlQsStr.GetSqlTablesWithRefs);

            foreach (DataRow rw in dt.AsEnumerable())
            {
                string fkTbl = Convert.ToString(rw["foreign_table"]);
                string pkTbl = Convert.ToString(rw["primary_table"]);
                // Relies on the query ordering rows by foreign table: lstTD is searched again only
                // when the foreign_table changes. For example, rows (Order, Customer), (Order,
                // Product), (Line, Order) give Order.RefIn = [Customer, Product] and Line.RefIn =
                // [Order]; tables without foreign keys keep an empty RefIn.
                if (curTD == null || curTD.Name != fkTbl)
                {
                    curTD = lstTD.FirstOrDefault(f => f.Name == fkTbl);
                    // A foreign table missing from the first list is appended, so none of its
                    // pairs are lost.
                    if (curTD == null)
                    {
                        curTD = new TblToTransfer();
                        curTD.Name = fkTbl;
                        lstTD.Add(curTD);
                    }
                }
                // Adds each referenced table once per foreign table; RefIn entries are new objects
                // holding just the name, not the entries of lstTD.
                if (curTD.RefIn.Count(f => f.Name == pkTbl) == 0)
                {
                    var tmp = new TblToTransfer();
                    tmp.Name = pkTbl;
                    curTD.RefIn.Add(tmp);
                }
            }

            // The returned list is new but holds the same TblToTransfer objects built above.
            lstTables.AddRange(lstTD);

            return lstTables;
        }

        /// <summary>
        /// Obtem a lista de tabelas STD
        /// </summary>
        /// <returns></returns>
        public static List<string> GetTablesNotRef(this SqlConnection sqc)
        {
            var lstTables = new List<string>();

            var dt = GetDataTable(sqc, SqlQsStr.GetSqlTableNoRefs);

            foreach (DataRow rw in dt.AsEnumerable())
            {
                // Only the name column is read; schema_name is not used.
                string fkTbl = Convert.ToString(rw["name"]);
                lstTables.Add(fkTbl);
            }

            return lstTables;
        }

        /// <summary>
        /// Permite obter refs
        /// </summary>
        /// <returns></returns>
        public static List<FK_PK> GetTablesRefs(this SqlConnection sqc)
        {
            var lstTables = new List<FK_PK>();
            var dt = GetDataTable(sqc, SqlQsStr.GetSqlTablesWithRefs);

            foreach (DataRow rw in dt.AsEnumerable())
            {
                string fkTbl = Convert.ToString(rw["foreign_table"]);
                string pkTbl = Convert.ToString(rw["primary_table"]);
                // One entry per distinct foreign/referenced pair, in foreign-table order; the
                // delete code removes entries from this list as it handles them.
                lstTables.Add(new FK_PK() { FK_Table = fkTbl, PK_Table = pkTbl });

          
            }

            return lstTables;
        }

        #endregion

        #region Actions

        /// <summary>
        /// Executes a query and check for the value of the first row and column
        /// </summary>
        /// <typeparam name="T">Type to return</typeparam>
        /// <param name="sqc"></param>
        /// <param name="sqlText"></param>
        /// <param name="paramList"></param>
        /// <returns></returns>
        public static T GetDBValue<T>(this SqlConnection sqc, string sqlText, params SqlParameter[] paramList)
        {
            if (sqc.State != ConnectionState.Open)
                sqc.Open();
            using (var cmd = sqc.CreateCommand())
            {
                cmd.Transaction = GetTransaction(sqc);
                cmd.CommandText = sqlText;
                cmd.Parameters.AddRange(paramList);
                // The object from ExecuteScalar is unboxed, so T must be the exact column type,
                // and a null or DBNull result cannot be cast to a value type.
                return (T)cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Executa a sql no ficherio
        /// </summary>
        /// <param name="sqc"></param>
        /// <param name="sqlText"></param>
        /// <param name="paramList"></param>
        /// <returns></returns>
        public static int ExecSQL(this SqlConnection sqc, string sqlText, params SqlParameter[] paramList)
        {
            if (sqc.State != ConnectionState.Open)
                sqc.Open();
            using (var cmd = sqc.CreateCommand())
            {
                cmd.Transaction = GetTransaction(sqc);
                cmd.CommandText = sqlText;
                // 360 seconds; the return value is the row count reported by ExecuteNonQuery.
                cmd.CommandTimeout = 6 * 60;
                cmd.Parameters.AddRange(paramList);
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Follows the same reflection chain as the public overload below, without its null checks.
        /// </summary>
        private static SqlTransaction GetTransaction(IDbConnection conn)
        {
            var sqlConn = ConnectionInfo.GetValue(conn, null);
            var transactionProperty = sqlConn.GetType().GetProperty("CurrentTransaction", BindingFlags.Instance | BindingFlags.NonPublic);
            var localTransaction = transactionProperty.GetValue(sqlConn, null);
            var parentTransactionProperty = localTransaction.GetType().GetProperty("Parent", BindingFlags.Instance | BindingFlags.NonPublic);
            return (SqlTransaction)parentTransactionProperty.GetValue(localTransaction, null);
        }

        /// <summary>
        /// Obtem uma transação associada a ligação caso exista senão null
        /// </summary>
        /// <param name="conn"></param>
        /// <returns></returns>

        public static SqlTransaction GetTransaction(this SqlConnection conn)
        {
            // Follows SqlConnection's InnerConnection to its non-public CurrentTransaction and
            // then to that object's Parent, which is the public SqlTransaction. Returns null when
            // the connection has no current transaction, for instance before BeginTransaction.
            var sqlConn = ConnectionInfo.GetValue(conn, null);
            var trans = sqlConn.GetType().GetProperty("CurrentTransaction", BindingFlags.Instance | BindingFlags.NonPublic);
            var localTransaction = trans != null ? trans.GetValue(sqlConn, null) : null;
            if (localTransaction == null)
                return null;
            var parent = localTransaction.GetType().GetProperty("Parent", BindingFlags.Instance | BindingFlags.NonPublic);
            return (SqlTransaction)parent.GetValue(localTransaction, null);
        }
        #endregion
    }
}
