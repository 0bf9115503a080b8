/*
 * Shows a dialog that lists every user except the author and pre-ticks those already in the passed
 * collection. On OK it returns the ticked users' ids in SelectedUserIds and sets DialogResult to
 * true. The window is its own DataContext, so the XAML binds straight to Users.
 */
using DevExpress.Xpf.Core;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.ViewModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.Data.View
{
    /// <summary>
    /// Interaction logic for ChooseUserView.xaml
    /// </summary>
    public partial class ChooseUserView : DXWindow
    {
        /// <summary>
        /// Holds a List of the private User class; BtnOk_Click casts it back to that type, so it
        /// must keep holding one.
        /// </summary>
        public object Users { get; set; }
        public List<string> SelectedUserIds { get; set; }
        public ChooseUserView(ICollection<DataSourceUser> users, bool edit, string authorId)
        {
            InitializeComponent();
            if (edit)
                RbtnEdycja.IsChecked = true;
            else
                RbtnPodglad.IsChecked = true;
            if (users == null)
                users = new List<DataSourceUser>();
            using (var db = ApplicationDbContext.GetInstance())
            {
                // ToList runs the query before the context is disposed. Example: passed users u2,
                // database users u1, u2 and u3, author u3: the rows are u1 and u2, and only u2
                // gets IsSet.
                var usersQuery = db.UserQuery.Where(x=>x.Id!= authorId).OrderBy(x => x.DisplayName).Select(x => new User { Name = x.DisplayName, UserId = x.Id }).ToList();
                foreach (var item in usersQuery)
                {
                    var us = users.FirstOrDefault(x => x.UserId == item.UserId);
                    if (us != null)
                    {
                        item.IsSet = true;
                    }
                }
                Users = usersQuery;
            }
            DataContext = this;
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            SelectedUserIds = ((Users as List<User>).Where(x => x.IsSet).Select(x => x.UserId)).ToList();
            DialogResult = true;
            Close();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves SelectedUserIds null and DialogResult unset.
            Close();
        }
        private class User
        {
            public string UserId { get; set; }
            public string Name { get; set; }
            public bool IsSet { get; set; }
        }
    }
}
