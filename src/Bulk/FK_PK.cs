using System;

namespace _cyneVo.Bulk
{
    /// <summary>
    /// Par tabela com foreign key / tabela referenciada
    /// </summary>
    public class FK_PK
    {
        /// <summary>
        /// Tabela com a foreign key
        /// </summary>
        public String FK_Table { get; set; }

        /// <summary>
        /// Tabela referenciada
        /// </summary>
        public String PK_Table { get; set; }
    }
}
