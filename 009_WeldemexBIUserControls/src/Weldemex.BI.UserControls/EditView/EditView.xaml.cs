/*
 * Modal comment editor: the constructor preloads the text box. OK copies its content into text and
 * closes with DialogResult true, while BtnAnuluj closes with false and leaves text null.
 */
using DevExpress.Xpf.Core;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.UserControls
{
    public partial class EditView : DXWindow
    {
        public string text { get; private set; }
        public EditView(string comment)
        {
            InitializeComponent();

            // A null or empty comment leaves the text box at its XAML default.
            if(comment != null)
            {
                if (!string.IsNullOrEmpty(comment))
                {
                    textBoxComment.Text = comment;
                }
            }            

            textBoxComment.Focus();
        }      

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            text = textBoxComment.Text;
            this.DialogResult = true;
            this.Close();
        }

        private void BtnAnuluj_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
