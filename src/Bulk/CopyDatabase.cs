using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace _cyneVo.Bulk
{
    /// <summary>
    /// A esqueda dados de origem e destino variaveis
    /// 
    /// Apaga primeiro os dados da tabela de destino
    /// 
    /// Depois transfere os dados da tabela de origem
    /// </summary>
    
    public class CopyDatabase
    {



        /// <summary>
        /// Log usado na classe
        /// </summary>
        NTLog log = null;

        /// <summary>
        /// Connection strins para a base de dados de origem
        /// </summary>
        private String
         _ConnStrSrc;

        /// <summary>
        /// Connection string para a base de dados de destino
        /// </summary>
        private String
            _ConnStrDest;

        /// <summary>
        /// SQL connection para a base de dados de origem
        /// </summary>
        SqlConnection _SqlConnSrc = null;

        /// <summary>
        /// SQL connection para a base de dados de destino
        /// </summary>
        SqlConnection _SqlConnDest = null;

        /// <summary>
        /// Nivel de execução da tranferencia de tabelas
        /// </summary>
        int Level = 1;

        /// <summary>
        /// Tables visitadas
        /// </summary>
        List<String> Visited = new List<string>();


        /// <summary>
        /// Lista de todas as tabelas a serem transferidas
        /// </summary>
        List<TblToTransfer> AllTbls = null;

        /// <summary>
        /// Lista todas as tabelas sem Foreign Keys
        /// </summary>
        List<TblToTransfer> lstTD = null;

        /// <summary>
        /// Numero de tabelasjá transferidas
        /// </summary>
        int i = 0;

        /// <summary>
        /// Numero total de tabelas a serem transferidas
        /// </summary>
        int n = 0;

        /// <summary>
        /// Path a usar no debug
        /// </summary>
        private String path = "";


        #region Public

        /// <summary>
        /// Contructor da classe com parâmetros default
        /// </summary>
        
        public CopyDatabase(String connStrSrc = "Data Source=sqlsrc.example\\sqlinst;Initial Catalog=DB_Sample;Persist Security Info=True;User ID=sa;Password=<password>",
                            String connStrDest = @"Data Source=sqldev.example\SQLINST2008;Initial Catalog=DB_Sample;User ID=sa;Password=<password>;",
                            Action<String, ELogType> OnLog = null,
                            Action<String> OnMessage = null,
                            Action<int, int, int> OnProgress = null,
                            NTLog ntLog = null)
        {
            ConnStrSrc = connStrSrc;
            ConnStrDest = connStrDest;
            this.OnLog = OnLog;
            this.OnMessage = OnMessage;
            this.OnProgress = OnProgress;
            if (ntLog == null)
                log = Log5NetLocal.log;
            else
                log = ntLog;
        }
        /// <summary>
        /// Connection string para a base de Dados de origem
        /// 
        /// Por definição é a de PROD
        /// </summary>
        public String ConnStrSrc
        {
            get { return _ConnStrSrc; }
            set
            {
                _ConnStrSrc = value;
                if (_SqlConnSrc != null)
                {
                    if (_SqlConnSrc.State == System.Data.ConnectionState.Open)
                        _SqlConnSrc.Close();
                }
                _SqlConnSrc = new SqlConnection(_ConnStrSrc);
            }
        }
        /// <summary>
        /// Connection string para a base de dados de destino
        /// 
        /// Por definição é a de DEV
        /// </summary>
        public String ConnStrDest
        {
            get { return _ConnStrDest; }
            set {
                _ConnStrDest = value;
                if (_SqlConnDest != null)
                {
                    if (_SqlConnDest.State == System.Data.ConnectionState.Open)
                        _SqlConnDest.Close();
                }
                _SqlConnDest = new SqlConnection(_ConnStrDest);
            }           
        }

        #region Propriedades de log para o painel respetivo
        /// <summary>
        /// Delegate para logging using
        /// </summary>
        public Action<String, ELogType> OnLog { get; set; }


        /// <summary>
        /// Delegate para escrita de mensagems na label
        /// </summary>
        public Action<String> OnMessage { get; set; }

        /// <summary>
        /// Delegate para progresso na progressbar
        /// </summary>
        public Action<int, int, int> OnProgress { get; set; }

        #endregion
        #endregion

        #region private
        /// <summary>
        /// SQL connection para a fonte
        /// </summary>
        private SqlConnection SqlConnSrc
        {
            get { return GetSqlConnectionSource();  }
            set { _SqlConnSrc = value; }
        }

        /// <summary>
        /// SQL connection para o destino
        /// </summary>
        private SqlConnection SqlConnDest
        {
            get { return GetSqlConnectionDest();  }
            set { _SqlConnDest = value; }
        }
        #endregion

        #region Usefull stuff

        /// <summary>
        /// Log com referência ao delegate e com log4net
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="lt"></param>
        public void DoLog(String msg, ELogType lt = ELogType.Debug)
        {
            if (lt == ELogType.Debug)
                log.Debug(msg);
            else
                log.Error(msg);
            if (OnLog != null)
                OnLog(msg, lt);
        }

        /// <summary>
        /// Coloca a mensagem na label
        /// </summary>
        /// <param name="msg"></param>
        public void DoMessage(String msg)
        {
            if (OnMessage != null)
                OnMessage(msg);
        }

        /// <summary>
        /// No progresso
        /// </summary>
        /// <param name="i"></param>
        /// <param name="fromn"></param>
        public void DoOnProgress(int i, int fromn, int plevel)
        {
            if (OnProgress != null)
                OnProgress(i, fromn, plevel);
        }

        /// <summary>
        /// Obtem uma ligação SQL para a base de dados de referencia
        ///  conforme a string de ligaçao sqlConnStrRef
        /// </summary>
        /// <param name="GetNew"> tem que vir com valor true, se de quiser nova copia</param>
        /// <returns></returns>
        private SqlConnection GetSqlConnectionSource(bool GetNew = false)
        {
            if (GetNew)
                return new SqlConnection(ConnStrSrc);
            else
            {
                if (_SqlConnSrc == null)
                    _SqlConnSrc = new SqlConnection(ConnStrSrc);
                return _SqlConnSrc;
            }
        }

        /// <summary>
        /// Obtem a connection ou cria de novo
        /// </summary>
        /// <param name="GetNew"></param>
        /// <returns></returns>
        private SqlConnection GetSqlConnectionDest(bool GetNew = false)
        {
            if (GetNew)
                return new SqlConnection(ConnStrDest);
            else
            {
                if (_SqlConnDest == null)
                    _SqlConnDest = new SqlConnection(ConnStrDest);
                return _SqlConnDest;
            }
        }

        /// <summary>
        /// Connection string sem a password, para o log
        /// </summary>
        /// <param name="connStr"></param>
        /// <returns></returns>
        private static String HidePassword(String connStr)
        {
            var csb = new SqlConnectionStringBuilder(connStr);
            csb.Remove("Password");
            return csb.ConnectionString;
        }


        /// <summary>
        /// Executa sql query na connection de destino, para ficheiro, alteracao direta ou afins
        /// 
        /// Usado apenas as vezes (drop table ou create table)
        /// </summary>
        /// <param name="sql"></param>
        public void ExecSQLDest(String sql)
        {
            SqlUtils.ExecSQL(SqlConnDest, sql);
        }

        /// <summary>
        /// Lista todas as tabelas em SRC
        /// </summary>
        /// <returns></returns>
        public List<TblToTransfer> GetAllSrcTables()
        {
            var lstTables = new List<TblToTransfer>();


            using (var cnn = GetSqlConnectionSource(true))
            {
                var dt = SqlUtils.GetDataTable(cnn, SqlQsStr.GetSqlAllTables);
                var lstD = dt.AsEnumerable().Select(rw => new TblToTransfer { Name = Convert.ToString(rw["name"]) }).ToList();
                lstTables.AddRange(lstD);
            }
            return lstTables;
        }

        #endregion

        #region Transferencia de tabelas para DEST
        /// <summary>
        /// Acttualiza a base de dados, with the latest data
        /// 
        /// Here we ant to transfr ALL DATA inluding new from Base SRC to Base DST
        /// </summary>
        
        public void StartTransfer()
        {
            SWCounterNF.swg.Start();
            
            
            i = 0;

            DoLog("Tran from: " + HidePassword(ConnStrSrc), ELogType.Error);
            DoLog("Tran to: " + HidePassword(ConnStrDest), ELogType.Debug);

            SqlTransaction txn = null;
            try
            {
                if (SqlConnSrc.State != ConnectionState.Open) 
                    SqlConnSrc.Open();
                if (SqlConnDest.State != ConnectionState.Open)
                    SqlConnDest.Open();
                txn = SqlConnDest.BeginTransaction();

                SWCounterNF.swg.AddLap("Before empty tables");

                EmptyDestTables();
                
                SWCounterNF.swg.AddLap("After empty tables");

                TransferTables();

              
                SWCounterNF.swg.AddLap("After Transfer tables");

                if (txn != null)
                    txn.Commit();
            }
            catch (Exception ex)
            {
                DoLog("ROLLING BACK", ELogType.Error);
                DoLog(ex.Message, ELogType.Error);
                if (txn != null)
                    txn.Rollback();
                throw new CopyDatabaseException(ex);
            }
                    
            SWCounterNF.swg.StopIt();
            Log5NetLocal.log.Debug(SWCounterNF.swg.GetText());
        }

        /// <summary>
        /// Do real transfer per se
        /// </summary>
        private void TransferTables()
        {
            Level = 1;

            var lstMercIntTabs = new List<String>{"SincronizacaoMatriz"    };

            AllTbls = SqlConnSrc.GetTablesWithRefs();

            lstTD = AllTbls.Where(f => f.RefIn.Count() == 0).ToList();

            lstTD.ForEach(f => AllTbls.Remove(f));

            DoMessage("Transfer tables without refferencies");
            DoLog("Transfer tables without refferencies");

            n = lstTD.Count + AllTbls.Count;
            i = 0;

            foreach (var tbl in lstTD)
            {
                if (lstMercIntTabs.Contains(tbl.Name))
                    continue;
                if (SqlConnDest.TableExists(tbl.Name))
                {
                    CopyTableToDest( tbl.Name);
                    Visited.Add(tbl.Name);
                }
                else
                    DoLog(tbl.Name + " does not exist", ELogType.Debug);
            }

            SWCounterNF.swg.AddLap("Tables without reffs copied");

            DoMessage("Transfer tables with refferencies");
            DoLog("Transfer tables with refferencies");
            while (AllTbls.Count > 0)
            {
                var tbl = AllTbls[0];
                TransferTablesRef(tbl);
            }
        }

        /// <summary>
        /// Transfer para a tabela dada as tabelas snee a verificar
        /// </summary>
        /// <param name="tbl"></param>
        private void TransferTablesRef(TblToTransfer tbl)
        {
            Level++;
            // procura na lisata de tabelas a transferir (AllTbls) aqujelas cuja referencia
            // esß em Reffs na tabela principal
            while (tbl.RefIn.Count > 0)
            {
                var RefIn = tbl.RefIn[0];
                var curTD = AllTbls.FirstOrDefault(x => x.Name == RefIn.Name);
                tbl.RefIn.Remove(RefIn);
                if (curTD != null)
                    TransferTablesRef(curTD);
            }
            if (tbl.RefIn.Count() == 0)
            {

                TblToTransfer oTbl = AllTbls.FirstOrDefault(x => x.Name == tbl.Name);
                if (oTbl != null)
                {
                    if (SqlConnDest.TableExists(oTbl.Name))
                    {
                        try
                        {
                            CopyTableToDest(oTbl.Name);

                        }
                        catch (Exception ex)
                        {
                            throw ex;
                        }
                        Visited.Add(oTbl.Name);
                    }
                    else
                        DoLog(oTbl.Name + " does not exist", ELogType.Debug);
                    AllTbls.Remove(oTbl);
                }
            }
            Level--;
        }

        /// <summary>
        /// Copia uma tabela de um lado para o outro BULK
        /// </summary>
        /// <param name="tblName"></param>
        private void CopyTableToDest(String tblName)
        {
            try
            {

                i++;

                DoMessage("Transferring " + tblName);

                // proress bar note
                DoOnProgress(i, n, Level);

                var sqlCmd = "select * from [" + tblName.Replace("]", "]]") + "]";
                var cmd = new SqlCommand(sqlCmd, SqlConnSrc);
                // apenas os campos que exitem em ambas as tabelas
                var commonColumns = GetCommonColumns(tblName);

                var txn = SqlUtils.GetTransaction(SqlConnDest);

                using (var reader = cmd.ExecuteReader())
                {

                    using (SqlBulkCopy bulkCopy = new SqlBulkCopy(SqlConnDest, SqlBulkCopyOptions.KeepIdentity, txn))
                    {


                        foreach (var s in commonColumns)
                            bulkCopy.ColumnMappings.Add(s, s);

                        bulkCopy.BulkCopyTimeout = 120;
                        bulkCopy.BatchSize = 10000;

                        bulkCopy.DestinationTableName = "[" + tblName.Replace("]", "]]") + "]";

                        bulkCopy.WriteToServer(reader);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Obtem uma lista de colunas comuns nas bases dadas
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        private List<string> GetCommonColumns(string table)
        {
            List<String> lspr = new List<string>();

            var sQuery = @"SELECT column_name as name
FROM INFORMATION_SCHEMA.COLUMNS
WHERE TABLE_NAME = @table";


            var lsrc = GetDataTableBySQL(SqlConnSrc, sQuery, new SqlParameter("@table", table ?? ""));
            var lsrc1 = new List<String>();
            foreach (DataRow dr in lsrc.Rows)
                lsrc1.Add(dr["name"].ToString());
            var ldst = GetDataTableBySQL(SqlConnDest, sQuery, new SqlParameter("@table", table ?? ""));
            foreach (DataRow dr in ldst.Rows)
                if (lsrc1.IndexOf(dr["name"].ToString()) > -1)
                {
                    lspr.Add(dr["name"].ToString());
                }

            return lspr;
        }

        /// <summary>
        /// Querie a sql connection with a sql queyr with parameters
        /// </summary>
        /// <param name="sqc"></param>
        /// <param name="SQL"></param>
        /// <param name="Parameters"></param>
        /// <returns></returns>
        public static DataTable GetDataTableBySQL(SqlConnection sqc, string SQL, params SqlParameter[] Parameters)
        {
            var dt = new DataTable();
            try
            {
                using (SqlCommand cmd = new SqlCommand(SQL, sqc))
                {
                    cmd.Transaction = SqlUtils.GetTransaction(sqc);
                    cmd.CommandTimeout = 60 * 60;
                    foreach (SqlParameter p in Parameters)
                    {
                        if (p != null) cmd.Parameters.Add(p);
                    }

                    SqlDataAdapter da = new SqlDataAdapter(cmd);
                    da.Fill(dt);
                    da.Dispose();
                };
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dt;
        }


        #endregion

        #region Empty tables

        /// <summary>
        /// Preprar a base de dados para a injecao de dados BULK
        /// </summary>
        public void EmptyDestTables()
        {
            DoLog("Prepazring database dest - not ref");
            Visited.Clear();

            DoMessage("Loading tables");

            var lstTD = SqlConnDest.GetTablesNotRef();

            var lstRef = SqlConnDest.GetTablesRefs();
            Boolean cr = (lstTD.Contains("Loja") || lstRef.Count(f => f.PK_Table.ToLower() == "loja") > 0 || lstRef.Count(f => f.FK_Table.ToLower() == "loja") > 0);
            if (cr)
                SqlUtils.ExecSQL(SqlConnDest, "update loja set loj_CodigoTabelaPrecoServico = null;");

            i = 0;
            n = lstTD.Count + lstRef.Count;

            Level = 1;
            foreach (var tbl in lstTD)
            {

                if (!Visited.Contains(tbl))
                {
                    EmptyTable(tbl);
                    Visited.Add(tbl);
                }
            }

            SWCounterNF.swg.AddLap("Tables not referenced empty");

            DoLog("Prepazring database dest - ref");
            FK_PK curFK_PK = null;

            try
            {
                while (lstRef.Count > 0)
                {
                    curFK_PK = lstRef[0];
                    var PKtable = curFK_PK.PK_Table;
                    path = PKtable;

                    var lstfx = lstRef.Where(f => f.PK_Table == PKtable).ToList();

                    foreach (var refDel in lstfx)
                    {
                        EmptyTablesRef(lstRef, refDel.FK_Table);
                    }

                    EmptyTable(curFK_PK.PK_Table);
                    Visited.Add(curFK_PK.PK_Table);

                    lstRef.Where(f => f.PK_Table == PKtable).ToList().ForEach(f => lstRef.Remove(f));

                }

    
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Apaga todas as subtabelas, ensvertidas de uma outra
        /// </summary>
        /// <param name="lstRef"></param>
        /// <param name="Name"></param>
        public void EmptyTablesRef(List<FK_PK> lstRef, String Name)
        {
            path = path + "\\" + Name;
            try
            {
                Level++;
                var lstfk = lstRef.Where(f => f.PK_Table == Name).ToList();
                foreach (var Ref in lstfk)
                {

                    if (!Visited.Contains(Ref.FK_Table))
                    {

                        Visited.Add(Ref.FK_Table);

                        lstRef.Remove(Ref);
                        EmptyTablesRef(lstRef, Ref.FK_Table);
                    }
                }

                EmptyTable(Name);

                lstRef.Where(f => f.PK_Table == Name).ToList().ForEach(f => lstRef.Remove(f));
                Level--;
            }

            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Esvazia a tabela, conforme a seleccao dada
        /// </summary>
        /// <param name="tbl"></param>
        private void EmptyTable(String tbl)
        {
            i++;
            DoOnProgress(i, n, Level);
            var sql = "delete from [" + tbl.Replace("]", "]]") + "]";
            var cmd = SqlConnDest.CreateCommand();
            cmd.CommandText = sql;
            cmd.Transaction = SqlUtils.GetTransaction(SqlConnDest);
            cmd.ExecuteNonQuery();
        }
        #endregion
    }

    /// <summary>
    /// Exception personalizada
    /// </summary>
    public class CopyDatabaseException : Exception
    {
        public CopyDatabaseException(Exception ex)
            : base("Copy database error\r\n " + ex.Message, ex)
        {

        }
    }


}
