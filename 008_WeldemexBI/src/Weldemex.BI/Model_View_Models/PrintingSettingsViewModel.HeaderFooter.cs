using Weldemex.BI.Framework.Helpers;
using Weldemex.BI.Data.Model;
using System;

namespace Weldemex.BI.ViewModel
{
    public partial class PrintingSettingsViewModel
    {
        /// <summary> Wstawia [Użytkownik] do pola nagłówka lub stopki o numerze z parametru polecenia (0-5, jak HeaderFooter.header). </summary>
        private void AddUser(object obj)
        {
            HeaderFooter.header[Convert.ToInt32(obj)] += EnumHelper<HFElements>.GetDisplayValue(HFElements.User);
            RaisePropertyChanged("HeaderFooter");
        }
    }
}
