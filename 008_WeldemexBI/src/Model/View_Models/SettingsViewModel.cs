/*
 * Backs a settings window with three commands, each built in the constructor from a RelayCommand
 * wrapper. The close command hands control back to whoever opened the window through CloseAction.
 */
using Microsoft.Win32;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Framework;
using Weldemex.BI.Helper;
using Weldemex.BI.UserControls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Weldemex.BI.ViewModel
{
    class SettingsViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Raises PropertyChanged for the named property only when at least one handler is
        /// attached.
        /// </summary>
        internal void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand CloseCommand { get; set; }
        public ICommand OpenConnectionSettingsCommand { get; set; }
        public ICommand OpenVisualSettingsCommand { get; set; }

        /// <summary>
        /// Assigned by the window owner. Close invokes it without a null check, so running
        /// CloseCommand before it is set throws NullReferenceException.
        /// </summary>
        public Action CloseAction { get; set; }

     
        private void Close(object settings)
        {
            CloseAction.Invoke();
        }

        private void OpenConnectionSettings(object settings)
        {
          
        }

        private void OpenVisualSettings(object settings)
        {
            ErrorInfoView.Show("Nie zaimplementowano.");
        }

        public SettingsViewModel()
        {
            OpenConnectionSettingsCommand = new RelayCommand(new Action<object>(OpenConnectionSettings));
            OpenVisualSettingsCommand = new RelayCommand(new Action<object>(OpenVisualSettings));
            CloseCommand = new RelayCommand(new Action<object>(Close));
        }
    }
}
