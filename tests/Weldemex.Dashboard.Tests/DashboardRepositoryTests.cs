using Microsoft.EntityFrameworkCore;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Repository;
using Xunit;

namespace Weldemex.Dashboard.Tests
{
    public class DashboardRepositoryTests
    {
        [Fact]
        public async Task SavedDashboardIsRenamedOnADatabaseMadeByTheMigrations()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            var options = new DbContextOptionsBuilder<SQLiteApplicationDbContext>().UseSqlite("Data Source=" + file).Options;
            using var context = new SQLiteApplicationDbContext(options);
            context.Database.Migrate();
            var author = new AppUser { UserName = "jan", DisplayName = "Jan" };
            context.Users.Add(author);
            context.SaveChanges();
            var repository = new DashboardRepository(context);

            repository.Save(new Data.Models.Dashboard { DashboardId = "d1", Name = "Sprzedaż", Data = new byte[] { 1 } }, author);

            Assert.True(await repository.ChangeName("d1", "Sprzedaż 2024"));
            Assert.False(await repository.ChangeName("d1", "Sprzedaż 2024"));
            var saved = await repository.GetDashboardWithUsersAndTeams("d1");
            Assert.Equal(("Sprzedaż 2024", "Jan"), (saved.Name, saved.Author.DisplayName));
        }
    }
}
