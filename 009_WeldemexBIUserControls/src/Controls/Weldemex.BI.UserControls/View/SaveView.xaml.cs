/*
 * A modal dialog that asks for a name, pre-filled by the caller and selected when the window
 * loads. OK first rejects empty names and names containing any of !@#$%^&*(), then runs the
 * optional caller-supplied validator, whose non-empty result is shown as an error. On success it
 * stores the text in NameToSave, sets DialogResult to true and closes; the close button leaves
 * NameToSave unset.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace Weldemex.BI.UserControls.View
{
    /// <summary>
    /// Interaction logic for SaveView.xaml
    /// </summary>
    public partial class SaveView : DevExpress.Xpf.Core.DXWindow
    {
        /// <summary>
        /// Returns an error message, or null or empty to accept the name; a null validator skips
        /// this check.
        /// </summary>
        private Func<string, string> validator;

        private SaveView()
        {
            InitializeComponent();
            // Selecting and focusing after load lets typing replace the suggested name at once.
            this.Loaded += SaveView_Loaded;
        }

        public SaveView(Func<string, string> validator, string nameToSave, string title) : this()
        {
            this.validator = validator;
            this.Title = title;
            this.txtNameToSave.Text = nameToSave;
        }

        private void SaveView_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtNameToSave.SelectAll();
            this.txtNameToSave.Focus();
        }

        public string NameToSave { get; set; }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            //walidacja nazwy            
            Framework.Log.Trace("Walidacja nazwy.");
            // The empty check must come first, because Regex.Match throws on a null input.
            if (string.IsNullOrEmpty(txtNameToSave.Text) || !CheckName(txtNameToSave.Text))
            {
                Framework.Log.Trace("Podana nazwa jest nieprawidłowa.");
                ErrorInfoView.Show("Podana nazwa jest nieprawidłowa.", this);
                return;
            }
            var errorMessage = "";
            try
            {
                // With no validator the message stays null and the name is accepted.
                errorMessage = validator?.Invoke(txtNameToSave.Text);                
            }catch(Exception ex)
            {
                // Any exception from the validator rejects the name with a generic message.
                errorMessage = "Bład walidacji nazwy.";
                Framework.Log.Error(ex, errorMessage);
            }
            if (!string.IsNullOrEmpty(errorMessage))
            {
                ErrorInfoView.Show(errorMessage);
                return;
            }
            NameToSave = txtNameToSave.Text;
            Framework.Log.Trace("Podana nazwa jest nprawidłowa : " + NameToSave + ".");
            DialogResult =  true;
            Close();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        //walidacja nazwy    
        public static bool CheckName(string name)
        {
            bool NameValid = true;
            //znaki niedozwolone        
            string RegexPatern = @"(\!|\@|\#|\$|\%|\^|\&|\*|\(|\))";
            // For example, "Plan(2)" matches "(" and is rejected, while "Plan_2" passes.
            Regex regex = new Regex(RegexPatern, RegexOptions.IgnoreCase);
            Match match = regex.Match(name);
            if (match.Success)
                NameValid = false;
            return NameValid;
        }
    }
}
