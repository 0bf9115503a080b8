/*
 * Abstract base for dialog view models: subclasses supply SetCommands and SetProperty, and Close
 * runs the CloseAction that the view assigns.
 */
namespace Weldemex.BI.Data.ViewModel
{
    using System;
    using System.Windows.Input;
    using Weldemex.BI.Data.Service;
    using DevExpress.Mvvm;
    using Weldemex.BI.Data.Model;

    public abstract class MyViewModelBase : ViewModelBase
    {
        protected abstract void SetCommands();

        protected abstract void SetProperty();

        public MyViewModelBase()
        {
            // SetCommands runs before any subclass constructor body, so it cannot rely on fields
            // those bodies set. CloseCommand is then overwritten here.
            SetCommands();
            CloseCommand = new DelegateCommand(() => Close());
        }

        public bool DialogResult
        {
            get => GetProperty(() => DialogResult);
            set => SetProperty(() => DialogResult, value);
        }

        public ICommand CloseCommand { get; set; }

        public Action CloseAction { get; set; }

        protected void Close()
        {
            this.CloseAction?.Invoke();
        }
    }
}
