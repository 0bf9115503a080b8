using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Weldemex.BI.Data;

namespace Weldemex.BI.Data.Migrations.MsSql
{
    [DbContext(typeof(MsSqlApplicationDbContext))]
    [Migration("20220316083009_Initial")]
    public partial class Initial : Migration
    {
        public Initial()
        {
        }
    }
}
