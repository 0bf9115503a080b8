/*
 * Window for sharing a document identified by type and id. Its ShareViewModel receives Close so it
 * can dismiss the window itself.
 */
using DevExpress.Xpf.Core;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.Data.View
{
    public partial class ShareView : DXWindow
    {
        public ShareView(DocumentType documentType, int documentId)
        {
            InitializeComponent();
            DataContext = new ShareViewModel(documentType, documentId, Close);
        }
    }
}
