/*
 * Entity Framework context that reuses ApplicationDbContext's model on SQLite. When options are
 * passed through the second constructor, IsConfigured is true and they take precedence. When
 * nothing is configured, OnConfiguring falls back to a fixed SQLite file path.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.Configuration;
using Weldemex.Dashboard.Data.Models;

namespace Weldemex.Dashboard.Data
{
    public class SQLiteApplicationDbContext : ApplicationDbContext
    {
        public SQLiteApplicationDbContext() : base()
        {
        }

        public SQLiteApplicationDbContext(DbContextOptions<SQLiteApplicationDbContext> options) : base(options)
        {
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseSqlite("Data Source=M:\\BI\\Bazy_Danych\\Demo\\dane_demo.db");
            }
            // Runs in both cases, so any configuration in the parent class still applies.
            base.OnConfiguring(optionsBuilder);
        }
    }
}
