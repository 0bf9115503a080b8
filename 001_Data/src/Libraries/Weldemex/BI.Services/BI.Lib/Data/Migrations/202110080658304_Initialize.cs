namespace Weldemex.BI.Data
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed partial class Initialize : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Initialize));
        
        public override void Down()
        {
            DropForeignKey("dbo.SpreadsheetUsers", "SpreadsheetId", "dbo.Spreadsheets");
            DropForeignKey("dbo.SpreadsheetTeams", "SpreadsheetId", "dbo.Spreadsheets");
            DropForeignKey("dbo.SpreadsheetFiles", "Id", "dbo.Spreadsheets");
            DropForeignKey("dbo.SpreadheetDataSources", "SpreadsheetId", "dbo.Spreadsheets");
            DropForeignKey("dbo.ReportUsers", "ReportId", "dbo.Reports");
            DropForeignKey("dbo.ReportTeams", "Report_Id", "dbo.Reports");
            DropForeignKey("dbo.ReportData", "Id", "dbo.Reports");
            DropForeignKey("dbo.NotificationTargets", "NotificationId", "dbo.Notifications");
            DropForeignKey("dbo.NotificationUsers", "NotificationId", "dbo.Notifications");
            DropForeignKey("dbo.NotificationTeams", "NotificationId", "dbo.Notifications");
            DropForeignKey("dbo.DispatchHistories", "NotificationId", "dbo.Notifications");
            DropForeignKey("dbo.NotificationAttachments", "NotificationId", "dbo.Notifications");
            DropForeignKey("dbo.CatalogElements", "CatalogId", "dbo.Catalogs");
            DropForeignKey("dbo.DataSourceUsers", "DataSourceId", "dbo.DataSources");
            DropForeignKey("dbo.DataSourceTeams", "DataSourceId", "dbo.DataSources");
            DropForeignKey("dbo.AnalysisUser", "AnalysisId", "dbo.Analysis");
            DropForeignKey("dbo.AnalysisTeam", "AnalysisId", "dbo.Analysis");
            DropForeignKey("dbo.AnalysisData", "Id", "dbo.Analysis");
            DropIndex("dbo.SpreadsheetUsers", new[] { "SpreadsheetId" });
            DropIndex("dbo.SpreadsheetTeams", new[] { "SpreadsheetId" });
            DropIndex("dbo.SpreadsheetFiles", new[] { "Id" });
            DropIndex("dbo.SpreadheetDataSources", new[] { "SpreadsheetId" });
            DropIndex("dbo.ReportUsers", new[] { "ReportId" });
            DropIndex("dbo.ReportTeams", new[] { "Report_Id" });
            DropIndex("dbo.ReportData", new[] { "Id" });
            DropIndex("dbo.NotificationTargets", new[] { "NotificationId" });
            DropIndex("dbo.NotificationUsers", new[] { "NotificationId" });
            DropIndex("dbo.NotificationTeams", new[] { "NotificationId" });
            DropIndex("dbo.DispatchHistories", new[] { "NotificationId" });
            DropIndex("dbo.NotificationAttachments", new[] { "NotificationId" });
            DropIndex("dbo.CatalogElements", new[] { "CatalogId" });
            DropIndex("dbo.DataSourceUsers", new[] { "DataSourceId" });
            DropIndex("dbo.DataSourceTeams", new[] { "DataSourceId" });
            DropIndex("dbo.AnalysisUser", new[] { "AnalysisId" });
            DropIndex("dbo.AnalysisTeam", new[] { "AnalysisId" });
            DropIndex("dbo.AnalysisData", new[] { "Id" });
            DropTable("dbo.UserSettings");
            DropTable("dbo.UserMenuElements");
            DropTable("dbo.SpreadsheetUsers");
            DropTable("dbo.SpreadsheetTeams");
            DropTable("dbo.SpreadsheetFiles");
            DropTable("dbo.Spreadsheets");
            DropTable("dbo.SpreadheetDataSources");
            DropTable("dbo.ReportUsers");
            DropTable("dbo.ReportTeams");
            DropTable("dbo.ReportData");
            DropTable("dbo.Reports");
            DropTable("dbo.NotificationTargets");
            DropTable("dbo.NotificationUsers");
            DropTable("dbo.NotificationTeams");
            DropTable("dbo.DispatchHistories");
            DropTable("dbo.Notifications");
            DropTable("dbo.NotificationAttachments");
            DropTable("dbo.LogEntriesDesktop");
            DropTable("dbo.DataSourceConnections");
            DropTable("dbo.CatalogElements");
            DropTable("dbo.Catalogs");
            DropTable("dbo.DataSourceUsers");
            DropTable("dbo.DataSourceTeams");
            DropTable("dbo.DataSources");
            DropTable("dbo.AnalysisUser");
            DropTable("dbo.AnalysisTeam");
            DropTable("dbo.AnalysisData");
            DropTable("dbo.Analysis");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "202110080658304_Initialize"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
