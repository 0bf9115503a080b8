/*
 * Blocks until the database server named by the connection string accepts a connection. It tries
 * to open a fresh connection once a second and logs each failure.
 */
using Weldemex.BI.Adhoc;
using System;
using System.Data.SqlClient;


namespace Weldemex.BI.EmailServices
{
    /// <summary>
    /// Przed uruchomieniem musi być zastartowany serwer bazy danych
    /// </summary>
    class DB
    {
        private readonly string _connectionString;
        

        public DB(string pConnectionString)
        {
            _connectionString = pConnectionString;
        }

        /// <summary>
        /// Uzależnienie pracy usługi od włączenia serwera
        /// </summary>
        public bool CzekajNaSerwer()
        {
            // Retries with no limit, so the method returns only after an open succeeds and never
            // returns false.
            while (!ProbaPolaczenia())
            {
                System.Threading.Thread.Sleep(1000);
            }

            return true;
        }

        private bool ProbaPolaczenia()
        {
            // A new connection is made for each attempt and disposed in finally, whether Open
            // succeeded or threw.
            SqlConnection dbCon = new SqlConnection(_connectionString);

            try
            {
                dbCon.Open();

                return true;
            }
            catch (Exception ex)
            {
                // Each failed attempt writes one log entry, so the log gains a line every second
                // while the server is down.
                Log.WriteLine(ex);

                return false;
            }
            finally
            {
                dbCon.Dispose();
            }
        }

    }
}
