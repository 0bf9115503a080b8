/*
 * Edits the printing settings and the printed header and footer. Settings come from
 * PrintingConfiguration at construction and are saved back by the OK command. The header and
 * footer live inside the settings as a BinaryFormatter stream: Footer decodes it into HeaderFooter
 * and opens the editing dialog on this same view model, and SaveHeaderFooter encodes it again
 * afterwards. Decoding goes through HeaderFooterBinder, which admits only a fixed set of types.
 */
using Microsoft.Win32;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Framework;
using Weldemex.BI.Helper;
using Weldemex.BI.UserControls;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Service;
using Weldemex.BI.View;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Weldemex.BI.ViewModel
{
    public partial class PrintingSettingsViewModel : INotifyPropertyChanged
    {

        internal void RaisePropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public ICommand OkCommand { get; set; }
        public ICommand FooterCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public ICommand CloseHFCommand { get; set; }
        public ICommand AddUserCommand { get; set; }
        public ICommand AddDateCommand { get; set; }
        public ICommand AddImageCommand { get; set; }
        public ICommand AddTitleCommand { get; set; }
        public ICommand SaveHeaderFooterCommand { get; set; }
        public Action CloseAction { get; set; }
        public Action CloseHFAction { get; set; }

        private PrintingSettings settings;
        public PrintingSettings Settings
        {
            get { return settings; }
            set
            {
                settings = value;
                RaisePropertyChanged("Settings");
            }
        }
        private HeaderFooter headerFooter;
        public HeaderFooter HeaderFooter
        {
            get { return headerFooter; }
            set
            {
                headerFooter = value;
                RaisePropertyChanged("HeaderFooter");
            }
        }

        public BitmapImage img { get; set; }

        public PrintingSettingsViewModel()
        {
            try
            {
                // Commands are created first, so they exist even when loading the stored settings
                // throws. A missing stored configuration falls back to default settings.
                SetCommands();
                settings = PrintingConfiguration.LoadPrintingSettings();
                if (settings == null)
                {
                    settings = new PrintingSettings();
                }
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }

        private void SetCommands()
        {
            CloseCommand = new RelayCommand(new Action<object>(Close));
            OkCommand = new RelayCommand(new Action<object>(Ok));
            FooterCommand = new RelayCommand(new Action<object>(Footer));
            AddUserCommand = new RelayCommand(new Action<object>(AddUser));
            SaveHeaderFooterCommand = new RelayCommand(new Action<object>(SaveHeaderFooter));
            CloseHFCommand = new RelayCommand(new Action<object>(CloseHF));
        }

        private void CloseHF(object obj)
        {
            CloseHFAction.Invoke();
        }

        private void Footer(object obj)
        {
            try
            {
                // An empty or absent stream keeps the current HeaderFooter; the check below
                // creates a fresh one only when none exists yet.
                if (settings.HeaderAndFooter != null && settings.HeaderAndFooter.Length > 0)
                {
                    // Rewinds because SaveHeaderFooter leaves the position at the end after
                    // writing, and reading from there would find no data.
                    settings.HeaderAndFooter.Seek(0, System.IO.SeekOrigin.Begin);
                    BinaryFormatter bF = new BinaryFormatter();
                    bF.Binder = new HeaderFooterBinder();
                    HeaderFooter = (HeaderFooter)bF.Deserialize(settings.HeaderAndFooter);
                }
                if (HeaderFooter == null)
                    HeaderFooter = new HeaderFooter();
                // The dialog shares this view model, so its edits change HeaderFooter directly and
                // its save and close commands run here.
                PrintHeaderFooterView printHeaderFooterView = new PrintHeaderFooterView(this);
                printHeaderFooterView.ShowDialog();
            }
            catch (Exception ex)
            {
                // A stream that fails to decode, including one containing a rejected type, is only
                // logged, and the dialog does not open.
                Log.Error(ex);
            }      
        }

        private void Ok(object obj)
        {
            try
            {
                // Settings are saved before closing; if saving throws, the error is logged and the
                // window stays open.
                PrintingConfiguration.SavePrintingSettings(Settings);
                CloseAction?.Invoke();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

        }

        private void Close(object obj)
        {
        }

        private void SaveHeaderFooter(object obj)
        {
            try
            {
                // A new stream replaces the previous one instead of being overwritten in place, so
                // no bytes from a longer earlier encoding remain.
                settings.HeaderAndFooter = new MemoryStream();
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(settings.HeaderAndFooter, HeaderFooter);
                CloseHFAction.Invoke();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
        /// <summary>
        /// Stores or replaces the picture bytes under the key. HeaderFooter must already exist,
        /// which Footer ensures before the dialog opens.
        /// </summary>
        public void AddPicture(string key, byte[] value)
        {
            if (HeaderFooter.pictures.Keys.Contains(key))
                HeaderFooter.pictures[key] = value;
            else
                HeaderFooter.pictures.Add(key, value);
        }

        /// <summary>
        /// Restricts deserialization to known types. Any type it cannot resolve or does not allow
        /// aborts Deserialize with a SerializationException.
        /// </summary>
        private sealed class HeaderFooterBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("Unexpected type: " + typeName);
                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // Types from the assembly that defines HeaderFooter are accepted outright. Every
                // other type must come from the core library, so a collection type from another
                // assembly fails here before the generic check is reached.
                if (type.Assembly == typeof(HeaderFooter).Assembly)
                    return true;
                if (type.Assembly != typeof(object).Assembly)
                    return false;
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(DateTimeOffset))
                    return true;
                // A generic type passes only if each of its type arguments passes too. For
                // example, Dictionary<string, byte[]> passes because string is listed and byte[]
                // recurses to the primitive byte.
                if (type.IsGenericType && (type.Namespace == "System.Collections.Generic" || type.GetGenericTypeDefinition() == typeof(Nullable<>)))
                    return type.GetGenericArguments().All(IsAllowed);
                return false;
            }
        }
    }
}
