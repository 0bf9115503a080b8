/*
 * Exception that SetDataSource throws when the table choice dialog closes without a query being
 * picked.
 */
using DevExpress.Xpf.PivotGrid;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Windows;

namespace Weldemex.BI.Data.Model {
    public class NotSelectedTableException : Exception {
        public NotSelectedTableException() {

        }
    }
}
