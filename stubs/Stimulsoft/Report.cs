// Stand-in for Stimulsoft Reports/Dashboards (not served here): a report is its name, guid, author, variables and an opaque
// definition (what the designer edits), saved and loaded as one JSON document. Nothing is rendered.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Stimulsoft.Report.Dictionary;

namespace Stimulsoft.Base
{
    public static class StiLicense
    {
        public static string Key { get; set; }
    }
}

namespace Stimulsoft.Report
{
    public class StiReport
    {
        public string Definition { get; set; }
        public string ReportName { get; set; }
        public string ReportGuid { get; set; } = Guid.NewGuid().ToString("N");
        public string ReportFile { get; set; }
        public string ReportAuthor { get; set; }
        public string Culture { get; set; }
        public bool CacheAllData { get; set; }
        public DateTime ReportChanged { get; set; }
        public DateTime ReportCreated { get; set; }
        public StiDictionary Dictionary { get; } = new StiDictionary();

        public static StiReport CreateNewDashboard() => new StiReport();

        public StiReport Load(byte[] bytes)
        {
            var document = JsonSerializer.Deserialize<Document>(bytes);
            (ReportName, ReportGuid, ReportAuthor, Definition) = (document.ReportName, document.ReportGuid ?? ReportGuid, document.ReportAuthor, document.Definition);
            Dictionary.Variables.Clear();
            // Every loaded variable gets the type string and its name as alias. Stimulsoft keeps
            // each variable's own type and alias from the report file.
            Dictionary.Variables.AddRange(document.Variables.Select(v => new StiVariable(v.Category, v.Name, v.Name, v.Description, typeof(string), v.Value, v.ReadOnly)));
            return this;
        }

        public void Save(Stream stream) => JsonSerializer.Serialize(stream, new Document
        {
            ReportName = ReportName, ReportGuid = ReportGuid, ReportAuthor = ReportAuthor, Definition = Definition,
            Variables = Dictionary.Variables.Select(v => new Document.Variable { Category = v.Category, Name = v.Name, Description = v.Description, Value = v.Value, ReadOnly = v.ReadOnly }).ToList()
        });

        public byte[] SaveToBytes()
        {
            using var stream = new MemoryStream();
            Save(stream);
            return stream.ToArray();
        }

        private class Document
        {
            public string ReportName { get; set; }
            public string ReportGuid { get; set; }
            public string ReportAuthor { get; set; }
            public string Definition { get; set; }
            public List<Variable> Variables { get; set; } = new();

            public class Variable
            {
                public string Category { get; set; }
                public string Name { get; set; }
                public string Description { get; set; }
                public string Value { get; set; }
                public bool ReadOnly { get; set; }
            }
        }
    }

    public static class StiOptions
    {
        public static class Designer
        {
            public static class MainMenu
            {
                public static bool ShowFilePageSaveAs { get; set; } = true;
                public static bool ShowFilePageOpen { get; set; } = true;
            }
        }

        public static class Services
        {
            public static List<StiDataAdapterService> DataAdapters { get; } = new List<StiDataAdapterService>();

            public static List<StiDatabase> Databases { get; } = new List<StiDatabase>();
        }
    }
}

namespace Stimulsoft.Report.Dictionary
{
    public class StiDictionary
    {
        public StiVariablesCollection Variables { get; } = new StiVariablesCollection();

        /// <summary>Data registered by the report's databases, by name.</summary>
        public Dictionary<string, System.Data.DataSet> DataStore { get; } = new Dictionary<string, System.Data.DataSet>();
    }

    public class StiVariablesCollection : List<StiVariable>
    {
        public bool Contains(string name) => this.Any(v => v.Name == name);

        public StiVariable this[string name] => this.FirstOrDefault(v => v.Name == name);
    }

    public class StiVariable
    {
        public StiVariable(string category, string name, string alias, string description, Type type, string value, bool readOnly)
        {
            Category = category; Name = name; Alias = alias; Description = description; Type = type; Value = value; ReadOnly = readOnly;
        }

        public string Category { get; set; }
        public string Name { get; set; }
        public string Alias { get; set; }
        public string Description { get; set; }
        public Type Type { get; set; }
        public string Value { get; set; }
        public bool ReadOnly { get; set; }
    }

    public static class StiFunctions
    {
        /// <summary>
        /// Registers nothing in this stub, so report expressions cannot call the function.
        /// Stimulsoft adds the function to the dictionary under the given category.
        /// </summary>
        public static void AddFunction(string category, string groupFunctionName, string functionName, string description, Type typeOfFunction,
            Type returnType, string returnDescription, Type[] argumentTypes, string[] argumentNames, string[] argumentDescriptions) { }
    }

    public static class StiFunctionsDate
    {
        public static object MonthIdent(object value) => value switch
        {
            DateTime date => (Stimulsoft.Data.Functions.StiMonth)date.Month,
            IEnumerable<DateTime> dates => dates.Select(d => (Stimulsoft.Data.Functions.StiMonth)d.Month).ToList(),
            _ => value
        };
    }

    public abstract class StiService
    {
        public bool ServiceEnabled { get; set; } = true;
    }

    public abstract class StiDataAdapterService : StiService { }

    public class StiDatabase : StiService
    {
        public string Name { get; set; }

        /// <summary>Called by the engine to put the database's data into the report's dictionary.</summary>
        public virtual void RegData(StiDictionary dictionary, bool loadData) { }
    }
}

namespace Stimulsoft.Data.Functions
{
    public enum StiMonth { January = 1, February, March, April, May, June, July, August, September, October, November, December }
}
