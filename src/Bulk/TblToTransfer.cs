using System;
using System.Collections.Generic;

namespace _cyneVo.Bulk
{
    /// <summary>
    /// Tabela a transferir com as tabelas que referencia
    /// </summary>
    public class TblToTransfer
    {
        private List<TblToTransfer> _RefIn;

        /// <summary>
        /// Nome da tabela
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Tabelas referenciadas por esta tabela
        /// </summary>
        public List<TblToTransfer> RefIn
        {
            get
            {
                if (_RefIn == null)
                    _RefIn = new List<TblToTransfer>();
                return _RefIn;
            }
            set { _RefIn = value; }
        }
    }
}
