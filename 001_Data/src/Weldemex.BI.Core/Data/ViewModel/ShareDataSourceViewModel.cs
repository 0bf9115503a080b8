/*
 * Lets a user choose which users and teams a data source is shared with. The constructor loads
 * every user and team into observable collections. It then sets Preview on those already linked to
 * the data source and drops the author from the user list. Save rebuilds the data source's user
 * and team links from the items whose Preview is set, using a fresh context, and calls the close
 * callback only when that succeeds. Close calls the callback without saving.
 */
namespace Weldemex.BI.Data.ViewModel
{
    #region

    using DevExpress.Mvvm;
    using DevExpress.Mvvm.DataAnnotations;

    using Microsoft.EntityFrameworkCore;

    using Weldemex.BI.Data.Model;
    using Weldemex.BI.Framework;

    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Weldemex.BI.UserControls;

    #endregion

    public class ShareDataSourceViewModel : ViewModelBase
    {
        /// <summary>
        /// Supplied by the caller and invoked after a successful save or on Close; it may be null
        /// because both calls use the null-conditional operator.
        /// </summary>
        private Action close;

        /// <summary>
        /// Captured once at construction; both loading and saving look up the data source by this
        /// Id.
        /// </summary>
        private int documentId;

        public ObservableCollection<TeamShareDocument> Teams
        {
            get => GetProperty(() => Teams);
            set => SetProperty(() => Teams, value);
        }

        public ObservableCollection<UserShareDocument> Users
        {
            get => GetProperty(() => Users);
            set => SetProperty(() => Users, value);
        }

        /// <summary>
        /// Loading runs synchronously here. If no data source has this Id, SetSelectionAnalysis
        /// throws and construction fails.
        /// </summary>
        public ShareDataSourceViewModel(DataSource ds, Action close)
        {
            this.close = close;
            this.documentId = ds.Id;
            LoadData(this.documentId);
        }

        [Command]
        public void Save()
        {
            // When saving returns false, for example because the data source no longer exists or
            // an exception was logged, the dialog stays open.
            if (this.SaveChanges())
                this.close?.Invoke();
        }

        private bool SaveChanges()
        {
            try
            {
                return this.Save(documentId);
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }

            return false;
        }

        private bool Save(int documentId)
        {
            try
            {
                // A new context per save, disposed at the end of the block, so no tracked entity
                // outlives this call.
                using (var context = ApplicationDbContext.GetInstance())
                {
                    // The Includes load the stored link rows, so the Clear calls below act on the
                    // existing links.
                    DataSource analysis = context.ApplicationDataSources
                                                 .Include(x => x.Users)
                                                 .Include(x => x.Teams)
                                                 .FirstOrDefault(x => x.Id == documentId);

                    if (analysis == null)
                        return false;


                    // Links are replaced, not merged. Stored users {1,2} with checked users {2,3}
                    // become {2,3} after saving, so unchecking an item removes its link.
                    analysis.Teams.Clear();
                    foreach (TeamShareDocument team in this.Teams.Where(x => x.Preview))
                    {
                        analysis.Teams.Add(
                            new DataSourceTeam
                            {
                                TeamId = team.Id
                            });
                    }

                    analysis.Users.Clear();
                    foreach (UserShareDocument user in this.Users.Where(x => x.Preview))
                    {
                        analysis.Users.Add(
                            new DataSourceUser
                            {
                                UserId = user.Id
                            });
                    }

                    // A single SaveChanges commits the removals and additions together.
                    context.SaveChanges();

                    return true;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as false rather than rethrown, so no error dialog
                // is shown for them and the dialog stays open.
                Log.Error(ex);
            }

            return false;
        }

        [Command]
        public void Close()
        {
            this.close?.Invoke();
        }

        private void LoadData(int documentId)
        {
            // The lists hold every row from UserQuery and Teams, each with Preview unset.
            using (var context = ApplicationDbContext.GetInstance())
            {
                Users = new ObservableCollection<UserShareDocument>(context.UserQuery
                                                                            .Select(
                                                                                 x =>
                                                                                     new UserShareDocument
                                                                                     {
                                                                                         Name = x.DisplayName,
                                                                                         Id = x.Id,
                                                                                     }));

                Teams = new ObservableCollection<TeamShareDocument>(context.Teams
                                                                            .Select(
                                                                                 x =>
                                                                                     new TeamShareDocument
                                                                                     {
                                                                                         Name = x.Name,
                                                                                         Id = x.Id,
                                                                                     }));

                // This must run after both collections are filled, because it marks items in them
                // by Id.
                this.SetSelectionAnalysis(documentId, context);
            }
        }

        private void SetSelectionAnalysis(int documentId, ApplicationDbContext context)
        {
            DataSource analysis = context.ApplicationDataSources
                                         .Include(x => x.Users)
                                         .Include(x => x.Teams)
                                         .FirstOrDefault(x => x.Id == documentId);

            if (analysis == null)
                throw new SmException("Nie odnaleziono analizy.");

            // The author is removed from the list. As a result, Save never writes a user link for
            // the author, and an existing author link is dropped on the next save.
            UserShareDocument author = Users.FirstOrDefault(x => x.Id == analysis.AuthorId);

            if (author != null)
                Users.Remove(author);

            foreach (DataSourceUser analysisUsers in analysis.Users)
            {
                // A stored link whose user is not in the list, such as the author, is not marked
                // here and is therefore removed on the next save.
                UserShareDocument user = Users.FirstOrDefault(x => x.Id == analysisUsers.UserId);

                if (user != null)
                {
                    user.Preview = true;
                }
            }

            foreach (var analysisTeams in analysis.Teams)
            {
                // Teams follow the same rule: a stored team link with no matching item in Teams is
                // not marked and disappears when the dialog is saved.
                TeamShareDocument team = Teams.FirstOrDefault(x => x.Id == analysisTeams.TeamId);

                if (team != null)
                {
                    team.Preview = true;
                }
            }
        }
    }
}
