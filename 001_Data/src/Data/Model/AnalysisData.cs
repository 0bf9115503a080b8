/*
 * Entity mapped to the AnalysisData table; it holds a raw byte payload tied to one Analysis
 * through AnalysisId.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Weldemex.BI.Data.Model
{
    [Table("AnalysisData")]
    public class AnalysisData
    {
        public int Id { get; set; }
        public byte[] Data { get; set; }
        
        public int AnalysisId { get; set; }
        public virtual Analysis Analysis { get; set; }
    }
}
