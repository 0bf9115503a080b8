/*
 * Links a named spreadsheet object to its own copy of a data source and fetches that source's
 * table with query parameters. The parameters are resolved lazily. The cached list is used first.
 * Otherwise the list is deserialized from ParamData, and failing that it is taken from the data
 * source. Both the read and the write go through a SpreadsheetData wrapper. SetParamData writes
 * the current list back into ParamData. The parameterless GetDataTable reads through Parameters,
 * so the stored bytes or the source's defaults decide the query unless a list was assigned.
 */
using DevExpress.Data;
using DevExpress.Spreadsheet;
using DevExpress.XtraPrinting.Native;
using Weldemex.BI.Data.Helper;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Formatters;
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.ObjectBinding;

namespace Weldemex.BI.Data.Model
{
    public class SpreadheetDataSource : SmEntity
    {
        /// <summary>
        /// Данные для выборки в spreadsheet.
        /// </summary>
        [NotMapped]
        List<IParameter> _parameters = null;

        /// <summary>
        /// Внешний ключ datasource
        /// </summary>
        public int DataSourceId { get; set; }
        public DataSource DataSource { get; set; }

        public string ObjectName { get; set; }
        public virtual Spreadsheet Spreadsheet { get; set; }
        public int SpreadsheetId { get; set; }
        public XLObjectType XLObjectType { get; set; }
        public string DataSourceTableName { get; set; }
        /// <summary>
        /// Данные параметров
        /// </summary>
        public byte[] ParamData { get; set; }
        /// <summary>
        /// Параметры для выборки
        /// </summary>
        [NotMapped]
        public List<IParameter> Parameters
        {
            get
            {
                // Once cached, the list wins, so later changes to ParamData are not reread by this
                // instance.
                if (_parameters != null)
                    return _parameters;
                else if (ParamData != null)
                {
                    SpreadsheetData spreadsheetData = new SpreadsheetData();
                    {
                        // The binder decides which types the stored bytes resolve to during
                        // deserialization.
                        var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new ModelSerializationBinder() };
                        using (MemoryStream ms = new MemoryStream(ParamData))
                        {
                            spreadsheetData = (SpreadsheetData)bf.Deserialize(ms);
                        }

                        // Each stored DsParameter is turned back into a query parameter, and the
                        // result is cached.
                        return _parameters = spreadsheetData.Parameters.Select(x => x.GetQueryParameter()).ToList();
                    }
                }
                else
                {
                    // With nothing cached or stored, the source's own parameters are used and
                    // cached, so edits to this list can later be saved by SetParamData.
                    _parameters = DataSource.GetParameters();
                    return _parameters;
                }
            }
            set => _parameters = value;
        }
        public SpreadheetDataSource() { }
        public SpreadheetDataSource(DataSource ds, string objectName, XLObjectType xLObjectType)
        {
            // The out value supplies the table name, and the id is read from the returned instance
            // rather than from ds.
            DataSource = DataSourceBase.SetDataSource(out string dataSourceTableName, ds.Id);//Новая ссылка, чтобы источник мог быть разделен на разные детали (spreadsheet), не влияя друг на друга
            DataSourceId = DataSource.Id;
            DataSourceTableName = dataSourceTableName;
            Name = ds.Name;
            ObjectName = objectName;
            XLObjectType = xLObjectType;
        }
        /// <summary>
        /// Получить таблицу из источника данных
        /// </summary>
        /// <returns>Таблица</returns>
        public DataTable GetDataTable()
        {
            // Reading Parameters here may trigger deserialization or the fallback to the source's
            // parameters.
            return DataSource.DataSourceObj.GetDataTable(DataSourceTableName, Parameters);
        }
        /// <summary>
        /// Получить таблицу из источника данных по параметрам
        /// </summary>
        /// <param name="parameters">Параметры для выборки</param>
        /// <returns>Таблица</returns>
        public DataTable GetDataTable(List<IParameter> parameters)
        {
            // The given list is neither cached nor stored in ParamData.
            return DataSource.DataSourceObj.GetDataTable(DataSourceTableName, parameters);
        }

        /// <summary>
        /// Установить параметры для выборки
        /// сериализация в ParamData
        /// </summary>
        public byte[] SetParamData()
        {
            SpreadsheetData spreadsheetData = new SpreadsheetData();
            // This reads through Parameters, so with nothing set it may persist the data source's
            // defaults.
            spreadsheetData.Parameters = Parameters.Select(x => new DsParameter(x)).ToList();
            // An empty list clears ParamData instead of storing an empty payload.
            if(!spreadsheetData.Parameters.Any())
            {
                byte[] v = null;
                ParamData = null;
                return v;
            }

            var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (MemoryStream ms = new MemoryStream())
            {
                bf.Serialize(ms, spreadsheetData);
                byte[] v = ms.ToArray();
                // ParamData and the return value are the same array.
                return ParamData = v;
            }
        }
    }
}
