/*
 * Static data-access helpers that all run on one shared SqlConnection. Init must be called first;
 * CloseConnection clears the connection so a later Init can set a new connection string. Every
 * query goes through PrepareSQLCommand, which turns '?' placeholders into @p0, @p1 and so on,
 * binds the arguments in the same order with SQL types chosen from their CLR types, and opens the
 * connection. The Open*Record methods fill a Record (a DataSet) and attach insert, update and
 * delete commands built by SqlCommandBuilder, so that Record.Save can write edits back.
 */
using System;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Data;

using Weldemex.BI.Framework;

namespace Weldemex.BI.Data.Helper
{
    public static class Sql
    {
        /// <summary>
        /// Null until Init runs and again after CloseConnection; every command built by this class
        /// uses this one instance.
        /// </summary>
        private static SqlConnection Connection;
        public static SqlConnection Conn { get { return Connection; } }


        /// <summary>
        /// Only the first call has any effect. A later call with a different string is ignored
        /// until CloseConnection has set the field back to null.
        /// </summary>
        public static void Init(string connectionString)
        {
            if (Connection == null)
            {
                Connection = new SqlConnection();
                Connection.ConnectionString = connectionString;
            }
        }

        public static void CloseConnection()
        {
            if (Connection != null)
            {
                Connection.Close();
            }
            Connection = null;
        }

        /// <summary>
        /// The connection is normally already open from PrepareSQLCommand. The check reopens it if
        /// the open there failed. If execution fails, the error is logged, the shared connection is
        /// closed and null is returned, so callers must test for null.
        /// </summary>
        public static SqlDataReader PrepareQuery(string sqlString, params object[] parameters)
        {
            SqlCommand cmd = PrepareSQLCommand(sqlString, parameters);
            try
            {
                if (cmd.Connection.State != ConnectionState.Open)
                    cmd.Connection.Open();
                var retval = cmd.ExecuteReader();
                return retval;
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                cmd.Connection.Close();
            }
            finally
            {
                if (cmd != null) cmd.Dispose();
            }

            return null;
        }

