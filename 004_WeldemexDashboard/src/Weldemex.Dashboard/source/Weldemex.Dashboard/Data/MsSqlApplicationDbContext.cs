/*
 * SQL Server variant of the context. Without configured options, as with the parameterless
 * constructor, it uses a fixed local connection. The base call then keeps the shared warning
 * suppression.
 */
using Microsoft.EntityFrameworkCore;

namespace Weldemex.Dashboard.Data
{
    public class MsSqlApplicationDbContext : ApplicationDbContext
    {
        public MsSqlApplicationDbContext() : base()
        {
        }

        public MsSqlApplicationDbContext(DbContextOptions<MsSqlApplicationDbContext> options) : base(options)
        {
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseSqlServer("Server=127.0.0.1;Database=ELLATRO_BI;Trusted_Connection=True;TrustServerCertificate=True");
            }
            base.OnConfiguring(optionsBuilder);
        }
    }
}
