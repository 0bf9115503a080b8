/*
 * Holds one pivot field for WPF binding. It carries display and field names, a tree position
 * through Id, Parent and children, an icon, and a filter made of optional begin and end bounds,
 * zero hiding and a top-value limit. Each setter raises PropertyChanged so bound controls refresh,
 * and FilterDisplayName turns the filter state into a caption. The copy constructor takes most
 * settings from another field. Binary serialization skips the image, children, summary display
 * type and event subscribers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.Xpf.PivotGrid;
using Weldemex.BI.Framework;

namespace Weldemex.BI.Data.Model
{
    [Serializable]
    public class CustomPivotField : INotifyPropertyChanged
    {
        public CustomPivotField()
        {
        }

        /// <summary>
        /// Copies values one by one, so the copy starts with the same settings as the source. The
        /// children list is assigned by reference, so both instances share a single list.
        /// </summary>
        public CustomPivotField(CustomPivotField source)
        {
            DisplayName = source.DisplayName;
            FieldName = source.FieldName;
            Id = source.Id;
            Image = source.Image;
            IsExpanded = source.IsExpanded;
            Parent = source.Parent;
            children = source.children;
            ZeroHide = source.ZeroHide;
            EndValue = source.EndValue;
            BeginValue = source.BeginValue;
            TopValueCount = source.TopValueCount;
            FieldSummaryDisplayType = source.FieldSummaryDisplayType;
        }

        public bool SpecificLevel { get; set; }
        public string RowFileName { get; set; }
        public string ColumnFileName { get; set; }

        /// <summary>
        /// Because this field is NonSerialized, it comes back as the enum's default value after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        public FieldSummaryDisplayType FieldSummaryDisplayType;
        private bool zeroHide;
        public bool ZeroHide { get { return zeroHide; } set { zeroHide = value; RaisePropertyChanged("ZeroHide"); } }

        private string beginValue;
        public string BeginValue
        {
            get { return beginValue; }
            set
            {
                beginValue = value;
                RaisePropertyChanged("BeginValue");
            }
        }

        private string endValue;
        public string EndValue
        {
            get { return endValue; }
            set
            {
                endValue = value;
                RaisePropertyChanged("EndValue");
            }
        }
        /// <summary>
        /// Checks for subscribers first, because invoking a null event delegate throws
        /// NullReferenceException.
        /// </summary>
        internal void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        /// <summary>
        /// The field: target puts the attribute on the generated delegate field. This keeps
        /// subscribers, often view objects, out of the serialized graph.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nazwa wyświetlana z informacją o warunkach filtrowania
        /// </summary>
        public string FilterDisplayName
        {
            get
            {
                // Bounds and zero hiding take precedence. TopValueCount appears only when both
                // bounds are null, ZeroHide is false and the count is above zero. For example,
                // DisplayName "Sales" with TopValueCount 10 gives "Sales (ograniczono do 10)".
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append(DisplayName);
                if (beginValue != null || endValue != null || this.ZeroHide)
                {
                    sb.Append(" (");
                    if (beginValue != null)
                        sb.Append(" od " + string.Format("{0:#,0.00}", double.Parse(beginValue.Replace(".",",")) ) + "");
                    if (endValue != null)
                        sb.Append(" do " + string.Format("{0:#,0.00}", double.Parse(endValue.Replace(".", ","))) + "");
                    if (this.ZeroHide)
                        sb.Append(" Ukryj zera");
                    sb.Append(" )");
                }
                else if (TopValueCount > 0)
                {
                    sb.Append(" (ograniczono do ");
                    sb.Append(TopValueCount);
                    sb.Append(")");
                }
                return sb.ToString();
            }
        }
        private int topValueCount;
        public int TopValueCount
        {
            get { return topValueCount; }
            set
            {
                topValueCount = value;
                RaisePropertyChanged("TopValueCount");
                // The caption depends on this count, so FilterDisplayName is announced too and
                // bindings recompute it.
                RaisePropertyChanged("FilterDisplayName");
            }
        }

        private string displayName;
        public string DisplayName
        {
            get
            {
                return displayName;
            }

            set
            {
                displayName = value;
                RaisePropertyChanged("DisplayName");
                // FilterDisplayName starts with the display name, so its change is announced
                // alongside.
                RaisePropertyChanged("FilterDisplayName");
            }
        }

        private string fieldName;
        public string FieldName { get { return fieldName; } set { fieldName = value; RaisePropertyChanged("FieldName"); } }

        private int id;
        public int Id { get { return id; } set { id = value; this.RaisePropertyChanged("Id"); } }

        private int parent;
        public int Parent { get { return parent; } set { parent = value; this.RaisePropertyChanged("Parent"); } }

        [NonSerialized]
        private BitmapImage image;
        public BitmapImage Image { get { return image; } set { image = value; RaisePropertyChanged("Image"); } }

        private bool isExpanded;
        public bool IsExpanded { get { return isExpanded; } set { isExpanded = value; RaisePropertyChanged("IsExpanded"); } }

        /// <summary>
        /// Null unless assigned, and null again after deserialization, because it is excluded from
        /// serialization.
        /// </summary>
        [NonSerialized]
        public List<CustomPivotField> children;

        /// <summary>
        /// Gives DeepSkyBlue for a global field and DimGray otherwise, for binding as a colour.
        /// </summary>
        public Brush GlobalFilter
        {
            get
            {
                if (this.IsGlobal)
                    return Brushes.DeepSkyBlue;
                else
                    return Brushes.DimGray;
            }
        }
        private bool isGlobal;
        public bool IsGlobal { get { return isGlobal; } set { isGlobal = value; } }

        /// <summary>
        /// Returning DisplayName lets lists and combo boxes without a template show the field's
        /// caption.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }
    }
}
