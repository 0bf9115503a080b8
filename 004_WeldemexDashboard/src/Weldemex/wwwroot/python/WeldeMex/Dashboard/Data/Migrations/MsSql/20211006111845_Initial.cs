using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Weldemex.Dashboard.Data;


#nullable disable

namespace Weldemex.Dashboard.Data.Migrations.MsSql
{
    [DbContext(typeof(MsSqlApplicationDbContext))]
    [Migration("20211006111845_Initial")]
    public partial class Initial : Migration
    {
    }
}
