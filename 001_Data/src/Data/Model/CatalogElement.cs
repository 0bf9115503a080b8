/*
 * Entity that places one element, identified by ElementId together with its DocumentType, inside
 * the Catalog referenced by CatalogId.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Weldemex.BI.Data.Model {
    public class CatalogElement {
        public CatalogElement() { }
        public int Id { get; set; }

        public int CatalogId { get; set; }
        public virtual Catalog Catalog { get; set; }
        public int ElementId { get; set; }
        public DocumentType Type { get; set; }
    }
}
