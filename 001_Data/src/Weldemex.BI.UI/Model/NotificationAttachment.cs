/*
 * Describes a file attached to a notification: the owning notification, the linked document, its
 * type, an optional analysis subtype and the send format. It also offers display helpers that are
 * not stored. EscapedName replaces both kinds of slash with underscores. Icon loads one bitmap per
 * AttachmentType on first request and keeps it in a static dictionary shared by every instance.
 */
using DevExpress.Mvvm;
using Weldemex.BI.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Text;
using System.Windows.Media.Imaging;

namespace Weldemex.BI.Data.Model
{
    public class NotificationAttachment : BindableBase
    {
        [Key]
        public int Id
        {
            get { return GetValue<int>(); }
            set { SetValue(value); }
        }
        public int NotificationId
        {
            get { return GetValue<int>();  }
            set { SetValue(value); }
        }
        public int DocumentId
        {
            get { return GetValue<int>();  }
            set { SetValue(value); }
        }
        [NotMapped]
        public string Name
        {
            get { return GetValue<string>();}
            set { SetValue(value); }
        }
        public AttachmentType Type
        {
            get { return GetValue<AttachmentType>(); }
            set { SetValue(value); }
        }
        public AttachmentTypeAnalysis? TypeAnalysis
        {
            get { return GetValue<AttachmentTypeAnalysis?>(); }
            set { SetValue(value); }
        }
        public FormatToSend Format
        {
            get { return GetValue<FormatToSend>(); }
            set { SetValue(value); }
        }

        [NotMapped]
        public string EscapedName
        {
            get
            {
                // A null Name yields an empty string. Example: "a/b\c" becomes "a_b_c".
                var builder = new StringBuilder(Name);
                builder.Replace('/', '_');
                builder.Replace('\\', '_');
                return builder.ToString();
            }
        }

        [NotMapped]
        private static readonly Dictionary<AttachmentType, BitmapImage> StaticIcons = new Dictionary<AttachmentType, BitmapImage>();
        [NotMapped]
        public object Icon
        {
            get
            {
                // The first request for a type loads its icon; later requests reuse that same
                // BitmapImage.
                if (!StaticIcons.ContainsKey(Type))
                {
                    StaticIcons.Add(Type, FetchIcon(Type));
                }
                return StaticIcons[Type];
            }
        }

        /// <summary>
        /// Loads the icon from a pack URI into another assembly's resources. Only Analysis, Report
        /// and Sheet set a source; for any other type EndInit runs without one and throws.
        /// </summary>
        internal static BitmapImage FetchIcon(AttachmentType type)
        {
            var image = new BitmapImage();
            image.BeginInit();
            switch (type)
            {
                case AttachmentType.Analysis:
                    image.UriSource = new Uri("pack://application:,,,/Weldemex.BI.UserControls;component/Icons/Analizy_32.png", UriKind.Absolute);
                    break;
                case AttachmentType.Report:
                    image.UriSource = new Uri("pack://application:,,,/Weldemex.BI.UserControls;component/Icons/raporty_64.png", UriKind.Absolute);
                    break;
                case AttachmentType.Sheet:
                    image.UriSource = new Uri("pack://application:,,,/Weldemex.BI.UserControls;component/Icons/arkusze_32.png", UriKind.Absolute);
                    break;
            }
            image.EndInit();

            return image;
        }
    }
}
