/*
 * Backs a small dialog in which the user enters or edits one value. Each real change to Value
 * raises PropertyChanged and then the OnParametrChange callback, so the caller can react while the
 * value is edited. OK and close set dialogResult before invoking CloseAction, so the caller can
 * read the outcome afterwards.
 */
using Weldemex.BI.Framework;
using Weldemex.BI.Helper;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Weldemex.BI.ViewModel
{
    public class GetValueViewModel : INotifyPropertyChanged
    {
        public delegate void ParametrChange(object parametr);

        internal void RaisePropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public object Value
        {
            get { return value; }
            set
            {
                // The != operator on object compares references. A boxed number set twice, e.g. 5
                // and then 5 again, therefore counts as a change both times, while setting the
                // same string instance again does not.
                if (this.value != value)
                {
                    this.value = value;
                    RaisePropertyChanged("Value");
                    OnParametrChange?.Invoke(this.value);
                }
            }
        }
        public string WindowTitle { get => windowTitle; set { if (windowTitle != value) { windowTitle = value; RaisePropertyChanged("WindowTitle"); } } }
        public string ValueName { get => valueName; set { if (valueName != value) { valueName = value; RaisePropertyChanged("ValueName"); } } }
        public ICommand CloseCommand { get; set; }
        public ICommand OkCommand { get; set; }
        public Action CloseAction { get; set; }
        
        public ParametrChange OnParametrChange { get; set; }

        /// <summary>
        /// Read by the caller after CloseAction runs; it stays false when the dialog is dismissed.
        /// </summary>
        public bool dialogResult = false;
        private object value;
        private string windowTitle;
        private string valueName;

        public GetValueViewModel()
        {
            OkCommand = new RelayCommand(new Action<object>(Ok));
            CloseCommand = new RelayCommand(new Action<object>(Close));
            WindowTitle = Main.Current.FindResource("setValue").ToString();
        }

        public GetValueViewModel(string valueToEdit)
        {
            // OnParametrChange cannot have been assigned yet, so this initial value raises no
            // callback, only PropertyChanged.
            Value = valueToEdit;
            OkCommand = new RelayCommand(new Action<object>(Ok));
            CloseCommand = new RelayCommand(new Action<object>(Close));
            WindowTitle = Main.Current.FindResource("setValue").ToString();
        }

        private void Close(object format)
        {
            dialogResult = false;
            CloseAction.Invoke();
        }

        private void Ok(object format)
        {
            dialogResult = true;
            CloseAction.Invoke();
        }
    }
}
