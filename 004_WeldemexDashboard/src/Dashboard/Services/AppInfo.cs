/*
 * Gathers build and database facts once, when the object is constructed, for display. Version
 * comes from the "AppVersion" configuration key, and the environment comes from
 * ASPNETCORE_ENVIRONMENT. The data source and database name come from the EF Core connection.
 * Production hides everything but the version.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using System;
using Weldemex.Dashboard.Data;

namespace Weldemex.Dashboard.Services
{
    public class AppInfo : IAppInfo
    {
        public AppInfo(IConfiguration configuration, ApplicationDbContext context)
    {
            Version = configuration.GetValue<string>("AppVersion");
            Environment = System.Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT");
            var dbConnection = context.Database.GetDbConnection();
            DataSource = dbConnection.DataSource;
            Database = dbConnection.Database;

            if (!string.IsNullOrEmpty(Environment))
            {
                // The comparison is case-insensitive, so "Production" and "PROD" both take the
                // short form. A missing or empty environment falls through to the full details.
                switch (Environment.ToLowerInvariant())
    {
                    case "prod":
                    case "production":

                        Details = "Version: " + Version;
                        
                        return;
                }
            }

            // Details is an HTML fragment meant to be rendered as markup. Non-production builds
            // show the environment and the database location.
            Details = $"<div class=\"text-left\">Version: {Version}<br/>Environment: {Environment}<br/>DataSource: {DataSource}<br/>Database: {Database}</div>";
        }

        public string Version { get; private set; }
        public string Details { get; private set; }
        private string Environment { get; set; }
        private string DataSource { get; set; }
        private string Database { get; set; }
    }

}
