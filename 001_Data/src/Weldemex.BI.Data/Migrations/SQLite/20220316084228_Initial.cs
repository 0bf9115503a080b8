/*
 * Moves a SQLite database for the application context to the schema named by this migration id,
 * and back again. Up adds cascading foreign keys to the existing Widgets and Records tables. It
 * then creates four tables, each tied by a cascading foreign key to a parent table and given a
 * unique index on that key column, so each parent row owns at most one child row. Down removes
 * those two foreign keys and drops the four tables, which also removes their indexes.
 */
namespace Weldemex.BI.Data.Migrations.SQLite
{
    [Microsoft.EntityFrameworkCore.Infrastructure.DbContext(typeof(SQLiteApplicationDbContext))]
    [Microsoft.EntityFrameworkCore.Migrations.Migration("20220316084228_Initial")]
    public partial class Initial : Microsoft.EntityFrameworkCore.Migrations.Migration
    {
        /// <summary>
        /// Dashboards, Attachments, People, SettingStorageElements, Widgets and Records are not
        /// created here, so they must already exist when Up runs, because the foreign keys name
        /// them.
        /// </summary>
        protected override void Up(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            // With cascade, deleting a Dashboards row also deletes every Widgets row whose
            // DashboardId holds its Id. The returned builder is discarded because no annotation is
            // chained onto this operation.
            _ = migrationBuilder.AddForeignKey(
                name: "FK_Widgets_Dashboards_DashboardId",
                table: "Widgets",
                column: "DashboardId",
                principalTable: "Dashboards",
                principalColumn: "Id",
                onDelete: Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Cascade
            );

            // By the same rule, deleting an Attachments row removes its Records rows as well.
            _ = migrationBuilder.AddForeignKey(
                name: "FK_Records_Attachments_AttachmentId",
                table: "Records",
                column: "AttachmentId",
                principalTable: "Attachments",
                principalColumn: "Id",
                onDelete: Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Cascade
            );

            // All four new tables share one shape: an autoincrement integer Id, non-null CreatedOn
            // and LastModifiedOn stamps, and a non-null integer key to their parent. Here every
            // file metadata column except Size may be null, and Content keeps the bytes in the row
            // itself.
            _ = migrationBuilder.CreateTable(
                name: "BinaryFiles",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false).Annotation("Sqlite:Autoincrement", true),
                    CreatedOn = table.Column<System.DateTime>(nullable: false),
                    LastModifiedOn = table.Column<System.DateTime>(nullable: false),
                    AttachmentId = table.Column<int>(nullable: false),
                    Hash = table.Column<string>(nullable: true),
                    Name = table.Column<string>(nullable: true),
                    Size = table.Column<long>(nullable: false),
                    ModifyDate = table.Column<System.DateTime>(nullable: true),
                    CreateDate = table.Column<System.DateTime>(nullable: true),
                    AccessDate = table.Column<System.DateTime>(nullable: true),
                    Content = table.Column<byte[]>(nullable: true)
                },
                constraints: table =>
                {
                    // With the Sqlite:Autoincrement annotation, SQLite gives each new row an Id
                    // larger than any used before in the table, so the Ids of deleted rows are not
                    // handed out again.
                    _ = table.PrimaryKey("PK_BinaryFiles", x => x.Id);
                    // Because AttachmentId is non-null, every BinaryFiles row needs an existing
                    // Attachments row, and deleting that attachment deletes the file row together
                    // with its content.
                    _ = table.ForeignKey(
                        name: "FK_BinaryFiles_Attachments_AttachmentId",
                        column: x => x.AttachmentId,
                        principalTable: "Attachments",
                        principalColumn: "Id",
                        onDelete: Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Cascade
                    );
                }
            );

