/*
 * Report entity whose layout bytes live in ReportData; Document loads them once into a DevExpress
 * XtraReport and caches it until Update swaps the data or Dispose releases it.
 */
using DevExpress.XtraReports.UI;
using Weldemex.BI.Data.Helper;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Weldemex.BI.Data.Model
{
    public class Report : SmEntity, IDisposable
    {
        private XtraReport document;

        public Report()
        {
        }

        public virtual ReportData ReportData { get; set; }
        public virtual ICollection<ReportUser> Users { get; set; }
        public virtual ICollection<ReportTeam> Teams { get; set; }

        public int CatalogId
        {
            get => GetProperty(() => CatalogId);
            set => SetProperty(() => CatalogId, value);
        }

        [NotMapped]
        public XtraReport Document
        {

            get
            {
                // No bytes means no report, and nothing is cached, so a later read retries once
                // data is present.
                if (ReportData?.Data == null)
                    return null;
                else
                {
                    if (document == null)
                    {
                        using (var stream = new MemoryStream(ReportData.Data))
                        {
                            stream.Seek(0, SeekOrigin.Begin);
                            document = XtraReport.FromXmlStream(stream, true);

                        }
                        // Runs once per load, right after deserialization and before the report is
                        // returned.
                        document.ResolveDataSourceIdsEnviroment();
                    }

                    return document;
                }
            }
        }

        /// <summary>
        /// Finds the first ComponentStorage element and, for each data source entry that has a
        /// DataSource, overwrites the Base64 attribute of the child whose Name matches, stopping at
        /// the first match; a null base64 leaves the attribute unchanged. The document must contain
        /// that element and every child must have a Name attribute, or a NullReferenceException
        /// follows.
        /// </summary>
        private void ReplaceDataSource(XmlDocument xmlDocument)
        {
            XmlNode componentStorage = xmlDocument.GetElementsByTagName("ComponentStorage").Item(0);
            foreach (var re in ReportDataSource)
            {
                if (re.DataSource == null) continue;
                for (int i = 0; i < componentStorage.ChildNodes.Count; i++)
                {
                    XmlNode xml = componentStorage.ChildNodes[i];
                    if (xml.Attributes["Name"].Value == re.Name)
                    {
                        var base64 = re.DataSource.GetBase64();
                        if (base64 != null)
                            xml.Attributes["Base64"].Value = base64;
                        break;
                    }
                }
            }
        }


        public ICollection<ReportDataSource> ReportDataSource { get; set; } = new List<ReportDataSource>();




        public void Dispose()
        {
            if (document != null)
                document.Dispose();
        }

        /// <summary>
        /// Copies only CatalogId, Name and ReportData; clearing the cache makes the next Document
        /// read rebuild the report from the new data.
        /// </summary>
        public void Update(Report report)
        {
            CatalogId = report.CatalogId;
            Name = report.Name;
            ReportData = report.ReportData;
            document = null;
        }

    }

}
