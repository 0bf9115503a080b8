/*
 * Printing options for a report, held in plain fields behind properties that raise PropertyChanged
 * on every set, whether or not the value changed, so bindings can follow edits. The constructor
 * fills in defaults and the finalizer disposes the header and footer stream.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace Weldemex.BI.Data.Model
{
    [Serializable]
    /// <summary>
    /// Parameters affecting report printing
    /// </summary>
    public class PrintingSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// The field: target puts NonSerialized on the event's backing field, so handlers are not
        /// serialized with the settings and a deserialized copy starts with none.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        void RaisePropertyChanged(string prop)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
        }



        #region values
        double topMargin;
        double bottomMargin;
        double leftMargin;
        double rightMargin;
        bool isLandscape;
        System.Drawing.Printing.PaperKind paperKind;
        /// <summary>
        /// Layout of header and footer
        /// </summary>
        MemoryStream headerAndFooter;
        #endregion


        #region properties

        /// <summary>
        /// Top margin
        /// </summary>
        public double TopMargin
        {
            get { return topMargin; }
            set { topMargin = value; RaisePropertyChanged(nameof(TopMargin)); }
        }
        /// <summary>
        /// Bottom margin
        /// </summary>
        public double BottomMargin
        {
            get { return bottomMargin; }
            set { bottomMargin = value; RaisePropertyChanged(nameof(BottomMargin)); }
        }
        /// <summary>
        /// Left margin
        /// </summary>
        public double LeftMargin
        {
            get { return leftMargin; }
            set { leftMargin = value; RaisePropertyChanged(nameof(LeftMargin)); }
        }

        /// <summary>
        /// Right margin
        /// </summary>
        public double RightMargin
        {
            get { return rightMargin; }
            set { rightMargin = value; RaisePropertyChanged(nameof(RightMargin)); }
        }

        /// <summary>
        /// True selects landscape orientation; the default is portrait.
        /// </summary>
        public bool IsLandscape
        {
            get { return isLandscape; }
            set { isLandscape = value; RaisePropertyChanged(nameof(IsLandscape)); }
        }
        /// <summary>
        /// Paper size
        /// </summary>
        public System.Drawing.Printing.PaperKind PaperKind
        {
            get { return paperKind; }
            set { paperKind = value; RaisePropertyChanged(nameof(PaperKind)); }
        }

        /// <summary>
        /// Layout of header and footer
        /// </summary>
        public MemoryStream HeaderAndFooter
        {
            get { return headerAndFooter; }
            set { headerAndFooter = value; RaisePropertyChanged(nameof(HeaderAndFooter)); }
        }
        #endregion


        /// <summary>
        /// Defaults are 20 for each margin, portrait, A4 and an empty stream; each assignment
        /// raises PropertyChanged, but no handler can be attached yet during construction.
        /// </summary>
        public PrintingSettings()
        {
            HeaderAndFooter = new System.IO.MemoryStream();
            TopMargin = 20;
            BottomMargin = 20;
            LeftMargin = 20;
            RightMargin = 20;
            IsLandscape = false;
            PaperKind = System.Drawing.Printing.PaperKind.A4;

        }
        /// <summary>
        /// Disposes the stream when this object is collected, even if other code still holds it
        /// through HeaderAndFooter, so a stream read from or handed to this property should not be
        /// used after the instance is gone.
        /// </summary>
        ~PrintingSettings()
        {
            if (HeaderAndFooter != null)
                HeaderAndFooter.Dispose();
            HeaderAndFooter = null;
        }
    }
}
