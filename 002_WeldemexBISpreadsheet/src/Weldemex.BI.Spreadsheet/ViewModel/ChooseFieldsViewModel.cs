/*
 * Declares a view model that adds no properties or behavior of its own to ViewModelInternal.
 */
using System.Windows;

using Weldemex.BI.Data.ViewModel;
using Weldemex.BI.Data.Model;
using DevExpress.Spreadsheet;
using Weldemex.BI.Data;
using Weldemex.BI.Framework;

namespace Weldemex.BI.Spreadsheet.ViewModel {
    internal class ChooseFieldsViewModel : ViewModelInternal {

        /// <summary>
        /// Unlike ChooseDisplayModeViewModel, this takes no close callback and implicitly calls the
        /// base's parameterless constructor.
        /// </summary>
        public ChooseFieldsViewModel() {

        }
    }
}
