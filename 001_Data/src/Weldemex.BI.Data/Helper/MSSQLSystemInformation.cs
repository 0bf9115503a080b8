/*
 * Reads the column list of a SQL Server table from the sys.columns catalog view and returns each
 * column's name and ordinal id. The abstract SystemInformationDatabase base lets callers ask for
 * columns without depending on the SQL Server class. Each call opens its own connection from the
 * stored connection string rather than sharing one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Weldemex.BI.Framework;

namespace Weldemex.BI.Data.Helper
{
    public class MSSQLSystemInformation : SystemInformationDatabase
    {
        public string con { get; set; }

        public MSSQLSystemInformation(string connString)
        {
            con = connString;
        }

        public override IList<ColumnTable> GetColumnsTable(string table)
        {
            // OBJECT_ID accepts a plain or schema-qualified name; for an unknown table it yields
            // NULL, no row matches, and the method returns an empty list.
            var sql = @"SELECT name, column_id FROM sys.columns WHERE object_id = OBJECT_ID(@table) ";

            IList<ColumnTable> retVal = new List<ColumnTable>();

            #region 
            var cnn = new System.Data.SqlClient.SqlConnection(con);
            var cmd = new System.Data.SqlClient.SqlCommand();
            Db.OpenActivityConnection(cnn);
            Db.SetConnection(cmd, cnn);
            Db.SetQuery(cmd, sql);
            // A null table name is sent as DBNull, which also produces an empty result.
            cmd.Parameters.AddWithValue("@table", (object)table ?? DBNull.Value);
            var dataReader = Db.ExecuteReader(cmd);

            while (dataReader.Read())
            {
                // The ordinals follow the SELECT list: 0 is name, 1 is column_id.
                retVal.Add(new ColumnTable { column_id = dataReader.GetInt32(1), name = dataReader.GetString(0) });
            }

            dataReader.Close();
            cnn.Close();

            #endregion

            return retVal;
        }
    }


    public abstract class SystemInformationDatabase
    {
        public abstract IList<ColumnTable> GetColumnsTable(string table);
    }

    public class ColumnTable
    {
        public string name { get; set; }
        public int column_id { get; set; }
        /// <summary>
        /// GetColumnsTable leaves dataType and NullOrNotNull unset; only name and column_id are
        /// filled.
        /// </summary>
        public string dataType { get; set; }
        public string NullOrNotNull { get; set; }
    }
}
