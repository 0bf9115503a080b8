/*
 * Catalog entity built on SmEntity that holds a parent id, a document type and a group id.
 */
using System;
using DevExpress.Xpo;
using DevExpress.Xpf.DataAccess.EFExtensionsCore.Utils;
using DevExpress.Mvvm;
using System.ComponentModel.DataAnnotations.Schema;

namespace Weldemex.BI.Data.Model {
    public class Catalog : SmEntity {
        public Catalog() { }

        public int ParentId { get; set; }

        public DocumentType Type { get; set; }

        public int GroupId { get; set; }

        /// <summary>
        /// Not persisted; the value lives only in memory.
        /// </summary>
        [NotMapped]
        public bool IsSet { get; set; } 
    }
}
