/*
 * Defines a bindable filter entry with a display text, an Id, a Parent id, an expanded flag and a
 * nullable check state. Each property setter stores its value and then raises PropertyChanged
 * under the property's own name, so bound views refresh.
 */
using System;
using System.ComponentModel;

using DevExpress.Xpf.PivotGrid;

namespace Weldemex.BI.Adhoc.Model {
    [Serializable]
    public class FilterValue : INotifyPropertyChanged {
        string displayValue;
        long id;
        long parent;
        bool isExpanded;
        /// <summary>
        /// Nullable, so the check state has three values: true, false and null.
        /// </summary>
        bool? isChecked;

        /// <summary>
        /// Internal, so other types in the assembly can raise notifications without changing a
        /// value; does nothing when no handler is attached.
        /// </summary>
        internal void RaisePropertyChanged(string property) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string DisplayValue {
            get { return displayValue; }
            // Raises the notification on every assignment, even when the new value equals the old
            // one.
            set {
                displayValue = value;
                RaisePropertyChanged("DisplayValue");
            }
        }

        public long Id {
            get { return id; }
            set {
                id = value;
                RaisePropertyChanged("Id");
            }
        }

        public long Parent {
            get { return parent; }
            set {
                parent = value;
                RaisePropertyChanged("Parent");
            }
        }

        public bool IsExpanded {
            get { return isExpanded; }
            set {
                isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        public bool? IsChecked {
            get { return isChecked; }
            set {
                isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }
    }
}
