/*
 * Yes/no modal question. Show returns the dialog result, which is true only from the Yes button.
 * The owner defaults to OwnerWindow.Current.
 */
using DevExpress.Xpf.Core;
using System.Windows;
using Weldemex.BI.Framework;

namespace Weldemex.BI.UserControls
{
    /// <summary>
    /// Pytanie do użytkownika: DialogResult true (Tak) lub false (Nie).
    /// </summary>
    public partial class QuestionView : DXWindow
    {
        public QuestionView(string question) : this(question, null)
        {
        }

        public QuestionView(string question, Window owner)
        {
            InitializeComponent();
            txtQuestion.Text = question;
            Owner = owner ?? OwnerWindow.Current;
        }

        public static bool? Show(string question) => new QuestionView(question).ShowDialog();

        public static bool? Show(string question, string yes, string no)
        {
            var view = new QuestionView(question);
            // Only the captions change; true still means the first button and false the second.
            view.btnYes.Content = yes;
            view.btnNo.Content = no;
            return view.ShowDialog();
        }

        /// <summary>
        /// Yes is the only button handled here. Setting DialogResult on a modal window also closes
        /// it.
        /// </summary>
        private void BtnYes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
