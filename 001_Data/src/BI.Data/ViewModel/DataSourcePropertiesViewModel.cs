/*
 * Backs the properties dialog of a data source: it shows the users linked to the source and
 * whether the source is open for editing, and lets permitted users change both. The constructor
 * loads the linked users once. Edit opens a user picker and, on confirmation, writes the new edit
 * flag and user links to the database, then reloads the source and the user list. Private and
 * Public mirror the negated and the plain Edit flag.
 */
namespace Weldemex.BI.Data.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DevExpress.Mvvm;
    using DevExpress.Mvvm.DataAnnotations;
    using Microsoft.EntityFrameworkCore;
    using Weldemex.BI.Data.Helper;
    using Weldemex.BI.Data.Model;
    using Weldemex.BI.Data.Service;
    using Weldemex.BI.Data.View;
    using Weldemex.BI.Framework;

    internal class DataSourcePropertiesViewModel : ViewModelBase
    {
        public DataSource DataSource
        {
            get => GetProperty(() => DataSource);
            set => SetProperty(() => DataSource, value);
        }

        public bool Private
        {
            get => GetProperty(() => Private);
            set => SetProperty(() => Private, value);
        }

        public bool Public
        {
            get => GetProperty(() => Public);
            set => SetProperty(() => Public, value);
        }

        public List<User> Users
        {
            get => GetProperty(() => Users);
            set => SetProperty(() => Users, value);
        }
        public Action CloseAction { get; set; }

        public DataSourcePropertiesViewModel(DataSource ds)
        {
            using (var dbContext = ApplicationDbContext.GetInstance())
            {
                // Attaching the passed entity to the new context lets its Users links be loaded
                // without re-querying the source. The links carry only ids, so user records are
                // fetched by id and sorted by display name.
                dbContext.ApplicationDataSources.Attach(ds);
                dbContext.Entry(ds).Collection(e => e.Users).Load();
                var list = ds.Users.Select(x => x.UserId).ToList();

                Users = dbContext.UserQuery.Where(x => list.Contains(x.Id)).OrderBy(u => u.DisplayName).ToList();
                Private = !ds.Edit;
                Public = ds.Edit;
                DataSource = ds;
            }
        }

        [Command]
        public void Close()
        {
            CloseAction?.Invoke();
        }

        /// <summary>
        /// Under the DevExpress command naming convention, this method serves as the can-execute
        /// check for the Edit command.
        /// </summary>
        public bool CanEdit()
        {
            return PermissionService.CanEditDataSource(DataSource);
        }

        [Command]
        public void Edit()
        {
            try
            {
                var chooseUserView = new ChooseUserView(DataSource.Users, DataSource.Edit, DataSource.AuthorId);
                var result = chooseUserView.ShowDialog();

                if (result.HasValue && result.Value)
                {
                    using (var dbContext = ApplicationDbContext.GetInstance())
                    {
                        // The source is reloaded with its links from this context so that the
                        // removals below act on tracked entities.
                        var by = dbContext.ApplicationDataSources.Include(x => x.Users).FirstOrDefault(x => x.Id == DataSource.Id);

                        if (by != null)
                        {
                            DataSource.Edit = by.Edit = chooseUserView.RbtnEdycja.IsChecked == true;
                            Private = !DataSource.Edit;
                            Public = DataSource.Edit;

                            var currentUsers = by.Users.Select(x => x.UserId).ToList();
                            // Links are diffed rather than replaced: with current users {a, b} and
                            // selection {b, c}, link a is removed, c is added and b is kept.
                            dbContext.DataSourceUsers.RemoveRange(by.Users.Where(x => !chooseUserView.SelectedUserIds.Contains(x.UserId)).ToList());
                            dbContext.DataSourceUsers.AddRange(chooseUserView.SelectedUserIds.Where(x => !currentUsers.Contains(x)).Select(x => new DataSourceUser { UserId = x, DataSourceId = by.Id }).ToList());
                            dbContext.SaveChanges();

                            DataSource = dbContext.ApplicationDataSources.Include(x => x.Users).FirstOrDefault(x => x.Id == DataSource.Id);
                            Users = dbContext.UserQuery.OrderBy(x => x.DisplayName).Where(x => chooseUserView.SelectedUserIds.Contains(x.Id)).ToList();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }
    }
}
