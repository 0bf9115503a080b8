/*
 * Defines a stored connection record and the DataSourceBase entity. DataSourceBase turns its
 * serialized Data bytes into a DevExpress data component on first access, caches it, and disposes
 * it on Dispose. SetDataSource loads a data source by id through DataService. When the source is a
 * SQL or federation source with more than one query, it asks the user to pick one in
 * ChooseTableView. The picked name is returned through the out parameter, and closing the dialog
 * without a choice throws NotSelectedTableException.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.DataAccess.EFExtensionsCore.Utils;
using DevExpress.Xpf.PivotGrid;
using DevExpress.Xpo;
using DevExpress.XtraSpreadsheet.Model;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq;
using Weldemex.BI.Data.Helper;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.Json;

namespace Weldemex.BI.Data.Model {
    public class DataSourceConnection {
        public int Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Serialized connection settings, kept as raw bytes.
        /// </summary>
        public byte[] ConnectionData { get; set; }
    }

    public class DataSourceBase : SmEntity, IDisposable {
        public byte[] Data { 
            get => GetProperty(() => Data); 
            set => SetProperty(() => Data, value); 
        }

        public string Type { 
            get => GetProperty(() => Type); 
            set => SetProperty(() => Type, value); 
        }

        // С радостью будем данные об источнике брать из этого свойства
        [NotMapped]
        public DevExpress.DataAccess.DataComponentBase DataSourceObj
        {
            get
            {
                // The component is built from Data only on the first read. Later assignments to
                // Data do not rebuild the cached component.
                if (DS == null)
                    DS = Weldemex.BI.Data.Helper.DataSourceExtensions.GetDataComponent(Data);
                return DS;
            }
        }
        private DevExpress.DataAccess.DataComponentBase DS;

        public void Dispose()
        {
            // Nothing to release when DataSourceObj was never read.
            if (DS == null) return;
            DS.Dispose();
        }

        public static DataSource SetDataSource(out string table, int dataSourceId) {
            // Stays empty when the source has one query or is of another type, so callers must
            // handle an empty table name.
            table = "";

            var dataSource = DataService.GetDataSource(dataSourceId);
            if (dataSource.DataSourceObj is SqlDataSource sqlDataSource && sqlDataSource.Queries.Count > 1) {
                var chooseTable = new View.ChooseTableView(sqlDataSource.Queries.Select(x => x.Name).ToList());
                if (chooseTable.ShowDialog() is true) {
                    table = chooseTable.table;
                    if (sqlDataSource.Queries[table].Parameters.Count > 0) { 
                    }
                }
                else throw new NotSelectedTableException();
            } else if(dataSource.DataSourceObj is DevExpress.DataAccess.DataFederation.FederationDataSource federationDataSource && federationDataSource.Queries.Count > 1) {
                // Federation queries are listed by ActualName, while SQL queries are listed by
                // Name.
                var chooseTable = new View.ChooseTableView(federationDataSource.Queries.Select(x => x.ActualName).ToList());
                if(chooseTable.ShowDialog() is true) {
                    table = chooseTable.table;
                }
                else throw new NotSelectedTableException();
            } 
            return dataSource;
        }
    }
}
