/*
 * Spreadsheet entity that ties a stored file, its data sources and its user and team links
 * together, and exposes the file bytes as a stream.
 */
using DevExpress.Spreadsheet;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Collections.Generic;

namespace Weldemex.BI.Data.Model
{

    public class Spreadsheet : SmEntity
    {
        /// <summary>
        /// Starts with an empty data-source list so callers can add to it before anything is
        /// loaded.
        /// </summary>
        public Spreadsheet()
        {
            DataSources = new List<SpreadheetDataSource>();

        }

        public virtual SpreadsheetFile SpreadsheetFile { get; set; }
        public ICollection<SpreadheetDataSource> DataSources
        {
            get => GetProperty(() => DataSources);
            set => SetProperty(() => DataSources, value);
        }
        public virtual ICollection<SpreadsheetUser> Users { get; set; }
        public virtual ICollection<SpreadsheetTeam> Teams { get; set; }

        private MemoryStream document;

        /// <summary>
        /// Not stored; built from SpreadsheetFile.Data on first read and then cached, so later
        /// reads return the same stream with its current position, and it is null while no bytes
        /// are present.
        /// </summary>
        [NotMapped]
        public MemoryStream Document
        {
            get
            {
                if (SpreadsheetFile?.Data == null)
                    return null;
                else
                {
                    if (document == null)
                    {
                        document = new MemoryStream(SpreadsheetFile?.Data);
                    }
                    return document;
                }
            }
        }
    }
}
