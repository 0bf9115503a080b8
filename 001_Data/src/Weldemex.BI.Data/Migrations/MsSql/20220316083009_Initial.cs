/*
 * Creates the first SQL Server schema for MsSqlApplicationDbContext. It builds tables for data
 * sources, catalogs, connections, desktop log entries, notifications, reports, spreadsheets,
 * analyses, user menus and user settings, then indexes on their foreign-key columns, then five
 * views. Up creates principal tables before dependent ones, because each ForeignKey call names a
 * principal table that must already exist. Rows hanging off a catalog, notification, report,
 * spreadsheet or analysis are deleted with their owner. Links from analyses, archives and the
 * report and spreadsheet link tables to ApplicationDataSources block deletion of a data source
 * that is still in use.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Weldemex.BI.Data;

namespace Weldemex.BI.Data.Migrations.MsSql
{
    [DbContext(typeof(MsSqlApplicationDbContext))]
    [Migration("20220316083009_Initial")]
    public partial class Initial : Migration
    {
        /// <summary>
        /// Takes no arguments and does nothing. EF Core tooling finds this migration through the
        /// DbContext and Migration attributes above. They bind it to MsSqlApplicationDbContext and
        /// give it the id that orders it among that context's migrations.
        /// </summary>
        public Initial()
        {
        }

        /// <summary>
        /// Runs every statement in the order written, and that order is load-bearing. Each
        /// dependent table comes after the table its foreign key names. The raw SQL views come
        /// last, after SpreadsheetFile and Spreadsheet exist, so moving a CreateTable below its
        /// dependents or a view above its tables makes the migration fail.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // ApplicationDataSources is created first because six tables point at it: Analysis,
            // DataSourceArchives, DataSourceTeam, DataSourceUsers, ReportDataSource and
            // SpreadheetDataSource. Every Id marked SqlServer:Identity "1, 1" has seed 1 and step
            // 1, so the first inserted row gets Id 1 and the next gets 2. An explicit Id in an
            // insert is rejected unless IDENTITY_INSERT is switched on.
            migrationBuilder.CreateTable(
                name: "ApplicationDataSources",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ParamData = table.Column<byte[]>(type: "varbinary(max)", nullable: true),
                    IsArchive = table.Column<bool>(type: "bit", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    CreateDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    AuthorId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ModificationDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModificationAuthorId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Edit = table.Column<bool>(type: "bit", nullable: false),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Data = table.Column<byte[]>(type: "varbinary(max)", nullable: true),
                    Type = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // The run of columns from Name to Description recurs unchanged in Catalog,
                    // Notifications, Report, Spreadsheet, Analysis, ReportDataSource and
                    // SpreadheetDataSource. Name, AuthorId and ModificationAuthorId are non-null
                    // in each, so inserts that leave them null fail, and a change to that shared
                    // set has to be repeated in every table.
                    table.PrimaryKey("PK_ApplicationDataSources", x => x.Id);
                });

            // ParentId and GroupId are non-null ints with no foreign key. A catalog without a
            // parent still has to store some number in ParentId, and the database never checks
            // that either value names an existing row.
            migrationBuilder.CreateTable(
                name: "Catalog",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ParentId = table.Column<int>(type: "int", nullable: false),
                    Type = table.Column<int>(type: "int", nullable: false),
                    GroupId = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    CreateDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    AuthorId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ModificationDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModificationAuthorId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Edit = table.Column<bool>(type: "bit", nullable: false),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // Catalog is the principal of CatalogElement, created further down. Deleting a
                    // catalog removes its element rows, but not other catalogs whose ParentId
                    // holds its Id, since that column is unconstrained.
                    table.PrimaryKey("PK_Catalog", x => x.Id);
                });

            // Stands alone, with no foreign key in or out. Both Name and ConnectionData may be
            // null, and ConnectionData is opaque bytes whose format this schema does not fix.
            migrationBuilder.CreateTable(
                name: "DataSourceConnection",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ConnectionData = table.Column<byte[]>(type: "varbinary(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DataSourceConnection", x => x.Id);
                });

            // Every column besides Id is a nullable nvarchar(max), including Date. Rows with only
            // some fields filled are accepted, and sorting or filtering on Date in SQL compares
            // characters rather than points in time.
            migrationBuilder.CreateTable(
                name: "LogEntriesDesktop",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    CallSite = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Date = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Exception = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Level = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Logger = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    MachineName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Message = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    StackTrace = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Thread = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Username = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LogEntriesDesktop", x => x.Id);
                });

            // Date is smalldatetime, which keeps whole minutes and covers a far narrower year
            // range than datetime2. A DateTime outside that range fails on save, and seconds are
            // rounded away. DelayBetweenPeriods and PeriodNr are smallint, so they map to short
            // and hold only -32768 to 32767. Hour is a time of day stored as SQL time.
            migrationBuilder.CreateTable(
                name: "Notifications",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Type = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DelayBetweenPeriods = table.Column<short>(type: "smallint", nullable: false),
                    PeriodNr = table.Column<short>(type: "smallint", nullable: false),
                    Date = table.Column<DateTime>(type: "smalldatetime", nullable: false),
                    DaysOfWeek = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Hour = table.Column<TimeSpan>(type: "time", nullable: false),
                    IsActive = table.Column<bool>(type: "bit", nullable: false),
                    Title = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Content = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IsToSendNow = table.Column<bool>(type: "bit", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    CreateDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    AuthorId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ModificationDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModificationAuthorId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Edit = table.Column<bool>(type: "bit", nullable: false),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // Notifications is the principal of DispatchHistory, NotificationAttachments,
                    // NotificationTargets, NotificationTeam and NotificationUser. All five use
                    // Cascade, so deleting one notification deletes its rows in each of them.
                    table.PrimaryKey("PK_Notifications", x => x.Id);
                });

            // CatalogId is non-null but has no foreign key or index. The database neither checks
            // that it names a Catalog row nor deletes reports when a catalog goes.
            migrationBuilder.CreateTable(
                name: "Report",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    CatalogId = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    CreateDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    AuthorId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ModificationDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModificationAuthorId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Edit = table.Column<bool>(type: "bit", nullable: false),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // Report is the principal of ReportData, ReportDataSource, ReportTeam and
                    // ReportUser, and all four cascade. Deleting report 3 therefore removes its
                    // stored data, its data-source links and its team and user grants.
                    table.PrimaryKey("PK_Report", x => x.Id);
                });

            // Holds only the shared descriptive columns. The workbook bytes live in
            // SpreadsheetFile, and the links and grants live in SpreadheetDataSource,
            // SpreadsheetTeam and SpreadsheetUser, all created later and all cascading from here.
            migrationBuilder.CreateTable(
                name: "Spreadsheet",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    CreateDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    AuthorId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ModificationDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModificationAuthorId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Edit = table.Column<bool>(type: "bit", nullable: false),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Spreadsheet", x => x.Id);
                });

            // UserId is a nullable nvarchar(max) with no foreign key or index, so finding one
            // user's menu entries scans the table. ElementId is paired with Type but is unchecked
            // by any constraint.
            migrationBuilder.CreateTable(
                name: "UserMenu",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    UserId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ElementId = table.Column<int>(type: "int", nullable: false),
                    Type = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserMenu", x => x.Id);
                });

            // UserId is nullable and has no unique constraint. Nothing at the database level stops
            // two settings rows for the same user or a row with no user at all.
            migrationBuilder.CreateTable(
                name: "UserSettings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    UserId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ActiveModel = table.Column<bool>(type: "bit", nullable: false),
                    SortUsers = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserSettings", x => x.Id);
                });

            // The first dependent table, placed after ApplicationDataSources so that its
            // DataSourceId foreign key can be created.
            migrationBuilder.CreateTable(
                name: "Analysis",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    DataSourceId = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    CreateDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    AuthorId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ModificationDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModificationAuthorId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Edit = table.Column<bool>(type: "bit", nullable: false),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Analysis", x => x.Id);
                    // Restrict means a data source still used by any analysis cannot be deleted.
                    // For example, if analysis 12 has DataSourceId 5, deleting data source 5
                    // raises a constraint error until analysis 12 is deleted or pointed elsewhere.
                    table.ForeignKey(
                        name: "FK_Analysis_ApplicationDataSources_DataSourceId",
                        column: x => x.DataSourceId,
                        principalTable: "ApplicationDataSources",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // One data source can have many archive rows; the index on DataSourceId below is not
            // unique. Data and AuthorId may be null, while Date must always be set.
            migrationBuilder.CreateTable(
                name: "DataSourceArchives",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    DataSourceId = table.Column<int>(type: "int", nullable: false),
                    Data = table.Column<byte[]>(type: "varbinary(max)", nullable: true),
                    AuthorId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Date = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DataSourceArchives", x => x.Id);
                    // Archives also restrict, so all archive rows of a data source must be removed
                    // before the data source itself can be deleted.
                    table.ForeignKey(
                        name: "FK_DataSourceArchives_ApplicationDataSources_DataSourceId",
                        column: x => x.DataSourceId,
                        principalTable: "ApplicationDataSources",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // A pure link table with no identity column. TeamId has no foreign key here, so the
            // database does not check that the team exists.
            migrationBuilder.CreateTable(
                name: "DataSourceTeam",
                columns: table => new
                {
                    TeamId = table.Column<int>(type: "int", nullable: false),
                    DataSourceId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key makes each (TeamId, DataSourceId) pair unique, and a
                    // second grant of the same pair violates it. The key leads with TeamId, so
                    // lookups by data source rely on IX_DataSourceTeam_DataSourceId below.
                    table.PrimaryKey("PK_DataSourceTeam", x => new { x.TeamId, x.DataSourceId });
                    // Unlike analyses and archives, team links cascade. Deleting a data source
                    // silently drops its team grants instead of blocking.
                    table.ForeignKey(
                        name: "FK_DataSourceTeam_ApplicationDataSources_DataSourceId",
                        column: x => x.DataSourceId,
                        principalTable: "ApplicationDataSources",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // UserId is nvarchar(450) rather than nvarchar(max) because SQL Server cannot use a
            // max-length column as an index key. The same bounded type is used for UserId in every
            // user link table here.
            migrationBuilder.CreateTable(
                name: "DataSourceUsers",
                columns: table => new
                {
                    UserId = table.Column<string>(type: "nvarchar(450)", maxLength: 450, nullable: false),
                    DataSourceId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    // One row per user and data source. The key leads with UserId, which serves
                    // queries by user, while queries by data source use the separate index created
                    // later.
                    table.PrimaryKey("PK_DataSourceUsers", x => new { x.UserId, x.DataSourceId });
                    table.ForeignKey(
                        name: "FK_DataSourceUsers_ApplicationDataSources_DataSourceId",
                        column: x => x.DataSourceId,
                        principalTable: "ApplicationDataSources",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Many elements per catalog. ElementId together with Type has no foreign key, so the
            // database does not check what an element points at, and deleting the target leaves
            // the element row in place.
            migrationBuilder.CreateTable(
                name: "CatalogElement",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    CatalogId = table.Column<int>(type: "int", nullable: false),
                    ElementId = table.Column<int>(type: "int", nullable: false),
                    Type = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CatalogElement", x => x.Id);
                    // Cascade removes a catalog's element rows when the catalog is deleted.
                    table.ForeignKey(
                        name: "FK_CatalogElement_Catalog_CatalogId",
                        column: x => x.CatalogId,
                        principalTable: "Catalog",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each row records one dispatch event of a notification. EventDateTime,
            // DispatchConfirmed and SendNow are required, while DispatchError may be null.
            migrationBuilder.CreateTable(
                name: "DispatchHistory",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    NotificationId = table.Column<int>(type: "int", nullable: false),
                    EventDateTime = table.Column<DateTime>(type: "datetime2", nullable: false),
                    DispatchConfirmed = table.Column<bool>(type: "bit", nullable: false),
                    DispatchError = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SendNow = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DispatchHistory", x => x.Id);
                    table.ForeignKey(
                        name: "FK_DispatchHistory_Notifications_NotificationId",
                        column: x => x.NotificationId,
                        principalTable: "Notifications",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // DocumentId has no foreign key. TypeAnalysis is the only nullable column, so Type and
            // Format must always be supplied.
            migrationBuilder.CreateTable(
                name: "NotificationAttachments",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    NotificationId = table.Column<int>(type: "int", nullable: false),
                    DocumentId = table.Column<int>(type: "int", nullable: false),
                    Type = table.Column<int>(type: "int", nullable: false),
                    TypeAnalysis = table.Column<int>(type: "int", nullable: true),
                    Format = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NotificationAttachments", x => x.Id);
                    table.ForeignKey(
                        name: "FK_NotificationAttachments_Notifications_NotificationId",
                        column: x => x.NotificationId,
                        principalTable: "Notifications",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Many targets per notification, each with a nullable Name and a required int Type.
            migrationBuilder.CreateTable(
                name: "NotificationTargets",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    NotificationId = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Type = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NotificationTargets", x => x.Id);
                    table.ForeignKey(
                        name: "FK_NotificationTargets_Notifications_NotificationId",
                        column: x => x.NotificationId,
                        principalTable: "Notifications",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Grants a team access to a notification, with an Edit flag on the link itself. The
            // key (TeamId, NotificationId) allows one row per pair.
            migrationBuilder.CreateTable(
                name: "NotificationTeam",
                columns: table => new
                {
                    NotificationId = table.Column<int>(type: "int", nullable: false),
                    TeamId = table.Column<int>(type: "int", nullable: false),
                    Edit = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NotificationTeam", x => new { x.TeamId, x.NotificationId });
                    table.ForeignKey(
                        name: "FK_NotificationTeam_Notifications_NotificationId",
                        column: x => x.NotificationId,
                        principalTable: "Notifications",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Same shape as NotificationTeam but keyed by the bounded UserId first, so a user can
            // hold at most one grant per notification.
            migrationBuilder.CreateTable(
                name: "NotificationUser",
                columns: table => new
                {
                    NotificationId = table.Column<int>(type: "int", nullable: false),
                    UserId = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    Edit = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_NotificationUser", x => new { x.UserId, x.NotificationId });
                    table.ForeignKey(
                        name: "FK_NotificationUser_Notifications_NotificationId",
                        column: x => x.NotificationId,
                        principalTable: "Notifications",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Together with the unique index on ReportId further down, this table holds at most
            // one data blob per report.
            migrationBuilder.CreateTable(
                name: "ReportData",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Data = table.Column<byte[]>(type: "varbinary(max)", nullable: true),
                    ReportId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ReportData", x => x.Id);
                    table.ForeignKey(
                        name: "FK_ReportData_Report_ReportId",
                        column: x => x.ReportId,
                        principalTable: "Report",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links a report to a data source and carries the shared descriptive columns. Its two
            // foreign keys treat deletion differently.
            migrationBuilder.CreateTable(
                name: "ReportDataSource",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    DataSourceId = table.Column<int>(type: "int", nullable: false),
                    ReportId = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    CreateDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    AuthorId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ModificationDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModificationAuthorId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Edit = table.Column<bool>(type: "bit", nullable: false),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ReportDataSource", x => x.Id);
                    // Restrict means a data source referenced by any ReportDataSource row cannot
                    // be deleted while that row exists.
                    table.ForeignKey(
                        name: "FK_ReportDataSource_ApplicationDataSources_DataSourceId",
                        column: x => x.DataSourceId,
                        principalTable: "ApplicationDataSources",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Cascade means deleting report 3 removes its ReportDataSource rows. Once
                    // those are gone, the data sources they pointed at are no longer blocked by
                    // them.
                    table.ForeignKey(
                        name: "FK_ReportDataSource_Report_ReportId",
                        column: x => x.ReportId,
                        principalTable: "Report",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Team grant on a report with an Edit flag, keyed (TeamId, ReportId).
            migrationBuilder.CreateTable(
                name: "ReportTeam",
                columns: table => new
                {
                    ReportId = table.Column<int>(type: "int", nullable: false),
                    TeamId = table.Column<int>(type: "int", nullable: false),
                    Edit = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ReportTeam", x => new { x.TeamId, x.ReportId });
                    table.ForeignKey(
                        name: "FK_ReportTeam_Report_ReportId",
                        column: x => x.ReportId,
                        principalTable: "Report",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // User grant on a report, keyed (UserId, ReportId), so one user holds one grant per
            // report.
            migrationBuilder.CreateTable(
                name: "ReportUser",
                columns: table => new
                {
                    ReportId = table.Column<int>(type: "int", nullable: false),
                    UserId = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    Edit = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ReportUser", x => new { x.UserId, x.ReportId });
                    table.ForeignKey(
                        name: "FK_ReportUser_Report_ReportId",
                        column: x => x.ReportId,
                        principalTable: "Report",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The table name is SpreadheetDataSource exactly as written. Its foreign key names,
            // index names and any entity mapping must use that same spelling. XLObjectType is
            // required, while ObjectName, DataSourceTableName and ParamData may be null.
            migrationBuilder.CreateTable(
                name: "SpreadheetDataSource",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    DataSourceId = table.Column<int>(type: "int", nullable: false),
                    ObjectName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SpreadsheetId = table.Column<int>(type: "int", nullable: false),
                    XLObjectType = table.Column<int>(type: "int", nullable: false),
                    DataSourceTableName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ParamData = table.Column<byte[]>(type: "varbinary(max)", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    CreateDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    AuthorId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ModificationDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModificationAuthorId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Edit = table.Column<bool>(type: "bit", nullable: false),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SpreadheetDataSource", x => x.Id);
                    // Restrict blocks deleting a data source that any spreadsheet link still
                    // references.
                    table.ForeignKey(
                        name: "FK_SpreadheetDataSource_ApplicationDataSources_DataSourceId",
                        column: x => x.DataSourceId,
                        principalTable: "ApplicationDataSources",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                    // Cascade removes a spreadsheet's data-source links when the spreadsheet is
                    // deleted.
                    table.ForeignKey(
                        name: "FK_SpreadheetDataSource_Spreadsheet_SpreadsheetId",
                        column: x => x.SpreadsheetId,
                        principalTable: "Spreadsheet",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Holds the spreadsheet bytes. The unique index on SpreadsheetId created later limits
            // it to one file row per spreadsheet.
            migrationBuilder.CreateTable(
                name: "SpreadsheetFile",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Data = table.Column<byte[]>(type: "varbinary(max)", nullable: true),
                    SpreadsheetId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SpreadsheetFile", x => x.Id);
                    table.ForeignKey(
                        name: "FK_SpreadsheetFile_Spreadsheet_SpreadsheetId",
                        column: x => x.SpreadsheetId,
                        principalTable: "Spreadsheet",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Team grant on a spreadsheet with an Edit flag, keyed (TeamId, SpreadsheetId).
            migrationBuilder.CreateTable(
                name: "SpreadsheetTeam",
                columns: table => new
                {
                    SpreadsheetId = table.Column<int>(type: "int", nullable: false),
                    TeamId = table.Column<int>(type: "int", nullable: false),
                    Edit = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SpreadsheetTeam", x => new { x.TeamId, x.SpreadsheetId });
                    table.ForeignKey(
                        name: "FK_SpreadsheetTeam_Spreadsheet_SpreadsheetId",
                        column: x => x.SpreadsheetId,
                        principalTable: "Spreadsheet",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // User grant on a spreadsheet, keyed (UserId, SpreadsheetId).
            migrationBuilder.CreateTable(
                name: "SpreadsheetUser",
                columns: table => new
                {
                    SpreadsheetId = table.Column<int>(type: "int", nullable: false),
                    UserId = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    Edit = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SpreadsheetUser", x => new { x.UserId, x.SpreadsheetId });
                    table.ForeignKey(
                        name: "FK_SpreadsheetUser_Spreadsheet_SpreadsheetId",
                        column: x => x.SpreadsheetId,
                        principalTable: "Spreadsheet",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Created after Analysis because its AnalysisId foreign key names that table. The
            // unique index below limits it to one data row per analysis.
            migrationBuilder.CreateTable(
                name: "AnalysisData",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Data = table.Column<byte[]>(type: "varbinary(max)", nullable: true),
                    AnalysisId = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AnalysisData", x => x.Id);
                    table.ForeignKey(
                        name: "FK_AnalysisData_Analysis_AnalysisId",
                        column: x => x.AnalysisId,
                        principalTable: "Analysis",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Team grant on an analysis, keyed (TeamId, AnalysisId), and removed with the
            // analysis.
            migrationBuilder.CreateTable(
                name: "AnalysisTeam",
                columns: table => new
                {
                    AnalysisId = table.Column<int>(type: "int", nullable: false),
                    TeamId = table.Column<int>(type: "int", nullable: false),
                    Edit = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AnalysisTeam", x => new { x.TeamId, x.AnalysisId });
                    table.ForeignKey(
                        name: "FK_AnalysisTeam_Analysis_AnalysisId",
                        column: x => x.AnalysisId,
                        principalTable: "Analysis",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // User grant on an analysis, keyed (UserId, AnalysisId), and removed with the
            // analysis.
            migrationBuilder.CreateTable(
                name: "AnalysisUser",
                columns: table => new
                {
                    AnalysisId = table.Column<int>(type: "int", nullable: false),
                    UserId = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    Edit = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AnalysisUser", x => new { x.UserId, x.AnalysisId });
                    table.ForeignKey(
                        name: "FK_AnalysisUser_Analysis_AnalysisId",
                        column: x => x.AnalysisId,
                        principalTable: "Analysis",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // SQL Server does not index foreign-key columns on its own, so every foreign key
            // column gets an index here. Without them, joins from a principal and the Restrict or
            // Cascade checks run on each principal delete would scan the whole dependent table.
            migrationBuilder.CreateIndex(
                name: "IX_Analysis_DataSourceId",
                table: "Analysis",
                column: "DataSourceId");

            // Unique, so a second AnalysisData row with the same AnalysisId is rejected. This
            // index turns the link into one-to-one.
            migrationBuilder.CreateIndex(
                name: "IX_AnalysisData_AnalysisId",
                table: "AnalysisData",
                column: "AnalysisId",
                unique: true);

            // The AnalysisTeam key leads with TeamId and cannot serve lookups by AnalysisId alone,
            // hence this index. The same holds for each team and user link table below.
            migrationBuilder.CreateIndex(
                name: "IX_AnalysisTeam_AnalysisId",
                table: "AnalysisTeam",
                column: "AnalysisId");

            migrationBuilder.CreateIndex(
                name: "IX_AnalysisUser_AnalysisId",
                table: "AnalysisUser",
                column: "AnalysisId");

            // Non-unique, so a catalog may hold any number of elements.
            migrationBuilder.CreateIndex(
                name: "IX_CatalogElement_CatalogId",
                table: "CatalogElement",
                column: "CatalogId");

            // Non-unique, so many archives may exist per data source. It also speeds the Restrict
            // check when a data source is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_DataSourceArchives_DataSourceId",
                table: "DataSourceArchives",
                column: "DataSourceId");

            migrationBuilder.CreateIndex(
                name: "IX_DataSourceTeam_DataSourceId",
                table: "DataSourceTeam",
                column: "DataSourceId");

            migrationBuilder.CreateIndex(
                name: "IX_DataSourceUsers_DataSourceId",
                table: "DataSourceUsers",
                column: "DataSourceId");

            // Supports loading a notification's dispatch history and the cascade delete from
            // Notifications.
            migrationBuilder.CreateIndex(
                name: "IX_DispatchHistory_NotificationId",
                table: "DispatchHistory",
                column: "NotificationId");

            migrationBuilder.CreateIndex(
                name: "IX_NotificationAttachments_NotificationId",
                table: "NotificationAttachments",
                column: "NotificationId");

            migrationBuilder.CreateIndex(
                name: "IX_NotificationTargets_NotificationId",
                table: "NotificationTargets",
                column: "NotificationId");

            migrationBuilder.CreateIndex(
                name: "IX_NotificationTeam_NotificationId",
                table: "NotificationTeam",
                column: "NotificationId");

            migrationBuilder.CreateIndex(
                name: "IX_NotificationUser_NotificationId",
                table: "NotificationUser",
                column: "NotificationId");

            // Unique, so each report has at most one ReportData row. A second insert for the same
            // ReportId fails.
            migrationBuilder.CreateIndex(
                name: "IX_ReportData_ReportId",
                table: "ReportData",
                column: "ReportId",
                unique: true);

            // Both ReportDataSource foreign keys are indexed. This one serves the Restrict check
            // on data-source deletes; the next serves the cascade from Report.
            migrationBuilder.CreateIndex(
                name: "IX_ReportDataSource_DataSourceId",
                table: "ReportDataSource",
                column: "DataSourceId");

            migrationBuilder.CreateIndex(
                name: "IX_ReportDataSource_ReportId",
                table: "ReportDataSource",
                column: "ReportId");

            migrationBuilder.CreateIndex(
                name: "IX_ReportTeam_ReportId",
                table: "ReportTeam",
                column: "ReportId");

            migrationBuilder.CreateIndex(
                name: "IX_ReportUser_ReportId",
                table: "ReportUser",
                column: "ReportId");

            // The SpreadheetDataSource index names keep the table's spelling.
            migrationBuilder.CreateIndex(
                name: "IX_SpreadheetDataSource_DataSourceId",
                table: "SpreadheetDataSource",
                column: "DataSourceId");

            migrationBuilder.CreateIndex(
                name: "IX_SpreadheetDataSource_SpreadsheetId",
                table: "SpreadheetDataSource",
                column: "SpreadsheetId");

            // Unique, so each spreadsheet has at most one file row. The SpreadsheetFiles view
            // created below therefore yields at most one row per spreadsheet.
            migrationBuilder.CreateIndex(
                name: "IX_SpreadsheetFile_SpreadsheetId",
                table: "SpreadsheetFile",
                column: "SpreadsheetId",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_SpreadsheetTeam_SpreadsheetId",
                table: "SpreadsheetTeam",
                column: "SpreadsheetId");

            migrationBuilder.CreateIndex(
                name: "IX_SpreadsheetUser_SpreadsheetId",
                table: "SpreadsheetUser",
                column: "SpreadsheetId");

            // widoki na tabele serwera aplikacji (ta sama baza)
            migrationBuilder.Sql("CREATE VIEW AspNetUsersView AS SELECT Id, FirstName, LastName, UserName, DisplayName, IsDeleted, Email FROM AspNetUsers");

            // Each view is raw SQL that EF Core does not model. The tables and columns it selects
            // must already exist in the database when Up runs or the statement fails, and renaming
            // any of them later breaks the view.
            migrationBuilder.Sql("CREATE VIEW TeamsView AS SELECT Id, Name FROM Teams");

            // Key is wrapped in brackets because KEY is a reserved word in T-SQL.
            migrationBuilder.Sql("CREATE VIEW ApplicationConfigurationView AS SELECT [Key], Value, Data FROM ApplicationConfiguration");

            // File is bracketed because FILE is reserved in T-SQL as well. The SpreadsheetFiles
            // view that follows uses an inner join, so a spreadsheet with no SpreadsheetFile row
            // does not appear in it at all.
            migrationBuilder.Sql("CREATE VIEW AvatarsView AS SELECT AppUserId, [File] FROM Avatars");

            // widok arkuszy dla serwera aplikacji (DataSource/GetSpreadsheets, SpreadsheetDatabase)
            migrationBuilder.Sql("CREATE VIEW SpreadsheetFiles AS SELECT f.SpreadsheetId, f.Data, s.ModificationDate, s.Name FROM SpreadsheetFile f JOIN Spreadsheet s ON s.Id = f.SpreadsheetId");
        }
    }
}
