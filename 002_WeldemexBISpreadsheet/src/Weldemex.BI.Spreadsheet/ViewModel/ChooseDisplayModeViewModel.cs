using System;
using System.Windows;

using Weldemex.BI.Data.ViewModel;
using Weldemex.BI.Data.Model;
using DevExpress.Spreadsheet;
using Weldemex.BI.Data;
using Weldemex.BI.Framework;
using Weldemex.BI.Spreadsheet.Converter;

namespace Weldemex.BI.Spreadsheet.ViewModel {
    internal class ChooseDisplayModeViewModel : ViewModelInternal {

        public XLObjectType XLObjectType { get => GetProperty(() => XLObjectType); set => SetProperty(() => XLObjectType, value); }



        /// <summary>
        /// close is handed straight to the base class; this class keeps no reference of its own.
        /// </summary>
        public ChooseDisplayModeViewModel(Action<bool> close) : base(close) {

        }

        /// <summary>
        /// Ustawia typ obiektu według znacznika (Tag) pozycji wybranej na liście lbwd: opisu lub nazwy XLObjectType.
        /// </summary>
        public void SelectObject(string tag) {
            // A null or empty tag leaves the current XLObjectType as it is rather than being
            // looked up.
            if (!string.IsNullOrEmpty(tag))
                XLObjectType = (XLObjectType)EnumEx.GetValueFromDescription(tag, typeof(XLObjectType));
        }
    }
}
