using System;

namespace Weldemex.BI.Data.Model
{
    #region Enums

    /// <summary>
    /// Rodzaj formy raportującej
    /// </summary>
    [Serializable]
    public enum ReportType
    {
         /// <summary>
         /// Siatka
         /// </summary>
        Mesh,
        /// <summary>
        /// Wykres
        /// </summary>
        Chart,
        /// <summary>
        /// Raport
        /// </summary>
        Report,
        /// <summary>
        /// Plan
        /// </summary>
        Plan
    }
    #endregion  
}
