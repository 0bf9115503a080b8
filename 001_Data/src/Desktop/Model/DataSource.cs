/*
 * Stored data source entity that extends DataSourceBase with collections for sharing, archives and
 * usage, plus serialized parameter bytes. Both methods inspect the lazily built DataSourceObj.
 * GetBase64 returns the Base64 property of an Excel, SQL, JSON or federation component.
 * GetParameters collects query parameters from a SQL source, or from the SQL sources nested inside
 * a federation.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.DataAccess.EFExtensionsCore.Utils;
using DevExpress.Xpo;
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using DevExpress.Data;
using System.ComponentModel.DataAnnotations.Schema;
using DevExpress.DataAccess.Json;
using DevExpress.DataAccess.DataFederation;

namespace Weldemex.BI.Data.Model {
    public class DataSource : DataSourceBase {
        public DataSource() { }


        public ICollection<DataSourceUser> Users { get; set; }

        public ICollection<DataSourceTeam> Teams { get; set; }

        public ICollection<DataSourceArchive> Archives { get; set; }

        public ICollection<Analysis> Analysis { get; set; }

        public ICollection<SpreadheetDataSource> SpreadheetDataSources { get; set; }

        public ICollection<ReportDataSource> ReportDataSources { get; set; }
        //Параметры датаисточника
        public byte[] ParamData { get; set; }

        // Для "хранения" значения архивного запроса
        public bool IsArchive { get; internal set; }

        internal string GetBase64() {
            // The type checks run in sequence and the first match returns.
            if (DataSourceObj is DevExpress.DataAccess.Excel.ExcelDataSource excel)
                return excel.Base64;
            if (DataSourceObj is DevExpress.DataAccess.Sql.SqlDataSource sql) 
                return sql.Base64;
            if (DataSourceObj is DevExpress.DataAccess.Json.JsonDataSource json) 
                return json.Base64;
            if (DataSourceObj is DevExpress.DataAccess.DataFederation.FederationDataSource federation) 
                return federation.Base64;
            // Any other component type, or a null DataSourceObj, gives null.
            return null;
        }

        public List<IParameter> GetParameters() {
            // Returned empty for component types that carry no SQL queries.
            List<IParameter> list = new List<IParameter>();
            if (DataSourceObj is DevExpress.DataAccess.Sql.SqlDataSource sql)
                return sql.Queries.SelectMany(x => x.Parameters).Where(x => x.Type != typeof(DevExpress.DataAccess.Expression)).ToList<IParameter>();
            if (DataSourceObj is FederationDataSource fed)
                return fed.Sources.Where(x => x.DataSource is DevExpress.DataAccess.Sql.SqlDataSource).SelectMany(
                    x => (x.DataSource as DevExpress.DataAccess.Sql.SqlDataSource).Queries.SelectMany(
                        q => q.Parameters)).Where(x => x.Type != typeof(DevExpress.DataAccess.Expression)).ToList<IParameter>();
            return list;
        }
    }
}
