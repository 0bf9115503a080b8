/*
 * Extension methods that reach SqlDataConnection's non-public XML load and save methods through
 * reflection, so that other code can write a connection to an XElement or read one from it.
 */
using DevExpress.Data.Filtering.Helpers;
using DevExpress.DataAccess;
using DevExpress.DataAccess.Native;
using DevExpress.DataAccess.Native.ConnectionParameters;
using DevExpress.DataAccess.Native.Web;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.DataAccess.Wizard.Views;
using DevExpress.DataProcessing;
using DevExpress.Mvvm;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Weldemex.BI.Data
{
	public static class SmSqlDataConnectionHelper
	{
        public static void LoadFromXml(this SqlDataConnection conn, XElement element)
        {
            // Looks up a non-public instance method named LoadFromXml and passes the element as
            // its only argument.
            MethodInfo method = typeof(SqlDataConnection).GetMethod("LoadFromXml", BindingFlags.NonPublic | BindingFlags.Instance);
            method.Invoke(conn, new object[] { element });
        }

        public static void SaveToXml(this SqlDataConnection conn, XElement element)
        {
			// Filtering by declaring type and taking the first match invokes only a SaveToXml
			// declared on SqlDataConnection itself, not a method of the same name inherited from a
			// base class.
			var method = typeof(SqlDataConnection).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
									.FirstOrDefault(x => x.Name == "SaveToXml"
									&& x.DeclaringType == typeof(SqlDataConnection));
            method.Invoke(conn, new object[] { element });
        }
	}
}
