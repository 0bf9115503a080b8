using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Weldemex.BI.Data.Migrations.SQLite
{
    public partial class Initial : Migration
    {
    }
}
