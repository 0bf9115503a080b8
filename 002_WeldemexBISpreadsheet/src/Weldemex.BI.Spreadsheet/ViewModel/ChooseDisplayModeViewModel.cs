using System;
using System.Windows;

using Weldemex.BI.Data.ViewModel;
using Weldemex.BI.Data.Model;
using DevExpress.Spreadsheet;
using Weldemex.BI.Data;
using Weldemex.BI.Framework;

namespace Weldemex.BI.Spreadsheet.ViewModel {
    internal class ChooseDisplayModeViewModel : ViewModelInternal {

        public XLObjectType XLObjectType { get => GetProperty(() => XLObjectType); set => SetProperty(() => XLObjectType, value); }



        public ChooseDisplayModeViewModel(Action<bool> close) : base(close) {

        }
    }
}
