/*
 * Undoes this SQLite schema migration by deleting every table it names and then five views,
 * leaving none of them in the database. Entity Framework Core runs Down when the database is
 * rolled back past this migration. All work happens in one method through calls on the supplied
 * MigrationBuilder, in a fixed order.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Weldemex.BI.Data.Migrations.SQLite
{
    public partial class Initial : Migration
    {
        /// <summary>
        /// Collects a list of drop operations that Entity Framework Core then runs against the
        /// database. The operations run in the order they are added here, so moving lines changes
        /// which tables still exist when each drop runs.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "AnalysisData");

            migrationBuilder.DropTable(
                name: "AnalysisTeam");

            migrationBuilder.DropTable(
                name: "AnalysisUser");

            migrationBuilder.DropTable(
                name: "CatalogElement");

            migrationBuilder.DropTable(
                name: "DataSourceArchives");

            migrationBuilder.DropTable(
                name: "DataSourceConnection");

            migrationBuilder.DropTable(
                name: "DataSourceTeam");

            migrationBuilder.DropTable(
                name: "DataSourceUsers");

            migrationBuilder.DropTable(
                name: "DispatchHistory");

            migrationBuilder.DropTable(
                name: "LogEntriesDesktop");

            migrationBuilder.DropTable(
                name: "NotificationAttachments");

            migrationBuilder.DropTable(
                name: "NotificationTargets");

            migrationBuilder.DropTable(
                name: "NotificationTeam");

            migrationBuilder.DropTable(
                name: "NotificationUser");

            migrationBuilder.DropTable(
                name: "ReportData");

            migrationBuilder.DropTable(
                name: "ReportDataSource");

            migrationBuilder.DropTable(
                name: "ReportTeam");

            migrationBuilder.DropTable(
                name: "ReportUser");

            migrationBuilder.DropTable(
                name: "SpreadheetDataSource");

            migrationBuilder.DropTable(
                name: "SpreadsheetFile");

            migrationBuilder.DropTable(
                name: "SpreadsheetTeam");

            migrationBuilder.DropTable(
                name: "SpreadsheetUser");

            migrationBuilder.DropTable(
                name: "UserMenu");

            migrationBuilder.DropTable(
                name: "UserSettings");

            // The six tables from here to the last DropTable are dropped after all the others, so
            // any table that referred to them is already gone.
            migrationBuilder.DropTable(
                name: "Analysis");

            migrationBuilder.DropTable(
                name: "Catalog");

            migrationBuilder.DropTable(
                name: "Notifications");

            migrationBuilder.DropTable(
                name: "Report");

            migrationBuilder.DropTable(
                name: "Spreadsheet");

            migrationBuilder.DropTable(
                name: "ApplicationDataSources");

            // MigrationBuilder offers no method for dropping views, so raw SQL is used. Without IF
            // EXISTS, SQLite raises an error if a view is absent, which stops the rollback there.
            migrationBuilder.Sql("DROP VIEW ApplicationConfigurationView");

            migrationBuilder.Sql("DROP VIEW TeamsView");

            migrationBuilder.Sql("DROP VIEW AspNetUsersView");

            migrationBuilder.Sql("DROP VIEW AvatarsView");

            migrationBuilder.Sql("DROP VIEW SpreadsheetFiles");
        }
    }
}