        /// <summary>
        /// Returns the affected row count. When the process runs non-interactively, an error is
        /// rethrown. When it runs interactively with the connection still open, the command is run
        /// once more and a second failure propagates. In any other interactive case the method
        /// returns -1.
        /// </summary>
        public static int Command(string sqlString, params object[] parameters)
        {
            SqlCommand cmd = PrepareSQLCommand(sqlString, parameters);
            try
            {
                return cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.Error(ex);

                if (Environment.UserInteractive)
                {
                    if (Connection.State == System.Data.ConnectionState.Open)
                    {
                        return cmd.ExecuteNonQuery();
                    }
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                cmd.Dispose();
            }

            return -1;
        }

        public static SqlCommand PrepareSQLCommand(string pSql, object[] parameters)
        {
            SqlCommand cmd = new SqlCommand(ChangeParameters(pSql), Connection);
            AddParamsToCommand(cmd, parameters);
            OpenConnection();
            return cmd;
        }

        private static string ChangeParameters(string sqlString)
        {
            int counter = 0;
            Regex meR = new Regex(@"(^|\s|\()(\?)($|\s|\))", RegexOptions.Compiled);
            return meR.Replace(sqlString, m => string.Format("{0}@p{1}{2}", m.Groups[1].Value, counter++, m.Groups[3].Value));
        }

        private static void AddParamsToCommand(SqlCommand cmd, object[] parameters)
        {
            int counter = 0;
            foreach (object param in parameters)
            {
                SqlParameter retValParameter = cmd.CreateParameter();
                retValParameter.ParameterName = string.Format("@p{0}", counter++);
                retValParameter.SqlDbType = ParameterType(param);
                retValParameter.Value = param;
                cmd.Parameters.Add(retValParameter);
            }
        }

        // Zwraca typ używany przez SQL w zapytaniach
        private static SqlDbType ParameterType(object parameters)
        {
            // The 'is' test maps every Stream subtype to VarBinary before the exact-type switch
            // runs. Strings go out as VarChar, not NVarChar, and types such as decimal, bool or
            // double throw.
            if (parameters is System.IO.Stream)
                return SqlDbType.VarBinary;
            switch (parameters.GetType().ToString())
            {
                case "System.String":
                    return SqlDbType.VarChar;
                case "System.Int32":
                    return SqlDbType.Int;
                case "System.Int64":
                    return SqlDbType.BigInt;
                case "System.DateTime":
                    return SqlDbType.DateTime;
                case "System.IO.Stream":
                    return SqlDbType.VarBinary;
                default:
                    throw new Exception("Unknown parameter type: " + parameters.GetType().ToString());
            }
        }

        /// <summary>
        /// The connection is opened only from Closed or Broken; any other state is left alone.
        /// Before Init, Connection is null, and the resulting exception is caught and logged here
        /// like any other.
        /// </summary>
        public static void OpenConnection()
        {
            try
            {
                if (Connection.State == ConnectionState.Closed || Connection.State == ConnectionState.Broken)
                    Connection.Open();
            }
            catch (Exception ex)
            {
                Weldemex.BI.Framework.Log.Error(ex);
            }
        }


        public static Record OpenRecord(string tableName, long reportID, string fieldName, string cubeName)
        {
            Record record = new Record();
            SqlCommand cmd = PrepareSQLCommand(String.Format("select * from {0} where Kostka = ? and Pole = ? and RaportId = ?", tableName), new object[] { cubeName, fieldName, reportID });
            record.Adapter = new SqlDataAdapter(cmd);
            record.Fill();
            SqlCommandBuilder builder = new SqlCommandBuilder(record.Adapter);
            record.Adapter.UpdateCommand = builder.GetUpdateCommand();
            record.Adapter.DeleteCommand = builder.GetDeleteCommand();
            record.Adapter.InsertCommand = builder.GetInsertCommand();
            return record;
        }

        public static Record OpenRecordRaport(string tableName, long reportID, string name)
        {
            Record record = new Record();
            SqlCommand cmd = PrepareSQLCommand(String.Format("select * from {0} where RaportId = ? AND Nazwa = ?", tableName), new object[] { reportID, name });
            record.Adapter = new SqlDataAdapter(cmd);
            record.Fill();
            SqlCommandBuilder builder = new SqlCommandBuilder(record.Adapter);
            record.Adapter.UpdateCommand = builder.GetUpdateCommand();
            record.Adapter.DeleteCommand = builder.GetDeleteCommand();
            record.Adapter.InsertCommand = builder.GetInsertCommand();
            return record;
        }

        /// <summary>
        /// Loads the rows whose ID column equals Id; usually one row when ID is the key, and an
        /// empty Record if none match.
        /// </summary>
        public static Record OpenRecord(string tableName, long Id)
        {
            Record record = new Record();
            SqlCommand cmd = PrepareSQLCommand(String.Format("select * from {0} where ID = ?", tableName), new object[] { Id });
            record.Adapter = new SqlDataAdapter(cmd);
            record.Fill();
            SqlCommandBuilder builder = new SqlCommandBuilder(record.Adapter);
            record.Adapter.UpdateCommand = builder.GetUpdateCommand();
            record.Adapter.DeleteCommand = builder.GetDeleteCommand();
            record.Adapter.InsertCommand = builder.GetInsertCommand();
            return record;
        }

        /// <summary>
        /// Loads every row of the group whose ID_GRUPY matches.
        /// </summary>
        public static Record OpenGroupRecord(string tableName, long gropuId)
        {
            Record record = new Record();
            SqlCommand cmd = PrepareSQLCommand(String.Format("select * from {0} where ID_GRUPY = ?", tableName), new object[] { gropuId });
            record.Adapter = new SqlDataAdapter(cmd);
            record.Fill();
            SqlCommandBuilder builder = new SqlCommandBuilder(record.Adapter);
            record.Adapter.UpdateCommand = builder.GetUpdateCommand();
            record.Adapter.DeleteCommand = builder.GetDeleteCommand();
            record.Adapter.InsertCommand = builder.GetInsertCommand();
            return record;
        }

        /// <summary>
        /// The reportID argument is bound to the ID_ANALIZY column.
        /// </summary>
        public static Record OpenGroupAnalysisRecord(string tableName, long reportID, long groupID)
        {
            Record record = new Record();
            SqlCommand cmd = PrepareSQLCommand(String.Format("select * from {0} where ID_ANALIZY= ? and ID_GRUPY = ?", tableName), new object[] { reportID, groupID });
            record.Adapter = new SqlDataAdapter(cmd);
            record.Fill();
            SqlCommandBuilder builder = new SqlCommandBuilder(record.Adapter);
            record.Adapter.UpdateCommand = builder.GetUpdateCommand();
            record.Adapter.DeleteCommand = builder.GetDeleteCommand();
            record.Adapter.InsertCommand = builder.GetInsertCommand();
            return record;
        }

        /// <summary>
        /// Runs the same query as the other cube/field/report overload; only the order of the
        /// method's arguments differs.
        /// </summary>
        public static Record OpenRecord(string tableName, string cubeName, string field, long reportID)
        {
            Record record = new Record();
            SqlCommand cmd = PrepareSQLCommand(String.Format("select * from {0} where Kostka = ? and Pole = ? and RaportId = ?", tableName), new object[] { cubeName, field, reportID });
            record.Adapter = new SqlDataAdapter(cmd);
            record.Fill();
            SqlCommandBuilder builder = new SqlCommandBuilder(record.Adapter);
            record.Adapter.UpdateCommand = builder.GetUpdateCommand();
            record.Adapter.DeleteCommand = builder.GetDeleteCommand();
            record.Adapter.InsertCommand = builder.GetInsertCommand();
            return record;
        }

        /// <summary>
        /// Returns an unfilled adapter over the prepared command; the caller decides when to Fill
        /// and does not get write commands from it.
        /// </summary>
        public static SqlDataAdapter PrepareQueryAdapter(string sqlString, params object[] parameters)
        {
            SqlCommand cmd = PrepareSQLCommand(sqlString, parameters);
            try
            {
                return new SqlDataAdapter(cmd);
            }
            catch (Exception ex)
            {
                Weldemex.BI.Framework.Log.Error(ex);

                if (Environment.UserInteractive)
                {
                    if (Connection.State == ConnectionState.Open)
                    {
                        return new SqlDataAdapter(cmd);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The text is used as is: no placeholder rewriting and no parameters. AddWithKey makes
        /// Fill load key information, which the builder needs to generate the update and delete
        /// commands; no insert command is assigned here.
        /// </summary>
        public static SqlDataAdapter PrepareCustomQueryAdapter(string sqlString)
        {
            SqlDataAdapter adapter = new SqlDataAdapter();
            SqlCommand cmd = new SqlCommand(sqlString, Connection);
            try
            {
                adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                adapter.SelectCommand = cmd;
                SqlCommandBuilder builder = new SqlCommandBuilder(adapter);
                adapter.UpdateCommand = builder.GetUpdateCommand();
                adapter.DeleteCommand = builder.GetDeleteCommand();
                return adapter;
            }
            catch (Exception ex)
            {
                Weldemex.BI.Framework.Log.Error(ex);

                if (Environment.UserInteractive)
                {
                    if (Connection.State == ConnectionState.Open)
                    {
                        adapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                        adapter.SelectCommand = cmd;
                        SqlCommandBuilder builder = new SqlCommandBuilder(adapter);
                        adapter.UpdateCommand = builder.GetUpdateCommand();
                        adapter.DeleteCommand = builder.GetDeleteCommand();
                        return adapter;
                    }
                }
            }
            return null;
        }

        public static Record OpenRecord(string tableName, string idName, long reportID)
        {
            Record record = new Record();
            // idName is inserted into the SQL as a column name, while the value is bound as @p0.
            SqlCommand cmd = PrepareSQLCommand(String.Format("select * from {0} where {1} = ?", tableName, idName), new object[] { reportID });
            record.Adapter = new SqlDataAdapter(cmd);
            record.Fill();
            SqlCommandBuilder builder = new SqlCommandBuilder(record.Adapter);
            record.Adapter.UpdateCommand = builder.GetUpdateCommand();
            record.Adapter.DeleteCommand = builder.GetDeleteCommand();
            record.Adapter.InsertCommand = builder.GetInsertCommand();
            return record;
        }

        /// <summary>
        /// Fill leaves the connection in the state it found it, and PrepareSQLCommand has already
        /// opened it, so the shared connection stays open afterwards.
        /// </summary>
        public static DataSet OpenDataSet(string sqlCommandText, params object[] parameteres)
        {
            SqlDataAdapter da = new SqlDataAdapter(PrepareSQLCommand(sqlCommandText, parameteres));
            DataSet dataSet = new DataSet();
            da.Fill(dataSet);
            return dataSet;
        }



    }


    /// <summary>
    /// A DataSet that keeps the adapter which filled it. Sql's Open*Record helpers set that adapter
    /// together with its generated write commands, so Save writes through the same table and
    /// filter.
    /// </summary>
    public class Record : DataSet
    {
        internal SqlDataAdapter Adapter;

        internal Record() { }
        internal Record(string name)
            : base(name)
        {
        }


        internal int Fill()
        {
            // Returns the number of rows that Fill added or refreshed in this DataSet.
            int r = Adapter.Fill(this);
            return r;
        }


        public void Save()
        {
            // Update must run before AcceptChanges: accepting first would mark every row
            // unchanged, and nothing would be written.
            Adapter.Update(this);
            this.AcceptChanges();
        }
    }
}
