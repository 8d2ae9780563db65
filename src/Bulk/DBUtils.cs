/*
 * Deletes rows from tables on a given connection: either one table with an optional WHERE filter,
 * or a referenced table together with every table that points to it, children first so foreign
 * keys don't block the deletes. Both methods fall back to the static SqlConn field when no
 * connection is passed. Both also run inside the connection's current transaction, if it has one.
 */
using System;
using System.Data.SqlClient;
using System.Linq;

namespace _cyneVo.Bulk
{
    /// <summary>
    /// Manipulaçâo de dados
    /// </summary>
    public static class DBUtils
    {
        /// <summary>
        /// COndçâo de eliminação de tabelas em caso de reset
        /// </summary>
        public static System.Collections.Generic.Dictionary<String, String> TblDelCond = new System.Collections.Generic.Dictionary<String, String>();
        private static SqlConnection SqlConn = null;

        /// <summary>
        /// Esvazia a tabela, conforme a seleccao dada
        /// </summary>
        /// <param name="tbl"></param>
        /// <param name="sqlConn"></param>
        /// <param name="cond"></param>
        public static void EmptyTable(String tbl, SqlConnection sqlConn = null, String cond = "")
        {
            var sqlConnDest = sqlConn != null ? sqlConn : SqlConn;

            var sql = "delete from " + tbl;
            // An explicit cond wins; otherwise TblDelCond is looked up by the lower-cased table
            // name, so its keys must be lower case. For example, key "loja" with value "x = 1"
            // turns EmptyTable("Loja") into delete from Loja WHERE x = 1.
            if (cond != "")
                sql = sql + "\r\n WHERE " + cond;
            else
            {
                if (TblDelCond.ContainsKey(tbl.ToLower()))
                    sql = sql + "\r\n WHERE " + TblDelCond[tbl.ToLower()];
            }
            var cmd = sqlConnDest.CreateCommand();
            cmd.CommandText = sql;
            cmd.Transaction = SqlUtils.GetTransaction(sqlConnDest);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Apaga todas as subtabelas, ensvertidas de uma outra
        /// </summary>
        /// <param name="lstRef"></param>
        /// <param name="Name"></param>
        /// <param name="sqlConn"></param>
        /// <param name="Cond"></param>
        public static void EmptyTablesRef(System.Collections.Generic.List<FK_PK> lstRef, String Name, SqlConnection sqlConn, String Cond = "")
        {
            var sqlConnDest = sqlConn != null ? sqlConn : SqlConn;
            try
            {
                // Worked case: with pairs (FK B, PK A) and (FK C, PK B), EmptyTablesRef(list, "A")
                // recurses into B and then C; C is deleted first, then B, then A. The recursive
                // calls pass no Cond, so only the top Name uses it and the children fall back to
                // TblDelCond.
                var lstfk = lstRef.Where(f => f.PK_Table == Name).ToList();
                foreach (var Ref in lstfk)
                {

                    if (!Visited.Contains(Ref.FK_Table))
                    {
                        Visited.Add(Ref.FK_Table);
                        lstRef.Remove(Ref);
                        EmptyTablesRef(lstRef, Ref.FK_Table, sqlConnDest);
                    }
                }

                EmptyTable(Name, sqlConnDest, Cond);

                lstRef.Where(f => f.PK_Table == Name).ToList().ForEach(f => lstRef.Remove(f));
            }

            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Static, so a table marked here is also skipped in later calls to EmptyTablesRef.
        /// </summary>
        private static System.Collections.Generic.List<String> Visited = new System.Collections.Generic.List<string>();
    }
}
