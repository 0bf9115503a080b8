/*
 * Connects the wizard's connection storage to the application database. Names are checked and
 * saved there, but no stored connections are offered back. Saving serialises a SqlDataConnection
 * to an XML element and stores its UTF-8 text as a DataSourceConnection row.
 */
using Weldemex.BI.Data;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.DataAccess.Wizard.Services;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Framework;

namespace Weldemex.BI.Data
{
    public class DataSourceWizardConnectionStringsProvider : IConnectionStorageService
    {
        public bool CanSaveConnection => false;

        public bool Contains(string connectionName)
        {
            // Opens a fresh context for each call and disposes it afterwards; returns true when
            // any stored row has exactly this name.
            using(var context = ApplicationDbContext.GetInstance())
                return context.DataSourceConnection.Any(x=> x.Name == connectionName);
        }

        public IEnumerable<SqlDataConnection> GetConnections()
        {
            // The list is always empty, so the wizard receives no saved connections from this
            // service.
            var result = new List<SqlDataConnection>();
            return result;
        }

        public void SaveConnection(string connectionName, IDataConnection connection, bool saveCredentials)
        {
            // Connections that are not SqlDataConnection are not stored.
            if (connection is SqlDataConnection sqlConnection)
            {
                using (var context = ApplicationDbContext.GetInstance())
                {
                    var element = new XElement("Connection");
                    // The name is set before serialising so that the XML carries it. SaveToXml
                    // here resolves to the reflection-based extension in
                    // SmSqlDataConnectionHelper.
                    sqlConnection.Name = connectionName;
                    sqlConnection.SaveToXml(element);
                    sqlConnection.CreateConnectionString(false);

                    var conn= context.DataSourceConnection.Add(new DataSourceConnection()
                    {
                        Name = connectionName,
                        ConnectionData = Encoding.UTF8.GetBytes(element.ToString())
                    });
                    context.SaveChanges();
                }
            }
        }
    }
}
