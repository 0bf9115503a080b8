/*
 * Creates four join tables in the SQLite schema that record which teams and which users a report
 * or a spreadsheet is shared with. Each table pairs an integer team or user id with an item id
 * under a composite primary key. Only the item column gets a foreign key here, pointing at the Id
 * of Report or Spreadsheet, so deleting an item removes its sharing rows. Team and user ids are
 * plain integers in these statements.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Weldemex.BI.Data.Migrations.SQLite
{
    public partial class Initial : Migration
    {
        /// <summary>
        /// Applying the migration runs the four CreateTable calls; each needs its Report or
        /// Spreadsheet table to exist first, because its foreign key references that table.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "ReportTeam",
                columns: table => new
                {
                    TeamId = table.Column<int>(type: "INTEGER", nullable: false),
                    ReportId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key forbids sharing the same report with the same team twice;
                    // with TeamId first, its index also serves lookups such as all reports for
                    // team 5.
                    table.PrimaryKey("PK_ReportTeam", x => new { x.TeamId, x.ReportId });
                    // Cascade on delete: removing report 7 deletes every ReportTeam row with
                    // ReportId 7, while NoAction on update does not carry a changed report Id into
                    // these rows.
                    table.ForeignKey(
                        name: "FK_ReportTeam_Report_ReportId",
                        column: x => x.ReportId,
                        principalTable: "Report",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade,
                        onUpdate: ReferentialAction.NoAction);
                });

            migrationBuilder.CreateTable(
                name: "ReportUser",
                columns: table => new
                {
                    UserId = table.Column<int>(type: "INTEGER", nullable: false),
                    ReportId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Same shape keyed by user, so one report can be shared with a team and with a
                    // user in separate rows.
                    table.PrimaryKey("PK_ReportUser", x => new { x.UserId, x.ReportId });
                    table.ForeignKey(
                        name: "FK_ReportUser_Report_ReportId",
                        column: x => x.ReportId,
                        principalTable: "Report",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade,
                        onUpdate: ReferentialAction.NoAction);
                });

            migrationBuilder.CreateTable(
                name: "SpreadsheetTeam",
                columns: table => new
                {
                    TeamId = table.Column<int>(type: "INTEGER", nullable: false),
                    SpreadsheetId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Composite key rejects duplicate team and spreadsheet pairs, as for reports.
                    table.PrimaryKey("PK_SpreadsheetTeam", x => new { x.TeamId, x.SpreadsheetId });
                    table.ForeignKey(
                        name: "FK_SpreadsheetTeam_Spreadsheet_SpreadsheetId",
                        column: x => x.SpreadsheetId,
                        principalTable: "Spreadsheet",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade,
                        onUpdate: ReferentialAction.NoAction);
                });

            migrationBuilder.CreateTable(
                name: "SpreadsheetUser",
                columns: table => new
                {
                    UserId = table.Column<int>(type: "INTEGER", nullable: false),
                    SpreadsheetId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SpreadsheetUser", x => new { x.UserId, x.SpreadsheetId });
                    // Deleting a spreadsheet removes all of its user sharing rows.
                    table.ForeignKey(
                        name: "FK_SpreadsheetUser_Spreadsheet_SpreadsheetId",
                        column: x => x.SpreadsheetId,
                        principalTable: "Spreadsheet",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade,
                        onUpdate: ReferentialAction.NoAction);
                });
        }
    }
}
