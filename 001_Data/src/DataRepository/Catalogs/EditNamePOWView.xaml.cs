/*
 * Dialog window that edits a text value held by a presenter built around the passed object. OK
 * checks the text box and sends it, with the presenter's current opis, to UpdateGroup, then closes
 * with DialogResult true; Cancel closes with false. The Show* helpers wrap message and question
 * dialogs.
 */
using DevExpress.Xpf.Core;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.UserControls;
using System.Windows;

namespace Weldemex.BI.Data.View
{
    public partial class EditNamePOWView : DXWindow
    {
        public readonly EditNamePOWPresenter presenter;

        public EditNamePOWView(object pPOW)
        {
            InitializeComponent();
            Title = "Edytuj katalog";
            presenter = new EditNamePOWPresenter(pPOW);
            // The presenter must exist before this line, because the text box is filled from its
            // nazwa.
            textBoxNazwa.Text = presenter.nazwa;
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // Empty or whitespace-only input leaves the window open, so the user can correct it.
            if (string.IsNullOrWhiteSpace(textBoxNazwa.Text))
            {
                InfoView.Show("Podaj nazwę katalogu.");
            }
            else
            {
                // The presenter's opis is passed back as-is, so only the text box supplies a new
                // value.
                presenter.UpdateGroup(textBoxNazwa.Text, presenter.opis);
                DialogResult = true;
                Close();
            }
        }

        private void BtnAnuluj_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        public void ShowError(string error)
        {
            ErrorInfoView.Show(error);
        }

        public void ShowInfo(string info)
        {
            InfoView.Show(info, this);
        }

        public bool ShowQuestion(string question)
        {
            var qview = new QuestionView(question)
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            qview.ShowDialog();

            // DialogResult is a nullable bool, so a question window closed without setting it
            // counts as false.
            return qview.DialogResult == true ? true : false;
        }
    }
}
