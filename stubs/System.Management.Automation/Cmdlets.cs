// Stand-in for the Windows PowerShell cmdlets that the installer sends (a Windows host, not available here):
// Get-/Set-ExecutionPolicy (kept for the process), Get-/Enable-WindowsOptionalFeature (DISM, against the list
// %windir%/OptionalFeatures.txt, one "FeatureName=State" a line; a feature it does not list is disabled, enabling adds it),
// Expand-Archive (unzips for real), Stop-/Start-IISSite (on the IIS stand-in's applicationHost.config),
// Where-Object with -like, and Out-String.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Dism.Commands;
using Microsoft.PowerShell;
using Microsoft.Web.Administration;

namespace System.Management.Automation
{
    internal static class Cmdlets
    {
        static readonly Dictionary<string, ExecutionPolicy> executionPolicies = new Dictionary<string, ExecutionPolicy>(StringComparer.OrdinalIgnoreCase);

        static string FeaturesPath => Path.Combine(Environment.GetEnvironmentVariable("windir")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Windows"), "OptionalFeatures.txt");

        internal static IEnumerable<object> Run(Command command, List<object> input, PSDataStreams streams)
        {
            // Policies are kept only in this in-process table, and with no -Scope they are read
            // and written under LocalMachine. The real Set-ExecutionPolicy persists them
            // (LocalMachine in the registry). The real Get-ExecutionPolicy without -Scope returns
            // the effective policy across all scopes.
            string scope = command.Get("Scope") ?? "LocalMachine";
            switch (command.Name.ToLowerInvariant())
            {
                case "get-executionpolicy":
                    return new object[] { executionPolicies.TryGetValue(scope, out ExecutionPolicy policy) ? policy : ExecutionPolicy.Undefined };
                case "set-executionpolicy":
                    executionPolicies[scope] = (ExecutionPolicy)Enum.Parse(typeof(ExecutionPolicy), command.Get("ExecutionPolicy"), true);
                    return new object[0];
                case "get-windowsoptionalfeature":
                    return ReadFeatures().Select(f => new BasicFeatureObject { FeatureName = f.Key, State = f.Value });
                case "enable-windowsoptionalfeature":
                    return EnableFeature(command.Get("FeatureName"), streams);
                case "expand-archive":
                    return ExpandArchive(command.Get("LiteralPath") ?? command.Get("Path"), command.Get("DestinationPath") ?? ".", command.Parameters.ContainsKey("Force"), streams);
                case "stop-iissite":
                case "start-iissite":
                    return SetSiteState(command.Get("Name"), command.Name.ToLowerInvariant() == "start-iissite");
                case "where":
                case "where-object":
                    Regex like = new Regex("^" + Regex.Escape(command.Get("like")).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);
                    return input.Where(o => like.IsMatch((o as PSObject ?? new PSObject(o)).Properties[command.Positional[0]]?.Value?.ToString() ?? ""));
                case "out-string":
                    // Every object is laid out as a list here, whereas real Out-String shows an
                    // object with up to four properties as a table.
                    return input.Count == 0 ? input : new object[] { string.Join(Environment.NewLine, input.Select(Format)) + Environment.NewLine };
                default:
                    throw new InvalidOperationException($"The term '{command.Name}' is not recognized as the name of a cmdlet, function, script file, or operable program.");
            }
        }

        static Dictionary<string, string> ReadFeatures() => !File.Exists(FeaturesPath) ? new Dictionary<string, string>() :
            File.ReadAllLines(FeaturesPath).Select(l => l.Split('=')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);

        static IEnumerable<object> EnableFeature(string featureName, PSDataStreams streams)
        {
            if (string.IsNullOrEmpty(featureName))
            {
                throw new ArgumentException("Cannot bind argument to parameter 'FeatureName' because it is an empty string.");
            }
            streams.Progress.Add(new ProgressRecord { PercentComplete = 0 });
            Dictionary<string, string> features = ReadFeatures();
            features[featureName] = "Enabled";
            Directory.CreateDirectory(Path.GetDirectoryName(FeaturesPath));
            File.WriteAllLines(FeaturesPath, features.Select(f => f.Key + "=" + f.Value));
            streams.Progress.Add(new ProgressRecord { PercentComplete = 100 });
            return new object[0];
        }

        static IEnumerable<object> ExpandArchive(string archive, string destination, bool force, PSDataStreams streams)
        {
            using (ZipArchive zip = ZipFile.OpenRead(archive))
            {
                for (int i = 0; i < zip.Entries.Count; i++)
                {
                    ZipArchiveEntry entry = zip.Entries[i];
                    string target = Path.GetFullPath(Path.Combine(destination, entry.FullName.Replace('\\', '/')));
                    Directory.CreateDirectory(entry.Name.Length == 0 ? target : Path.GetDirectoryName(target));
                    if (entry.Name.Length > 0)
                    {
                        if (File.Exists(target) && !force)
                        {
                            throw new IOException($"Failed to create file '{target}' while expanding the archive file '{archive}' contents as the file '{target}' already exists. Use the -Force parameter if you want to overwrite the existing directory '{destination}' contents when expanding the archive file.");
                        }
                        entry.ExtractToFile(target, true);
                    }
                    streams.Progress.Add(new ProgressRecord { PercentComplete = (i + 1) * 100 / zip.Entries.Count });
                }
            }
            return new object[0];
        }

        static IEnumerable<object> SetSiteState(string name, bool start)
        {
            using (ServerManager serverManager = new ServerManager())
            {
                Site site = serverManager.Sites.FirstOrDefault(s => s.Name == name) ?? throw new ArgumentException($"Web site '{name}' does not exist.");
                if (start)
                {
                    site.Start();
                }
                else
                {
                    site.Stop();
                }
                serverManager.CommitChanges();
            }
            return new object[0];
        }

        // As a list: "Name : value" for each property, or the text of a plain value.
        static string Format(object item)
        {
            PSObject o = item as PSObject ?? new PSObject(item);
            if (o.BaseObject is string || o.BaseObject.GetType().IsPrimitive || o.BaseObject is Enum)
            {
                return o.ToString();
            }
            int width = o.Properties.Select(p => p.Name.Length).DefaultIfEmpty(0).Max();
            return string.Join(Environment.NewLine, o.Properties.Select(p => p.Name.PadRight(width) + " : " + p.Value));
        }
    }
}

namespace Microsoft.PowerShell
{
    /// <summary>
    /// Only two members, so Set-ExecutionPolicy with any other name, such as RemoteSigned, fails in
    /// Enum.Parse and lands in the error stream; the real enum also has Unrestricted, RemoteSigned,
    /// AllSigned, Restricted and Default.
    /// </summary>
    public enum ExecutionPolicy
    {
        Bypass,
        Undefined
    }
}

namespace Microsoft.Dism.Commands
{
    // Get-WindowsOptionalFeature's output object: its type name and FeatureName/State are what callers read.
    public class BasicFeatureObject
    {
        public string FeatureName { get; set; }

        public string State { get; set; }
    }
}
