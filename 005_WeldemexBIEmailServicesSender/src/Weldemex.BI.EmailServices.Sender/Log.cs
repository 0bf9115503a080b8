using System;
using System.IO;
using System.Windows.Controls;
using Weldemex.BI.Data;
// ReSharper disable ExceptionNotDocumented
// ReSharper disable RedundantAssignment
// ReSharper disable CatchAllClause
// ReSharper disable EmptyGeneralCatchClause

namespace Weldemex.BI.EmailServices
{
    public static class Log
    {
        #region Prywatne
        private const string logFileName = "Weldemex.BI.EmailServices";

        private static readonly object AccessToFile = new object();
        #endregion

        /// <summary>
        /// Zapis do loga z commentarzem i argumentami
        /// </summary>
        public static void WriteLine(string s, Exception ex)
        {
            // ex must be non-null; message and stack trace are joined with newlines.
            WriteLine(s + " \n" + ex.Message + " \n" + ex.StackTrace);
        }

        /// <summary>
        /// Zapis do loga descriptora błędu
        /// </summary>
        public static void WriteLine(Exception ex)
        {
            WriteLine(ex.Message + " \n" + ex.StackTrace);
        }

        /// <summary>
        /// Zapis do pliku logu i na konsolę
        /// </summary>
        /// <param name="s"></param>
        public static void WriteLine(string s)
        {
            SaveToLog(string.Format("{0:G} >> {1}", DateTime.Now, s));
            Console.WriteLine(string.Format("{0:G} >> {1}", DateTime.Now, s));
        }

        public static void SaveToLog(string pLinia)
        {
            FileStream fs = null;
            try
            {
                // Serialises appends from concurrent callers within this process so lines do not
                // interleave.
                lock (AccessToFile)
                {
                    // Append creates the file under AppPath when absent and writes at its end.
                    fs = new FileStream(Path.Combine(EmailServicesConfig.AppPath, $"{logFileName}.log"), FileMode.Append);
                    // zapis danych linii wejściowej
                    var m_streamWriter = new StreamWriter(fs);

                    m_streamWriter.WriteLine(pLinia);
                    m_streamWriter.Flush();
                    m_streamWriter.Close();
                }
            }
            finally
            {
                // Closes the stream when creating the writer or writing throws; the exception
                // still reaches the caller.
                if (fs != null) fs.Close();
            }
        }
    }
}
