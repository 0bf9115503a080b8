using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
using Weldemex.Dashboard.Data.SQLite;

namespace Weldemex.Dashboard.Data.Migrations.SQLite
{
    public partial class Initial : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
    }
}
