/*
 * Lets the user choose the format in which a notification attachment is sent. For analysis
 * attachments it also asks whether the attachment goes out as a pivot or a plain table. The
 * constructor fills the choices and preselects the attachment's current values. The OK and close
 * commands only report true or false through CloseAction, and the selections stay on the view
 * model.
 */
using DevExpress.Mvvm;
using Weldemex.BI.Data.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Weldemex.BI.ViewModel
{
    public class ChooseFormatViewModel : ViewModelBase
    {
        public FormatToSend SelectedFormat { get => GetProperty(() => SelectedFormat); set => SetProperty(() => SelectedFormat, value); }
        public AttachmentTypeAnalysis? SelectedType { get => GetProperty(() => SelectedType); set => SetProperty(() => SelectedType, value); }
        public string WindowTitle { get => GetProperty(() => WindowTitle); set => SetProperty(() => WindowTitle, value); }
        /// <summary>
        /// A plain auto-property without change notification, so it is fixed once the constructor
        /// sets it. It stays false unless the attachment is an analysis.
        /// </summary>
        public bool ShowTypeChooser { get; set; }

        public ObservableCollection<FormatToSend> FormatsCollection { get; set; }
        public Dictionary<AttachmentTypeAnalysis, string> TypesCollection { get; set; }

        public ICommand AddCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand OkCommand { get; set; }
        public Action<bool> CloseAction { get; set; }

        public ChooseFormatViewModel(NotificationAttachment attachment)
        {
            OkCommand = new RelayCommand(new Action<object>(Ok));
            CloseCommand = new RelayCommand(new Action<object>(Close));
            WindowTitle = Main.Current.FindResource("notificationChooseFormat").ToString();
            FormatsCollection = new ObservableCollection<FormatToSend>();
            // Lists every FormatToSend value in declaration order, so a new enum member appears in
            // the list without further changes.
            foreach (FormatToSend format in Enum.GetValues(typeof(FormatToSend)))
                FormatsCollection.Add(format);
            if (attachment != null)
                SelectedFormat = attachment.Format;
            if (attachment != null && attachment.Type == AttachmentType.Analysis)
            {
                ShowTypeChooser = true;
                TypesCollection = new Dictionary<AttachmentTypeAnalysis, string>();
                TypesCollection.Add(AttachmentTypeAnalysis.Pivot, "Tabela przestawna");
                TypesCollection.Add(AttachmentTypeAnalysis.Plain, "Tabela");
                SelectedType = attachment.TypeAnalysis;
                // An analysis attachment with no stored table type defaults to Pivot, so the
                // chooser never starts with nothing selected.
                if (!attachment.TypeAnalysis.HasValue)
                    SelectedType = AttachmentTypeAnalysis.Pivot;
            }
        }

        private void Close(object format)
        {
            CloseAction.Invoke(false);
        }

        private void Ok(object format)
        {
            CloseAction.Invoke(true);
        }
    }
}
