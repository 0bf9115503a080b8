using System;
using System.Collections.Generic;

namespace Weldemex.BI.Data.Model
{
    /// <summary>
    /// Stored through BinaryFormatter in ParamData, so renaming the type or its members breaks
    /// stored bytes.
    /// </summary>
    [Serializable]
    /// <summary>
    /// Данные для отчета Spreadsheet
    /// </summary>
    public class SpreadsheetData
    {
        /// <summary>
        /// Параметры.
        /// </summary>
        public List<DsParameter> Parameters { get; set; }
    }
}
