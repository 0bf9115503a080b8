/*
 * Analysis entity on the Analysis table, linking an AnalysisData payload, user and team links, and
 * a bindable DataSource chosen by DataSourceId.
 */
using DevExpress.Mvvm.Native;
using Weldemex.BI.Data.Service;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;

namespace Weldemex.BI.Data.Model
{
    [Table("Analysis")]
    public class Analysis : SmEntity, IDisposable
    {

        public virtual AnalysisData AnalysisData { get; set; }
        public virtual ICollection<AnalysisUser> Users { get; set; }
        public virtual ICollection<AnalysisTeam> Teams { get; set; }

        /// <summary>
        /// Disposes the data source, then drops the payload bytes and both references; a second
        /// call finds both null and does nothing.
        /// </summary>
        public void Dispose()
        {
            this.DataSource?.Dispose();
            this.DataSource = null;
            if (AnalysisData != null)
            {
                AnalysisData.Data = null;
                AnalysisData = null;
            }


        }

        public int DataSourceId { get; set; }

        public DataSource DataSource
        {
            get => GetProperty(() => DataSource);
            set => SetProperty(() => DataSource, value);
        }
    }
}