            // FirstConnection, LastConnection and Duration are non-null, so every insert must
            // supply values for them.
            _ = migrationBuilder.CreateTable(
                name: "LicenceAccounts",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false).Annotation("Sqlite:Autoincrement", true),
                    CreatedOn = table.Column<System.DateTime>(nullable: false),
                    LastModifiedOn = table.Column<System.DateTime>(nullable: false),
                    PersonId = table.Column<int>(nullable: false),
                    FirstConnection = table.Column<System.DateTime>(nullable: false),
                    LastConnection = table.Column<System.DateTime>(nullable: false),
                    Duration = table.Column<long>(nullable: false)
                },
                constraints: table =>
                {
                    _ = table.PrimaryKey("PK_LicenceAccounts", x => x.Id);
                    _ = table.ForeignKey(
                        name: "FK_LicenceAccounts_People_PersonId",
                        column: x => x.PersonId,
                        principalTable: "People",
                        principalColumn: "Id",
                        onDelete: Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Cascade
                    );
                }
            );

            // Validity is a non-null boolean, while LicenceType, RegistrationKey and Status may be
            // null.
            _ = migrationBuilder.CreateTable(
                name: "LicenceClients",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false).Annotation("Sqlite:Autoincrement", true),
                    CreatedOn = table.Column<System.DateTime>(nullable: false),
                    LastModifiedOn = table.Column<System.DateTime>(nullable: false),
                    SettingStorageElementId = table.Column<int>(nullable: false),
                    ActivationDate = table.Column<System.DateTime>(nullable: false),
                    LicenceType = table.Column<string>(nullable: true),
                    RegistrationKey = table.Column<string>(nullable: true),
                    Status = table.Column<string>(nullable: true),
                    Validity = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    _ = table.PrimaryKey("PK_LicenceClients", x => x.Id);
                    _ = table.ForeignKey(
                        name: "FK_LicenceClients_SettingStorageElements_SettingStorageElementId",
                        column: x => x.SettingStorageElementId,
                        principalTable: "SettingStorageElements",
                        principalColumn: "Id",
                        onDelete: Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Cascade
                    );
                }
            );

            // Only the parent key and the timestamps are required here, and Email, Name and
            // Surname may all be null.
            _ = migrationBuilder.CreateTable(
                name: "LicenceSignings",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false).Annotation("Sqlite:Autoincrement", true),
                    CreatedOn = table.Column<System.DateTime>(nullable: false),
                    LastModifiedOn = table.Column<System.DateTime>(nullable: false),
                    SettingStorageElementId = table.Column<int>(nullable: false),
                    Email = table.Column<string>(nullable: true),
                    Name = table.Column<string>(nullable: true),
                    Surname = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    _ = table.PrimaryKey("PK_LicenceSignings", x => x.Id);
                    _ = table.ForeignKey(
                        name: "FK_LicenceSignings_SettingStorageElements_SettingStorageElementId",
                        column: x => x.SettingStorageElementId,
                        principalTable: "SettingStorageElements",
                        principalColumn: "Id",
                        onDelete: Microsoft.EntityFrameworkCore.Migrations.ReferentialAction.Cascade
                    );
                }
            );

            // Making AttachmentId unique turns the link to Attachments into a one-to-one link, so
            // inserting a second file row for the same attachment fails.
            _ = migrationBuilder.CreateIndex(
                    name: "IX_BinaryFiles_AttachmentId",
                    table: "BinaryFiles",
                    column: "AttachmentId",
                    unique: true
                );

            // In the same way, each person can have at most one LicenceAccounts row.
            _ = migrationBuilder.CreateIndex(
                    name: "IX_LicenceAccounts_PersonId",
                    table: "LicenceAccounts",
                    column: "PersonId",
                    unique: true
                );

            // One settings element can carry at most one LicenceClients row. Because each table
            // has its own index, this limit is separate from the one on LicenceSignings.
            _ = migrationBuilder.CreateIndex(
                    name: "IX_LicenceClients_SettingStorageElementId",
                    table: "LicenceClients",
                    column: "SettingStorageElementId",
                    unique: true
                );

            _ = migrationBuilder.CreateIndex(
                    name: "IX_LicenceSignings_SettingStorageElementId",
                    table: "LicenceSignings",
                    column: "SettingStorageElementId",
                    unique: true
                );
        }

        /// <summary>
        /// Dropping a table also removes its keys and indexes. So only the two foreign keys added
        /// to tables that stay in place need explicit drops.
        /// </summary>
        protected override void Down(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
        {
            // Only the constraint goes, and the Widgets table and its DashboardId column remain,
            // as do Records and AttachmentId below.
            _ = migrationBuilder.DropForeignKey(name: "FK_Widgets_Dashboards_DashboardId", table: "Widgets");

            _ = migrationBuilder.DropForeignKey(name: "FK_Records_Attachments_AttachmentId", table: "Records");

            // No table in this migration references any of these four tables, so the order in
            // which they are dropped does not matter.
            _ = migrationBuilder.DropTable(name: "BinaryFiles");

            _ = migrationBuilder.DropTable(name: "LicenceAccounts");

            _ = migrationBuilder.DropTable(name: "LicenceClients");

            _ = migrationBuilder.DropTable(name: "LicenceSignings");
        }
    }
}
