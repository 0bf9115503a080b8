/*
 * Base for dialog view models: stores a boolean result in a notifying property, then passes it to
 * an optional close callback from the owner.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using Weldemex.BI.Data;
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls;
using System;
using System.Linq.Expressions;

namespace Weldemex.BI.Spreadsheet.ViewModel
{
    public abstract class ViewModelInternal : ViewModelBase
    {
        public bool DialogResult { get { return GetProperty(() => DialogResult); } set { SetProperty(() => DialogResult, value); } }
        private Action<bool> close;

        public ViewModelInternal()
        {
        }

        public ViewModelInternal(Action<bool> close)
        {
            this.close = close;
        }

        [Command]
        public void Close()
        {
            DialogResult = false;
            // The result is stored before the callback runs, so the callback sees the final value;
            // with no callback, only the property changes.
            close?.Invoke(DialogResult);
        }
        protected void Close(bool dialogResult)
        {
            DialogResult = dialogResult;
            close?.Invoke(DialogResult);
        }
    }
}
