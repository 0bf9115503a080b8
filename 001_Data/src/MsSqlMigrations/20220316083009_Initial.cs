/*
 * Describes to Entity Framework Core the SQL Server schema of the Initial migration, building the
 * model from entity type names rather than from entity classes. BuildTargetModel works in two
 * passes. The first declares each entity's columns, key, indexes and table name. The second adds
 * the foreign keys between them, so every relationship names types that already exist in the
 * model. Analyses, reports, spreadsheets, notifications and data sources each get team and user
 * join tables, and three of them also get a one-to-one table holding a binary payload. EF Core
 * compares this model with the current one when the next migration is added, so it has to keep
 * matching the tables this migration creates.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Weldemex.BI.Data.Migrations.MsSql
{
    public partial class Initial : Migration
    {
        #region Methods

        /// <summary>
        /// Only describes the model on the given ModelBuilder and runs no SQL itself. Entities,
        /// properties and navigations are all named by strings, so renaming a model class does not
        /// change this description. That also means nothing here is checked against the current
        /// classes when the project compiles.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            // Settings for the whole model. Identifiers are capped at 128 characters, which is SQL
            // Server's limit. Integer keys generated on add become IDENTITY columns unless a
            // property overrides this; each Id below repeats that choice explicitly.
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.23")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

            // An analysis row must belong to exactly one data source through DataSourceId. Its
            // binary content lives in the separate AnalysisData table, not in this row.
            modelBuilder.Entity("Weldemex.BI.Data.Model.Analysis", b =>
                {
                    // The database fills Id from an IDENTITY sequence on insert. EF treats 0 as
                    // not yet assigned and reads the real value back after SaveChanges, so code
                    // must not set Id on new rows. The same pattern holds for every single-column
                    // Id key in this model.
                    b.Property<Int32>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    // IsRequired makes the column NOT NULL, so inserts without an author fail.
                    // Being nvarchar(max), it cannot be an index key column in SQL Server without
                    // changing its type.
                    b.Property<String>("AuthorId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    // datetime2 keeps the full DateTime range and sub-second precision, unlike the
                    // smalldatetime used for Notification.Date further down.
                    b.Property<DateTime>("CreateDate")
                        .HasColumnType("datetime2");

                    // A non-nullable int. Every analysis must name a data source, and the Restrict
                    // relationship in the second pass makes the database check that it exists.
                    b.Property<Int32>("DataSourceId")
                        .HasColumnType("int");

                    b.Property<String>("Description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Boolean>("Edit")
                        .HasColumnType("bit");

                    // Also NOT NULL, so inserts must supply a modification author as well as
                    // AuthorId, even before anyone has modified the row.
                    b.Property<String>("ModificationAuthorId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("ModificationDate")
                        .HasColumnType("datetime2");

                    b.Property<String>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    // A non-unique index on the foreign key. Many analyses may share one data
                    // source, and deletes of a data source look up referencing rows through this
                    // index.
                    b.HasIndex("DataSourceId");

                    b.ToTable("Analysis");
                });

            // Keeps an analysis's binary content in its own table. Queries on Analysis do not read
            // the blob unless AnalysisData is loaded too.
            modelBuilder.Entity("Weldemex.BI.Data.Model.AnalysisData", b =>
                {
                    b.Property<Int32>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<Int32>("AnalysisId")
                        .HasColumnType("int");

                    // varbinary(max) is nullable, so a data row can exist with no content at all.
                    b.Property<Byte[]>("Data")
                        .HasColumnType("varbinary(max)");

                    b.HasKey("Id");

                    // The unique index allows at most one AnalysisData row per analysis, and this
                    // is what makes the relation one-to-one. A second row with the same
                    // AnalysisId, say two rows for analysis 7, fails with a duplicate key error.
                    b.HasIndex("AnalysisId")
                        .IsUnique();

                    b.ToTable("AnalysisData");
                });

            // Join table that shares an analysis with a team, storing the Edit flag for each
            // pairing.
            modelBuilder.Entity("Weldemex.BI.Data.Model.AnalysisTeam", b =>
                {
                    // No relationship is configured for TeamId in this model, so the database
                    // accepts any integer here, including 0.
                    b.Property<Int32>("TeamId")
                        .HasColumnType("int");

                    b.Property<Int32>("AnalysisId")
                        .HasColumnType("int");

                    b.Property<Boolean>("Edit")
                        .HasColumnType("bit");

                    // Composite key, so a team can be linked to a given analysis only once. The
                    // key's index leads with TeamId, so the separate AnalysisId index below serves
                    // lookups and cascade deletes coming from the analysis side.
                    b.HasKey("TeamId", "AnalysisId");

                    b.HasIndex("AnalysisId");

                    b.ToTable("AnalysisTeam");
                });

            // Same shape as AnalysisTeam, but keyed by a string user identifier instead of an
            // integer team.
            modelBuilder.Entity("Weldemex.BI.Data.Model.AnalysisUser", b =>
                {
                    // nvarchar(450) instead of max because the column is part of the primary key,
                    // and SQL Server cannot index nvarchar(max). A user identifier longer than 450
                    // characters is rejected when saved.
                    b.Property<String>("UserId")
                        .HasColumnType("nvarchar(450)");

                    b.Property<Int32>("AnalysisId")
                        .HasColumnType("int");

                    b.Property<Boolean>("Edit")
                        .HasColumnType("bit");

                    // One row per user and analysis pair. Inserting the same pair twice violates
                    // the key rather than updating the Edit flag.
                    b.HasKey("UserId", "AnalysisId");

                    b.HasIndex("AnalysisId");

                    b.ToTable("AnalysisUser");
                });

            // Catalog has no foreign keys in this model. ParentId and GroupId are plain
            // non-nullable integers with no index, so the database never checks that they point at
            // existing rows, and every row must carry some value for both.
            modelBuilder.Entity("Weldemex.BI.Data.Model.Catalog", b =>
                {
                    b.Property<Int32>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<String>("AuthorId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreateDate")
                        .HasColumnType("datetime2");

                    b.Property<String>("Description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Boolean>("Edit")
                        .HasColumnType("bit");

                    b.Property<Int32>("GroupId")
                        .HasColumnType("int");

                    b.Property<String>("ModificationAuthorId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("ModificationDate")
                        .HasColumnType("datetime2");

                    b.Property<String>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<Int32>("ParentId")
                        .HasColumnType("int");

                    b.Property<Int32>("Type")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.ToTable("Catalog");
                });

            // Places an element into a catalog. Only CatalogId is tied to another table. ElementId
            // and Type are bare integers, so the database does not check the element they refer
            // to.
            modelBuilder.Entity("Weldemex.BI.Data.Model.CatalogElement", b =>
                {
                    b.Property<Int32>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<Int32>("CatalogId")
                        .HasColumnType("int");

                    b.Property<Int32>("ElementId")
                        .HasColumnType("int");

                    b.Property<Int32>("Type")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    // Index on the foreign key, used when listing a catalog's elements and when a
                    // catalog delete cascades into this table.
                    b.HasIndex("CatalogId");

                    b.ToTable("CatalogElement");
                });

            // Mapped to the table ApplicationDataSources, not to a table named after the entity.
            // Besides the audit columns it holds two nullable binary payloads, Data and ParamData,
            // and a nullable free-text Type.
            modelBuilder.Entity("Weldemex.BI.Data.Model.DataSource", b =>
                {
                    b.Property<Int32>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    // NOT NULL, like the other author columns on the main content entities;
                    // DataSourceArchive below is the exception.
                    b.Property<String>("AuthorId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreateDate")
                        .HasColumnType("datetime2");

                    b.Property<Byte[]>("Data")
                        .HasColumnType("varbinary(max)");

                    b.Property<String>("Description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Boolean>("Edit")
                        .HasColumnType("bit");

                    b.Property<Boolean>("IsArchive")
                        .HasColumnType("bit");

                    b.Property<String>("ModificationAuthorId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("ModificationDate")
                        .HasColumnType("datetime2");

                    b.Property<String>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<Byte[]>("ParamData")
                        .HasColumnType("varbinary(max)");

                    b.Property<String>("Type")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.ToTable("ApplicationDataSources");
                });

            // Each row keeps one binary snapshot of a data source with its Date. Unlike the main
            // entities, AuthorId is nullable here, so rows can be written without an author.
            modelBuilder.Entity("Weldemex.BI.Data.Model.DataSourceArchive", b =>
                {
                    b.Property<Int32>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<String>("AuthorId")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Byte[]>("Data")
                        .HasColumnType("varbinary(max)");

                    b.Property<Int32>("DataSourceId")
                        .HasColumnType("int");

                    b.Property<DateTime>("Date")
                        .HasColumnType("datetime2");

                    b.HasKey("Id");

                    // Indexed so that a data source's archive rows can be found, and so that the
                    // Restrict check on deleting a data source can be answered without a scan.
                    b.HasIndex("DataSourceId");

                    b.ToTable("DataSourceArchives");
                });

            // Stands alone: no relationship in this model references it. Both Name and the binary
            // ConnectionData are nullable, so an empty row is valid.
            modelBuilder.Entity("Weldemex.BI.Data.Model.DataSourceConnection", b =>
                {
                    b.Property<Int32>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<Byte[]>("ConnectionData")
                        .HasColumnType("varbinary(max)");

                    b.Property<String>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.ToTable("DataSourceConnection");
                });

            // Unlike the other team join tables this one has no Edit column, so the pairing itself
            // is the only stored fact.
            modelBuilder.Entity("Weldemex.BI.Data.Model.DataSourceTeam", b =>
                {
                    b.Property<Int32>("TeamId")
                        .HasColumnType("int");

                    b.Property<Int32>("DataSourceId")
                        .HasColumnType("int");

                    b.HasKey("TeamId", "DataSourceId");

                    b.HasIndex("DataSourceId");

                    b.ToTable("DataSourceTeam");
                });

            modelBuilder.Entity("Weldemex.BI.Data.Model.DataSourceUser", b =>
                {
                    // This is the only user key that states HasMaxLength(450) explicitly. The
                    // column type is still nvarchar(450), the same as the other user join tables.
                    // The table name is the plural DataSourceUsers.
                    b.Property<String>("UserId")
                        .HasMaxLength(450)
                        .HasColumnType("nvarchar(450)");

                    b.Property<Int32>("DataSourceId")
                        .HasColumnType("int");

                    // Composite key of user and data source, so a user is linked to a given data
                    // source at most once.
                    b.HasKey("UserId", "DataSourceId");

                    b.HasIndex("DataSourceId");

                    b.ToTable("DataSourceUsers");
                });

            // One row per event for a notification, holding EventDateTime, two flags and nullable
            // error text. The entity itself has no navigation back to its notification; see the
            // relationship in the second pass.
            modelBuilder.Entity("Weldemex.BI.Data.Model.DispatchHistory", b =>
                {
                    b.Property<Int32>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<Boolean>("DispatchConfirmed")
                        .HasColumnType("bit");

                    b.Property<String>("DispatchError")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("EventDateTime")
                        .HasColumnType("datetime2");

                    b.Property<Int32>("NotificationId")
                        .HasColumnType("int");

                    b.Property<Boolean>("SendNow")
                        .HasColumnType("bit");

                    b.HasKey("Id");

                    // Index on the foreign key, so a notification's history can be listed and
                    // cascaded on delete without scanning the table.
                    b.HasIndex("NotificationId");

                    b.ToTable("DispatchHistory");
                });

            // A standalone table, LogEntriesDesktop. Every column except Id is nullable
            // nvarchar(max), including Date, which is stored as text. Ordering by it is by string
            // order, not by time, unless every writer uses one sortable format.
            modelBuilder.Entity("Weldemex.BI.Data.Model.LogEntry", b =>
                {
                    b.Property<Int32>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<String>("CallSite")
                        .HasColumnType("nvarchar(max)");

                    b.Property<String>("Date")
                        .HasColumnType("nvarchar(max)");

                    b.Property<String>("Exception")
                        .HasColumnType("nvarchar(max)");

                    b.Property<String>("Level")
                        .HasColumnType("nvarchar(max)");

                    b.Property<String>("Logger")
                        .HasColumnType("nvarchar(max)");

                    b.Property<String>("MachineName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<String>("Message")
                        .HasColumnType("nvarchar(max)");

                    b.Property<String>("StackTrace")
                        .HasColumnType("nvarchar(max)");

                    b.Property<String>("Thread")
                        .HasColumnType("nvarchar(max)");

                    b.Property<String>("Username")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.ToTable("LogEntriesDesktop");
                });

            // The notification entity. Three of its properties map to columns with SQL-specific
            // types or renamed columns, shown below.
            modelBuilder.Entity("Weldemex.BI.Data.Model.Notification", b =>
                {
                    b.Property<Int32>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<String>("AuthorId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<String>("Content")
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreateDate")
                        .HasColumnType("datetime2");

                    // smalldatetime rounds to the nearest minute and covers a much narrower year
                    // range than DateTime. A value of 10:15:40 is stored as 10:16, seconds are
                    // lost, and dates outside the range fail on save.
                    b.Property<DateTime>("Date")
                        .HasColumnType("smalldatetime")
                        .HasColumnName("Date");

                    // The property DaysOfWeekAsString is stored in the column DaysOfWeek, so raw
                    // SQL must use the column name. TypeAsString maps to the column Type in the
                    // same way.
                    b.Property<String>("DaysOfWeekAsString")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("DaysOfWeek");

                    // smallint holds values from -32768 to 32767. An Int16 property can never
                    // exceed that, so no overflow happens between the entity and the column.
                    b.Property<Int16>("DelayBetweenPeriods")
                        .HasColumnType("smallint");

                    b.Property<String>("Description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Boolean>("Edit")
                        .HasColumnType("bit");

                    // The TimeSpan goes into SQL time, which only holds a time of day from 00:00
                    // up to just under 24 hours. A TimeSpan of one day or more, or a negative one,
                    // cannot be saved.
                    b.Property<TimeSpan>("Hour")
                        .HasColumnType("time");

                    b.Property<Boolean>("IsActive")
                        .HasColumnType("bit");

                    b.Property<Boolean>("IsToSendNow")
                        .HasColumnType("bit");

                    b.Property<String>("ModificationAuthorId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("ModificationDate")
                        .HasColumnType("datetime2");

                    b.Property<String>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    // Also smallint, with the same -32768 to 32767 range as DelayBetweenPeriods.
                    b.Property<Int16>("PeriodNr")
                        .HasColumnType("smallint");

                    b.Property<String>("Title")
                        .HasColumnType("nvarchar(max)");

                    // Stored in the column Type, as noted for DaysOfWeek. Raw SQL against
                    // Notifications sees Type, not TypeAsString.
                    b.Property<String>("TypeAsString")
                        .HasColumnType("nvarchar(max)")
                        .HasColumnName("Type");

                    b.HasKey("Id");

                    b.ToTable("Notifications");
                });

            // Only NotificationId is backed by a relationship. DocumentId, Format and Type are
            // bare integers that the database does not check against any table.
            modelBuilder.Entity("Weldemex.BI.Data.Model.NotificationAttachment", b =>
                {
                    b.Property<Int32>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<Int32>("DocumentId")
                        .HasColumnType("int");

                    b.Property<Int32>("Format")
                        .HasColumnType("int");

                    b.Property<Int32>("NotificationId")
                        .HasColumnType("int");

                    b.Property<Int32>("Type")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("NotificationId");

                    b.ToTable("NotificationAttachments");
                });

            // Each target row carries a nullable Name and an integer Type. On the Notification
            // side these rows are reached through the collection named Users, declared in the
            // second pass.
            modelBuilder.Entity("Weldemex.BI.Data.Model.NotificationTarget", b =>
                {
                    b.Property<Int32>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<String>("Name")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Int32>("NotificationId")
                        .HasColumnType("int");

                    b.Property<Int32>("Type")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("NotificationId");

                    b.ToTable("NotificationTargets");
                });

            // Team sharing for notifications, with an Edit flag per pairing and a composite key of
            // team and notification.
            modelBuilder.Entity("Weldemex.BI.Data.Model.NotificationTeam", b =>
                {
                    b.Property<Int32>("TeamId")
                        .HasColumnType("int");

                    b.Property<Int32>("NotificationId")
                        .HasColumnType("int");

                    b.Property<Boolean>("Edit")
                        .HasColumnType("bit");

                    b.HasKey("TeamId", "NotificationId");

                    b.HasIndex("NotificationId");

                    b.ToTable("NotificationTeam");
                });

            // User sharing for notifications, keyed by a user string capped at 450 characters
            // because it is part of the primary key.
            modelBuilder.Entity("Weldemex.BI.Data.Model.NotificationUser", b =>
                {
                    b.Property<String>("UserId")
                        .HasColumnType("nvarchar(450)");

                    b.Property<Int32>("NotificationId")
                        .HasColumnType("int");

                    b.Property<Boolean>("Edit")
                        .HasColumnType("bit");

                    b.HasKey("UserId", "NotificationId");

                    b.HasIndex("NotificationId");

                    b.ToTable("NotificationUser");
                });

            // CatalogId is a plain non-nullable integer with no index or relationship here, so the
            // database does not check a report's catalog, and every report needs some value.
            modelBuilder.Entity("Weldemex.BI.Data.Model.Report", b =>
                {
                    b.Property<Int32>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<String>("AuthorId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<Int32>("CatalogId")
                        .HasColumnType("int");

                    b.Property<DateTime>("CreateDate")
                        .HasColumnType("datetime2");

                    b.Property<String>("Description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Boolean>("Edit")
                        .HasColumnType("bit");

                    b.Property<String>("ModificationAuthorId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("ModificationDate")
                        .HasColumnType("datetime2");

                    b.Property<String>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.ToTable("Report");
                });

            // Holds a report's binary content. Like AnalysisData, it is kept apart so report rows
            // can be read without the blob.
            modelBuilder.Entity("Weldemex.BI.Data.Model.ReportData", b =>
                {
                    b.Property<Int32>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<Byte[]>("Data")
                        .HasColumnType("varbinary(max)");

                    b.Property<Int32>("ReportId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    // The unique index allows at most one data row per report, which makes the
                    // Report to ReportData relation one-to-one.
                    b.HasIndex("ReportId")
                        .IsUnique();

                    b.ToTable("ReportData");
                });

            // Links a report to a data source and carries its own name, description and audit
            // columns. Both foreign keys are indexed, because deletes and lookups from either side
            // go through one of them.
            modelBuilder.Entity("Weldemex.BI.Data.Model.ReportDataSource", b =>
                {
                    b.Property<Int32>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<String>("AuthorId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreateDate")
                        .HasColumnType("datetime2");

                    b.Property<Int32>("DataSourceId")
                        .HasColumnType("int");

                    b.Property<String>("Description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Boolean>("Edit")
                        .HasColumnType("bit");

                    b.Property<String>("ModificationAuthorId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("ModificationDate")
                        .HasColumnType("datetime2");

                    b.Property<String>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<Int32>("ReportId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("DataSourceId");

                    b.HasIndex("ReportId");

                    b.ToTable("ReportDataSource");
                });

            // The key is TeamId plus ReporId, while the relationship and index below use the
            // separate ReportId column. Both are non-nullable ints, so inserts must fill each of
            // them, and uniqueness is checked only on TeamId with ReporId.
            modelBuilder.Entity("Weldemex.BI.Data.Model.ReportTeam", b =>
                {
                    b.Property<Int32>("TeamId")
                        .HasColumnType("int");

                    b.Property<Int32>("ReporId")
                        .HasColumnType("int");

                    b.Property<Boolean>("Edit")
                        .HasColumnType("bit");

                    b.Property<Int32>("ReportId")
                        .HasColumnType("int");

                    b.HasKey("TeamId", "ReporId");

                    // The index covers ReportId, the column the Report relationship uses, not the
                    // ReporId key column.
                    b.HasIndex("ReportId");

                    b.ToTable("ReportTeam");
                });

            // User sharing for reports, with the same composite key pattern as the other user join
            // tables.
            modelBuilder.Entity("Weldemex.BI.Data.Model.ReportUser", b =>
                {
                    b.Property<String>("UserId")
                        .HasColumnType("nvarchar(450)");

                    b.Property<Int32>("ReportId")
                        .HasColumnType("int");

                    b.Property<Boolean>("Edit")
                        .HasColumnType("bit");

                    b.HasKey("UserId", "ReportId");

                    b.HasIndex("ReportId");

                    b.ToTable("ReportUser");
                });

            // Binds a data source to a spreadsheet. It has the usual audit columns, two required
            // foreign keys, and nullable text, binary and integer fields that no relationship
            // touches.
            modelBuilder.Entity("Weldemex.BI.Data.Model.SpreadheetDataSource", b =>
                {
                    b.Property<Int32>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<String>("AuthorId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreateDate")
                        .HasColumnType("datetime2");

                    b.Property<Int32>("DataSourceId")
                        .HasColumnType("int");

                    b.Property<String>("DataSourceTableName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<String>("Description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Boolean>("Edit")
                        .HasColumnType("bit");

                    b.Property<String>("ModificationAuthorId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("ModificationDate")
                        .HasColumnType("datetime2");

                    b.Property<String>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<String>("ObjectName")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Byte[]>("ParamData")
                        .HasColumnType("varbinary(max)");

                    b.Property<Int32>("SpreadsheetId")
                        .HasColumnType("int");

                    b.Property<Int32>("XLObjectType")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    // Both foreign keys are indexed. The DataSourceId index also serves the
                    // Restrict check when a data source is deleted.
                    b.HasIndex("DataSourceId");

                    b.HasIndex("SpreadsheetId");

                    b.ToTable("SpreadheetDataSource");
                });

            // The spreadsheet entity holds only descriptive and audit columns. Its file content
            // lives in SpreadsheetFile.
            modelBuilder.Entity("Weldemex.BI.Data.Model.Spreadsheet", b =>
                {
                    b.Property<Int32>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<String>("AuthorId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("CreateDate")
                        .HasColumnType("datetime2");

                    b.Property<String>("Description")
                        .HasColumnType("nvarchar(max)");

                    b.Property<Boolean>("Edit")
                        .HasColumnType("bit");

                    b.Property<String>("ModificationAuthorId")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<DateTime>("ModificationDate")
                        .HasColumnType("datetime2");

                    b.Property<String>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.ToTable("Spreadsheet");
                });

            // The spreadsheet's binary file, kept in a separate one-to-one table.
            modelBuilder.Entity("Weldemex.BI.Data.Model.SpreadsheetFile", b =>
                {
                    b.Property<Int32>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<Byte[]>("Data")
                        .HasColumnType("varbinary(max)");

                    b.Property<Int32>("SpreadsheetId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    // The unique index allows at most one file row per spreadsheet. A second row
                    // for the same SpreadsheetId fails.
                    b.HasIndex("SpreadsheetId")
                        .IsUnique();

                    b.ToTable("SpreadsheetFile");
                });

            // Team sharing for spreadsheets, with an Edit flag per pairing.
            modelBuilder.Entity("Weldemex.BI.Data.Model.SpreadsheetTeam", b =>
                {
                    b.Property<Int32>("TeamId")
                        .HasColumnType("int");

                    b.Property<Int32>("SpreadsheetId")
                        .HasColumnType("int");

                    b.Property<Boolean>("Edit")
                        .HasColumnType("bit");

                    b.HasKey("TeamId", "SpreadsheetId");

                    b.HasIndex("SpreadsheetId");

                    b.ToTable("SpreadsheetTeam");
                });

            // User sharing for spreadsheets, keyed by a user string capped at 450 characters.
            modelBuilder.Entity("Weldemex.BI.Data.Model.SpreadsheetUser", b =>
                {
                    b.Property<String>("UserId")
                        .HasColumnType("nvarchar(450)");

                    b.Property<Int32>("SpreadsheetId")
                        .HasColumnType("int");

                    b.Property<Boolean>("Edit")
                        .HasColumnType("bit");

                    b.HasKey("UserId", "SpreadsheetId");

                    b.HasIndex("SpreadsheetId");

                    b.ToTable("SpreadsheetUser");
                });

            // Per-user menu entries. UserId here is nullable nvarchar(max) with no index, so
            // lookups by user scan the table. ElementId and Type are not checked against any
            // table.
            modelBuilder.Entity("Weldemex.BI.Data.Model.UserMenuElement", b =>
                {
                    b.Property<Int32>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<Int32>("ElementId")
                        .HasColumnType("int");

                    b.Property<Int32>("Type")
                        .HasColumnType("int");

                    b.Property<String>("UserId")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.ToTable("UserMenu");
                });

            // No index or key makes UserId unique, so the database allows several settings rows
            // for one user, or rows with no user at all.
            modelBuilder.Entity("Weldemex.BI.Data.Model.UserSettings", b =>
                {
                    b.Property<Int32>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int")
                        .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

                    b.Property<Boolean>("ActiveModel")
                        .HasColumnType("bit");

                    b.Property<Boolean>("SortUsers")
                        .HasColumnType("bit");

                    b.Property<String>("UserId")
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.ToTable("UserSettings");
                });

            // Second pass, the relationships. Restrict means a data source cannot be deleted while
            // any analysis points at it. For example, deleting data source 5 while analysis 12 has
            // DataSourceId 5 fails. Deleting analysis 12 first lets it go through, provided
            // nothing else references data source 5.
            modelBuilder.Entity("Weldemex.BI.Data.Model.Analysis", b =>
                {
                    b.HasOne("Weldemex.BI.Data.Model.DataSource", "DataSource")
                        .WithMany("Analysis")
                        .HasForeignKey("DataSourceId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            // One-to-one with the foreign key on AnalysisData. The dependent type is named
            // explicitly because WithOne alone leaves either side able to hold the key. Deleting
            // an analysis deletes its data row.
            modelBuilder.Entity("Weldemex.BI.Data.Model.AnalysisData", b =>
                {
                    b.HasOne("Weldemex.BI.Data.Model.Analysis", "Analysis")
                        .WithOne("AnalysisData")
                        .HasForeignKey("Weldemex.BI.Data.Model.AnalysisData", "AnalysisId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Cascade, so deleting an analysis also removes its team sharing rows. This is why the
            // AnalysisId index exists alongside the TeamId-first key.
            modelBuilder.Entity("Weldemex.BI.Data.Model.AnalysisTeam", b =>
                {
                    b.HasOne("Weldemex.BI.Data.Model.Analysis", "Analysis")
                        .WithMany("Teams")
                        .HasForeignKey("AnalysisId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Cascade as well, so an analysis's user sharing rows disappear with it.
            modelBuilder.Entity("Weldemex.BI.Data.Model.AnalysisUser", b =>
                {
                    b.HasOne("Weldemex.BI.Data.Model.Analysis", "Analysis")
                        .WithMany("Users")
                        .HasForeignKey("AnalysisId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // WithMany takes no argument here, so Catalog has no collection of its elements and
            // only the element points back. Deleting a catalog removes its element rows.
            modelBuilder.Entity("Weldemex.BI.Data.Model.CatalogElement", b =>
                {
                    b.HasOne("Weldemex.BI.Data.Model.Catalog", "Catalog")
                        .WithMany()
                        .HasForeignKey("CatalogId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Archives also block deleting their data source. Together with the Analysis,
            // ReportDataSource and SpreadheetDataSource links, four Restrict relations must all be
            // cleared before a DataSource row can be deleted.
            modelBuilder.Entity("Weldemex.BI.Data.Model.DataSourceArchive", b =>
                {
                    b.HasOne("Weldemex.BI.Data.Model.DataSource", "DataSource")
                        .WithMany("Archives")
                        .HasForeignKey("DataSourceId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();
                });

            // Sharing rows cascade instead, so they vanish with the data source once the
            // restricting rows are gone.
            modelBuilder.Entity("Weldemex.BI.Data.Model.DataSourceTeam", b =>
                {
                    b.HasOne("Weldemex.BI.Data.Model.DataSource", "DataSource")
                        .WithMany("Teams")
                        .HasForeignKey("DataSourceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // User sharing rows for a data source cascade the same way as the team rows.
            modelBuilder.Entity("Weldemex.BI.Data.Model.DataSourceUser", b =>
                {
                    b.HasOne("Weldemex.BI.Data.Model.DataSource", "DataSource")
                        .WithMany("Users")
                        .HasForeignKey("DataSourceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // The null navigation name means DispatchHistory has no property back to its
            // notification. Only Notification.DispatchHistory reaches these rows, and they are
            // deleted along with the notification.
            modelBuilder.Entity("Weldemex.BI.Data.Model.DispatchHistory", b =>
                {
                    b.HasOne("Weldemex.BI.Data.Model.Notification", null)
                        .WithMany("DispatchHistory")
                        .HasForeignKey("NotificationId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Attachments are likewise reachable only from Notification.Attachments and cascade on
            // delete.
            modelBuilder.Entity("Weldemex.BI.Data.Model.NotificationAttachment", b =>
                {
                    b.HasOne("Weldemex.BI.Data.Model.Notification", null)
                        .WithMany("Attachments")
                        .HasForeignKey("NotificationId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // The inverse collection on Notification is named Users, even though it holds
            // NotificationTarget rows. It is separate from the NotificationUsers collection
            // configured below.
            modelBuilder.Entity("Weldemex.BI.Data.Model.NotificationTarget", b =>
                {
                    b.HasOne("Weldemex.BI.Data.Model.Notification", null)
                        .WithMany("Users")
                        .HasForeignKey("NotificationId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Team sharing rows do have a Notification navigation, and they cascade with the
            // notification.
            modelBuilder.Entity("Weldemex.BI.Data.Model.NotificationTeam", b =>
                {
                    b.HasOne("Weldemex.BI.Data.Model.Notification", "Notification")
                        .WithMany("NotificationTeams")
                        .HasForeignKey("NotificationId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // User sharing rows cascade too. Deleting a notification therefore clears history,
            // attachments, targets, teams and users in a single statement.
            modelBuilder.Entity("Weldemex.BI.Data.Model.NotificationUser", b =>
                {
                    b.HasOne("Weldemex.BI.Data.Model.Notification", "Notification")
                        .WithMany("NotificationUsers")
                        .HasForeignKey("NotificationId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // One-to-one from ReportData to Report, with the key column ReportId on the data row.
            // Deleting a report deletes its data.
            modelBuilder.Entity("Weldemex.BI.Data.Model.ReportData", b =>
                {
                    b.HasOne("Weldemex.BI.Data.Model.Report", "Report")
                        .WithOne("ReportData")
                        .HasForeignKey("Weldemex.BI.Data.Model.ReportData", "ReportId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Two required keys with different delete rules. Deleting the report removes these
            // link rows, while deleting the data source is refused as long as any link row
            // remains.
            modelBuilder.Entity("Weldemex.BI.Data.Model.ReportDataSource", b =>
                {
                    b.HasOne("Weldemex.BI.Data.Model.DataSource", "DataSource")
                        .WithMany("ReportDataSources")
                        .HasForeignKey("DataSourceId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.HasOne("Weldemex.BI.Data.Model.Report", "Report")
                        .WithMany("ReportDataSource")
                        .HasForeignKey("ReportId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Deleting a report cascades to its ReportTeam rows through ReportId, not through the
            // ReporId key column.
            modelBuilder.Entity("Weldemex.BI.Data.Model.ReportTeam", b =>
                {
                    b.HasOne("Weldemex.BI.Data.Model.Report", "Report")
                        .WithMany("Teams")
                        .HasForeignKey("ReportId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // User sharing rows for reports cascade with the report.
            modelBuilder.Entity("Weldemex.BI.Data.Model.ReportUser", b =>
                {
                    b.HasOne("Weldemex.BI.Data.Model.Report", "Report")
                        .WithMany("Users")
                        .HasForeignKey("ReportId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // The same split as ReportDataSource: deleting a spreadsheet cascades here, and
            // deleting a data source is blocked while these rows exist.
            modelBuilder.Entity("Weldemex.BI.Data.Model.SpreadheetDataSource", b =>
                {
                    b.HasOne("Weldemex.BI.Data.Model.DataSource", "DataSource")
                        .WithMany("SpreadheetDataSources")
                        .HasForeignKey("DataSourceId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.HasOne("Weldemex.BI.Data.Model.Spreadsheet", "Spreadsheet")
                        .WithMany("DataSources")
                        .HasForeignKey("SpreadsheetId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // One-to-one with the file table. Deleting a spreadsheet deletes its file row.
            modelBuilder.Entity("Weldemex.BI.Data.Model.SpreadsheetFile", b =>
                {
                    b.HasOne("Weldemex.BI.Data.Model.Spreadsheet", "Spreadsheet")
                        .WithOne("SpreadsheetFile")
                        .HasForeignKey("Weldemex.BI.Data.Model.SpreadsheetFile", "SpreadsheetId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // Team sharing rows for spreadsheets cascade with the spreadsheet.
            modelBuilder.Entity("Weldemex.BI.Data.Model.SpreadsheetTeam", b =>
                {
                    b.HasOne("Weldemex.BI.Data.Model.Spreadsheet", "Spreadsheet")
                        .WithMany("Teams")
                        .HasForeignKey("SpreadsheetId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            // User sharing rows cascade too, so deleting a spreadsheet removes its file, its data
            // source bindings and all of its sharing rows.
            modelBuilder.Entity("Weldemex.BI.Data.Model.SpreadsheetUser", b =>
                {
                    b.HasOne("Weldemex.BI.Data.Model.Spreadsheet", "Spreadsheet")
                        .WithMany("Users")
                        .HasForeignKey("SpreadsheetId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });
        }

        #endregion
    }
}
