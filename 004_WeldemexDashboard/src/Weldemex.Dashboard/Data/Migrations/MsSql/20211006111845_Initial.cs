/*
 * Defines the starting SQL Server schema for the dashboard database as a single Entity Framework
 * Core migration. Up creates nineteen tables with their keys, foreign keys and indexes, and Down
 * drops the same nineteen tables. Up creates the tables that reference nothing first, then the
 * tables whose foreign keys point at them, then every index, because a foreign key can only name a
 * table that already exists. Down drops each referencing table before the tables it references.
 * The class attributes bind the migration to MsSqlApplicationDbContext and give it the identifier
 * that EF Core records in its history table once Up succeeds.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Weldemex.Dashboard.Data;
using System;


#nullable disable

namespace Weldemex.Dashboard.Data.Migrations.MsSql
{
    [DbContext(typeof(MsSqlApplicationDbContext))]
    [Migration("20211006111845_Initial")]
    public partial class Initial : Migration
    {
        /// <summary>
        /// Builds the schema in three phases: six tables with no foreign keys, then thirteen tables
        /// whose foreign keys name those, then eighteen indexes. If a CreateTable moves above a
        /// table it references, the generated SQL fails, because SQL Server checks that the
        /// principal table exists when the constraint is created inside CREATE TABLE.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Key/value store with one row per Key. Value and Data are both nullable, so a row can
            // hold text, bytes, both or neither. Key is nvarchar(450), which is 900 bytes at two
            // bytes per character and so fits the SQL Server size limit for the clustered primary
            // key.
            migrationBuilder.CreateTable(
                name: "ApplicationConfiguration",
                columns: table => new
                {
                    Key = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    Value = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Data = table.Column<byte[]>(type: "varbinary(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ApplicationConfiguration", x => x.Key);
                });

            // ASP.NET Core Identity role table. Id is a string with no identity annotation, so the
            // inserting code supplies it. NormalizedName is capped at 256 characters and is made
            // unique further down by RoleNameIndex.
            migrationBuilder.CreateTable(
                name: "AspNetRoles",
                columns: table => new
                {
                    Id = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(256)", maxLength: 256, nullable: true),
                    NormalizedName = table.Column<string>(type: "nvarchar(256)", maxLength: 256, nullable: true),
                    ConcurrencyStamp = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetRoles", x => x.Id);
                });

            // ASP.NET Core Identity user table, with application columns from FirstName through
            // IsDeleted placed ahead of the standard Identity columns. Every bool and
            // AccessFailedCount is non-null, so each row stores an explicit value. LockoutEnd is
            // the only nullable date, and its datetimeoffset type keeps the offset together with
            // the instant.
            migrationBuilder.CreateTable(
                name: "AspNetUsers",
                columns: table => new
                {
                    Id = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    FirstName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    LastName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DisplayName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    LicenseServerConfirmed = table.Column<bool>(type: "bit", nullable: false),
                    Token = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RefreshToken = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    DefaultDashboard = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    IsDeleted = table.Column<bool>(type: "bit", nullable: false),
                    UserName = table.Column<string>(type: "nvarchar(256)", maxLength: 256, nullable: true),
                    NormalizedUserName = table.Column<string>(type: "nvarchar(256)", maxLength: 256, nullable: true),
                    Email = table.Column<string>(type: "nvarchar(256)", maxLength: 256, nullable: true),
                    NormalizedEmail = table.Column<string>(type: "nvarchar(256)", maxLength: 256, nullable: true),
                    EmailConfirmed = table.Column<bool>(type: "bit", nullable: false),
                    PasswordHash = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SecurityStamp = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ConcurrencyStamp = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    PhoneNumber = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    PhoneNumberConfirmed = table.Column<bool>(type: "bit", nullable: false),
                    TwoFactorEnabled = table.Column<bool>(type: "bit", nullable: false),
                    LockoutEnd = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: true),
                    LockoutEnabled = table.Column<bool>(type: "bit", nullable: false),
                    AccessFailedCount = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetUsers", x => x.Id);
                });

            // Licenses are keyed by the LicenseKey string itself, so inserting a second row with
            // the same key fails on PK_Licenses. Every column except StartOn is required. Pin is
            // limited to 4 characters, so SQL Server rejects a five-character value instead of
            // storing it. Seats is a plain int with no check constraint, so the database accepts
            // zero or a negative number.
            migrationBuilder.CreateTable(
                name: "Licenses",
                columns: table => new
                {
                    LicenseKey = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    Nip = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Type = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Pin = table.Column<string>(type: "nvarchar(4)", maxLength: 4, nullable: false),
                    Version = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Seats = table.Column<int>(type: "int", nullable: false),
                    StartOn = table.Column<DateTime>(type: "datetime2", nullable: true),
                    Expiration = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ActivationDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    IsActivated = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Licenses", x => x.LicenseKey);
                });

            // Permission catalogue with a database-generated Id. The identity annotation uses seed
            // 1 and increment 1, so the first inserted row gets Id 1 and the next gets 2; gaps
            // remain after deletes or rolled-back inserts. Cathegory and Symbol are required ints,
            // while Ordinal is nullable.
            migrationBuilder.CreateTable(
                name: "Permissions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Ordinal = table.Column<int>(type: "int", nullable: true),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Cathegory = table.Column<int>(type: "int", nullable: false),
                    Symbol = table.Column<int>(type: "int", nullable: false),
                    Description = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Permissions", x => x.Id);
                });

            // Holds only an identity Id and an optional Name. Team membership is stored in
            // AppUserTeam and dashboard access in DashboardTeam, both created later in Up.
            migrationBuilder.CreateTable(
                name: "Teams",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Teams", x => x.Id);
                });

            // Claims attached to roles. Each row has its own identity Id, so the same ClaimType
            // and ClaimValue may appear more than once for one role.
            migrationBuilder.CreateTable(
                name: "AspNetRoleClaims",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    RoleId = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    ClaimType = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ClaimValue = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetRoleClaims", x => x.Id);
                    // Cascade delete: removing a role also removes every claim row whose RoleId
                    // points at it, so deleting a role needs no separate claim cleanup.
                    table.ForeignKey(
                        name: "FK_AspNetRoleClaims_AspNetRoles_RoleId",
                        column: x => x.RoleId,
                        principalTable: "AspNetRoles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Per-user claims, built like AspNetRoleClaims but tied to AspNetUsers. UserId is
            // required, so a claim row cannot exist without its user.
            migrationBuilder.CreateTable(
                name: "AspNetUserClaims",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    UserId = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    ClaimType = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ClaimValue = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AspNetUserClaims", x => x.Id);
                    // Deleting a user removes that user's claim rows in the same statement.
                    table.ForeignKey(
                        name: "FK_AspNetUserClaims_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "AspNetUserLogins",
                columns: table => new
                {
                    LoginProvider = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    ProviderKey = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    ProviderDisplayName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    UserId = table.Column<string>(type: "nvarchar(450)", nullable: false)
                },
                constraints: table =>
                {
                    // The composite key (LoginProvider, ProviderKey) ties one external account to
                    // one user, while a user may hold several logins. For example, two rows with
                    // the same provider and key fail on PK_AspNetUserLogins even if their UserId
                    // values differ.
                    table.PrimaryKey("PK_AspNetUserLogins", x => new { x.LoginProvider, x.ProviderKey });
                    table.ForeignKey(
                        name: "FK_AspNetUserLogins_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Many-to-many link between users and roles, holding nothing beyond the two keys.
            migrationBuilder.CreateTable(
                name: "AspNetUserRoles",
                columns: table => new
                {
                    UserId = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    RoleId = table.Column<string>(type: "nvarchar(450)", nullable: false)
                },
                constraints: table =>
                {
                    // The key order is UserId then RoleId, so the clustered key serves lookups of
                    // a user's roles. Lookups of a role's users use IX_AspNetUserRoles_RoleId,
                    // created further down. Each user-role pair can appear only once.
                    table.PrimaryKey("PK_AspNetUserRoles", x => new { x.UserId, x.RoleId });
                    table.ForeignKey(
                        name: "FK_AspNetUserRoles_AspNetRoles_RoleId",
                        column: x => x.RoleId,
                        principalTable: "AspNetRoles",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Both foreign keys cascade, so deleting either the user or the role removes
                    // the link row.
                    table.ForeignKey(
                        name: "FK_AspNetUserRoles_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "AspNetUserTokens",
                columns: table => new
                {
                    UserId = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    LoginProvider = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    Value = table.Column<string>(type: "nvarchar(max)", nullable: true)
                },
                constraints: table =>
                {
                    // A user holds at most one token Value per (LoginProvider, Name) pair. Writing
                    // the same pair again must update the existing row, because a second insert
                    // breaks PK_AspNetUserTokens.
                    table.PrimaryKey("PK_AspNetUserTokens", x => new { x.UserId, x.LoginProvider, x.Name });
                    table.ForeignKey(
                        name: "FK_AspNetUserTokens_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Stores avatar bytes in File. AppUserId is nullable, so an avatar row can exist with
            // no user.
            migrationBuilder.CreateTable(
                name: "Avatars",
                columns: table => new
                {
                    AvatarId = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    AppUserId = table.Column<string>(type: "nvarchar(450)", nullable: true),
                    File = table.Column<byte[]>(type: "varbinary(max)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Avatars", x => x.AvatarId);
                    // No onDelete is given, so the migration default ReferentialAction.NoAction
                    // applies. SQL Server refuses to delete a user who still has an avatar row
                    // until that row is deleted or its AppUserId is cleared.
                    table.ForeignKey(
                        name: "FK_Avatars_AspNetUsers_AppUserId",
                        column: x => x.AppUserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id");
                });

            // Dashboard definitions keyed by a string DashboardId that the inserting code
            // supplies, with the content stored as bytes in Data. AuthorId and
            // ModificationAuthorId both reference users and are nullable. CreateDate and
            // ModificationDate are required datetime2 values.
            migrationBuilder.CreateTable(
                name: "Dashboards",
                columns: table => new
                {
                    DashboardId = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Data = table.Column<byte[]>(type: "varbinary(max)", nullable: true),
                    AuthorId = table.Column<string>(type: "nvarchar(450)", nullable: true),
                    CreateDate = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ModificationAuthorId = table.Column<string>(type: "nvarchar(450)", nullable: true),
                    ModificationDate = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Dashboards", x => x.DashboardId);
                    // Neither user foreign key cascades. A user still named as the author or
                    // modifier of a dashboard therefore cannot be deleted until those columns are
                    // cleared or the dashboards are removed. Switching both keys to cascade would
                    // make SQL Server reject the table for multiple cascade paths into
                    // AspNetUsers.
                    table.ForeignKey(
                        name: "FK_Dashboards_AspNetUsers_AuthorId",
                        column: x => x.AuthorId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Dashboards_AspNetUsers_ModificationAuthorId",
                        column: x => x.ModificationAuthorId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id");
                });

            // Links two users, SubForId and SubById, over an optional DateFrom to DateTo span.
            // These columns use the SQL date type, which keeps no time of day, unlike the
            // datetime2 spans in UserPermissions. A DateTime with a time part loses that part when
            // it is stored here.
            migrationBuilder.CreateTable(
                name: "Substitutes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    SubForId = table.Column<string>(type: "nvarchar(450)", nullable: true),
                    SubById = table.Column<string>(type: "nvarchar(450)", nullable: true),
                    DateFrom = table.Column<DateTime>(type: "date", nullable: true),
                    DateTo = table.Column<DateTime>(type: "date", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Substitutes", x => x.Id);
                    // As in Dashboards, both user references use the default no-action rule, so a
                    // user named on either side blocks deletion of that user.
                    table.ForeignKey(
                        name: "FK_Substitutes_AspNetUsers_SubById",
                        column: x => x.SubById,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Substitutes_AspNetUsers_SubForId",
                        column: x => x.SubForId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id");
                });

            // One row per sign-in session. Id is a uniqueidentifier with no identity annotation,
            // so the inserting side supplies it. SignInDate and TokenExpire are required, while
            // Expires and LastActivity may be null. The session times use datetimeoffset, but
            // TokenExpire is datetime2 and stores no offset.
            migrationBuilder.CreateTable(
                name: "UserSessions",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "uniqueidentifier", nullable: false),
                    UserId = table.Column<string>(type: "nvarchar(450)", nullable: true),
                    Value = table.Column<byte[]>(type: "varbinary(max)", nullable: true),
                    Expires = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: true),
                    LastActivity = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: true),
                    SignInDate = table.Column<DateTimeOffset>(type: "datetimeoffset", nullable: false),
                    Token = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RefreshToken = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    TokenExpire = table.Column<DateTime>(type: "datetime2", nullable: false),
                    AdminSession = table.Column<bool>(type: "bit", nullable: false),
                    SucessRefresh = table.Column<bool>(type: "bit", nullable: false),
                    ErrorMessage = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    RemoteIpAddress = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    OperatingSystem = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    UserAgentFamily = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    UserAgentVersion = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ApplicationType = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserSessions", x => x.Id);
                    // Sessions do not cascade from users. Deleting a user who has session rows
                    // fails until those rows are removed or their UserId is set to null.
                    table.ForeignKey(
                        name: "FK_UserSessions_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id");
                });

            // Grants a Permissions row to a user over a required DateFrom to DateTo span. Each row
            // has its own identity Id, so the same user and permission can be granted several
            // times with different spans.
            migrationBuilder.CreateTable(
                name: "UserPermissions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    UserId = table.Column<string>(type: "nvarchar(450)", nullable: true),
                    PermissionId = table.Column<int>(type: "int", nullable: false),
                    DateFrom = table.Column<DateTime>(type: "datetime2", nullable: false),
                    DateTo = table.Column<DateTime>(type: "datetime2", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserPermissions", x => x.Id);
                    table.ForeignKey(
                        name: "FK_UserPermissions_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id");
                    // Deleting a permission cascades to its grants. The user reference above does
                    // not cascade, so remaining grants block deletion of the user.
                    table.ForeignKey(
                        name: "FK_UserPermissions_Permissions_PermissionId",
                        column: x => x.PermissionId,
                        principalTable: "Permissions",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Links users to teams with no extra columns. Each (TeamsId, UsersId) pair is unique,
            // and both sides cascade, so deleting a user or a team removes its links.
            migrationBuilder.CreateTable(
                name: "AppUserTeam",
                columns: table => new
                {
                    TeamsId = table.Column<int>(type: "int", nullable: false),
                    UsersId = table.Column<string>(type: "nvarchar(450)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AppUserTeam", x => new { x.TeamsId, x.UsersId });
                    table.ForeignKey(
                        name: "FK_AppUserTeam_AspNetUsers_UsersId",
                        column: x => x.UsersId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_AppUserTeam_Teams_TeamsId",
                        column: x => x.TeamsId,
                        principalTable: "Teams",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Team access to a dashboard, where Edit marks whether that team may change it. The
            // key (TeamId, DashboardId) allows one row per team and dashboard.
            migrationBuilder.CreateTable(
                name: "DashboardTeam",
                columns: table => new
                {
                    TeamId = table.Column<int>(type: "int", nullable: false),
                    DashboardId = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    Edit = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DashboardTeam", x => new { x.TeamId, x.DashboardId });
                    // Deleting a dashboard removes its team access rows.
                    table.ForeignKey(
                        name: "FK_DashboardTeam_Dashboards_DashboardId",
                        column: x => x.DashboardId,
                        principalTable: "Dashboards",
                        principalColumn: "DashboardId",
                        onDelete: ReferentialAction.Cascade);
                });

            // User access to a dashboard, shaped like DashboardTeam but keyed by UserId: one row
            // per user and dashboard, with Edit on that row.
            migrationBuilder.CreateTable(
                name: "DashboardUser",
                columns: table => new
                {
                    UserId = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    DashboardId = table.Column<string>(type: "nvarchar(450)", nullable: false),
                    Edit = table.Column<bool>(type: "bit", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DashboardUser", x => new { x.UserId, x.DashboardId });
                    // Both references cascade, so removing either the user or the dashboard
                    // removes the access row. This differs from Dashboards.AuthorId, which blocks
                    // user deletion.
                    table.ForeignKey(
                        name: "FK_DashboardUser_AspNetUsers_UserId",
                        column: x => x.UserId,
                        principalTable: "AspNetUsers",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_DashboardUser_Dashboards_DashboardId",
                        column: x => x.DashboardId,
                        principalTable: "Dashboards",
                        principalColumn: "DashboardId",
                        onDelete: ReferentialAction.Cascade);
                });

            // Fifteen of the eighteen indexes below cover a foreign key column that is not the
            // leading column of its table's primary key. For example, AppUserTeam's key starts
            // with TeamsId, so finding a user's teams by UsersId would otherwise scan the whole
            // table.
            migrationBuilder.CreateIndex(
                name: "IX_AppUserTeam_UsersId",
                table: "AppUserTeam",
                column: "UsersId");

            migrationBuilder.CreateIndex(
                name: "IX_AspNetRoleClaims_RoleId",
                table: "AspNetRoleClaims",
                column: "RoleId");

            // Unique index filtered to non-null values: two roles cannot share a NormalizedName,
            // but any number of roles may leave it NULL. Without the filter, SQL Server treats
            // NULL as a value in a unique index and would reject a second role with a NULL name.
            migrationBuilder.CreateIndex(
                name: "RoleNameIndex",
                table: "AspNetRoles",
                column: "NormalizedName",
                unique: true,
                filter: "[NormalizedName] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_AspNetUserClaims_UserId",
                table: "AspNetUserClaims",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_AspNetUserLogins_UserId",
                table: "AspNetUserLogins",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_AspNetUserRoles_RoleId",
                table: "AspNetUserRoles",
                column: "RoleId");

            // Not unique, so the database allows two users with the same NormalizedEmail. Only
            // user names are held unique, by UserNameIndex below.
            migrationBuilder.CreateIndex(
                name: "EmailIndex",
                table: "AspNetUsers",
                column: "NormalizedEmail");

            // Applies the same filtered-unique rule as RoleNameIndex to NormalizedUserName.
            migrationBuilder.CreateIndex(
                name: "UserNameIndex",
                table: "AspNetUsers",
                column: "NormalizedUserName",
                unique: true,
                filter: "[NormalizedUserName] IS NOT NULL");

            // Unique whenever AppUserId is set, which limits each user to one avatar. The filter
            // excludes rows with a NULL AppUserId, so those may repeat.
            migrationBuilder.CreateIndex(
                name: "IX_Avatars_AppUserId",
                table: "Avatars",
                column: "AppUserId",
                unique: true,
                filter: "[AppUserId] IS NOT NULL");

            migrationBuilder.CreateIndex(
                name: "IX_Dashboards_AuthorId",
                table: "Dashboards",
                column: "AuthorId");

            migrationBuilder.CreateIndex(
                name: "IX_Dashboards_ModificationAuthorId",
                table: "Dashboards",
                column: "ModificationAuthorId");

            // DashboardTeam's key leads with TeamId, so this index serves finding every team for
            // one dashboard and the cascade delete from Dashboards.
            migrationBuilder.CreateIndex(
                name: "IX_DashboardTeam_DashboardId",
                table: "DashboardTeam",
                column: "DashboardId");

            // Serves the same purpose for DashboardUser, whose key leads with UserId.
            migrationBuilder.CreateIndex(
                name: "IX_DashboardUser_DashboardId",
                table: "DashboardUser",
                column: "DashboardId");

            migrationBuilder.CreateIndex(
                name: "IX_Substitutes_SubById",
                table: "Substitutes",
                column: "SubById");

            migrationBuilder.CreateIndex(
                name: "IX_Substitutes_SubForId",
                table: "Substitutes",
                column: "SubForId");

            // UserPermissions uses an identity key, so each of its two foreign key columns gets
            // its own index.
            migrationBuilder.CreateIndex(
                name: "IX_UserPermissions_PermissionId",
                table: "UserPermissions",
                column: "PermissionId");

            migrationBuilder.CreateIndex(
                name: "IX_UserPermissions_UserId",
                table: "UserPermissions",
                column: "UserId");

            migrationBuilder.CreateIndex(
                name: "IX_UserSessions_UserId",
                table: "UserSessions",
                column: "UserId");
        }
        /// <summary>
        /// Reverses Up by dropping all nineteen tables, which deletes every stored row. Indexes and
        /// constraints are removed with their tables, so no separate drop steps are needed. Each
        /// table is dropped before any table it references.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // ApplicationConfiguration references nothing and nothing references it, so its place
            // in the order does not matter.
            migrationBuilder.DropTable(
                name: "ApplicationConfiguration");

            migrationBuilder.DropTable(
                name: "AppUserTeam");

            migrationBuilder.DropTable(
                name: "AspNetRoleClaims");

            migrationBuilder.DropTable(
                name: "AspNetUserClaims");

            migrationBuilder.DropTable(
                name: "AspNetUserLogins");

            migrationBuilder.DropTable(
                name: "AspNetUserRoles");

            migrationBuilder.DropTable(
                name: "AspNetUserTokens");

            migrationBuilder.DropTable(
                name: "Avatars");

            migrationBuilder.DropTable(
                name: "DashboardTeam");

            migrationBuilder.DropTable(
                name: "DashboardUser");

            migrationBuilder.DropTable(
                name: "Licenses");

            migrationBuilder.DropTable(
                name: "Substitutes");

            migrationBuilder.DropTable(
                name: "UserPermissions");

            migrationBuilder.DropTable(
                name: "UserSessions");

            // The principal tables come only after every table that pointed at them is gone: Teams
            // after AppUserTeam, AspNetRoles after the role claim and user-role tables, Dashboards
            // after both access tables, and Permissions after UserPermissions.
            migrationBuilder.DropTable(
                name: "Teams");

            migrationBuilder.DropTable(
                name: "AspNetRoles");

            migrationBuilder.DropTable(
                name: "Dashboards");

            migrationBuilder.DropTable(
                name: "Permissions");

            // Dropped last, because eleven of the other tables hold foreign keys to AspNetUsers
            // and SQL Server refuses to drop a table that a constraint still references.
            migrationBuilder.DropTable(
                name: "AspNetUsers");
        }
    }
}
