/*
 * Holds one report history record as bindable properties for display. Every property reads and
 * writes through DevExpress BindableBase's GetProperty and SetProperty, which keep the value in
 * the base class's per-property storage and raise PropertyChanged only when a set changes the
 * stored value, so bound views refresh without extra code. The dates and the version are kept as
 * plain strings, so nothing here parses or checks their format.
 */
using DevExpress.Mvvm.Native;
using DevExpress.Xpo.DB;
using Weldemex.BI.Data.Service;
using System;

namespace Weldemex.BI.Data.Model
{
    /// <summary>
    /// Unlike the SmEntity-based models, this type derives straight from BindableBase and uses a
    /// long Id, so it carries none of the audit fields or the Edit flag.
    /// </summary>
    public class ReportHistory : DevExpress.Mvvm.BindableBase
    {   
        /// <summary>
        /// Id
        /// </summary>
        public long Id
        {
            get { return GetProperty(() => Id); }
            set { SetProperty(() => Id, value); }
        }
        /// <summary>
        /// Author
        /// </summary>
        public string Author
        {
            get { return GetProperty(() => Author); }
            set { SetProperty(() => Author, value); }
        }
        /// <summary>
        /// Name report
        /// </summary>
        public string Name
        {
            get { return GetProperty(() => Name); }
            set { SetProperty(() => Name, value); }
        }
        /// <summary>
        /// Create Date
        /// </summary>
        public string CreationDate
        {
            get { return GetProperty(() => CreationDate); }
            set { SetProperty(() => CreationDate, value); }
        }
        /// <summary>
        /// Last Modification Date
        /// </summary>
        public string LastModificationDate
        {
            get { return GetProperty(() => LastModificationDate); }
            set { SetProperty(() => LastModificationDate, value); }
        }
        /// <summary>
        /// Last Modified By
        /// </summary>
        public string LastModifiedBy
        {
            get { return GetProperty(() => LastModifiedBy); }
            set { SetProperty(() => LastModifiedBy, value); }
        }
        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get { return GetProperty(() => Description); }
            set { SetProperty(() => Description, value); }
        }
        /// <summary>
        /// Version
        /// </summary>
        public string Version
        {
            get { return GetProperty(() => Version); }
            set { SetProperty(() => Version, value); }
        }
    }
}
