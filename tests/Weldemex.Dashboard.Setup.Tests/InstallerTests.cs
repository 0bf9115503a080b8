/*
 * Tests the installer as a separate process, the way a user would run it. The constructor copies
 * the built installer folder into a fresh temporary root and beside it packs a Publish.zip with
 * the dashboard's production settings and an empty index page. Run starts the installer through
 * xvfb-run and mono with windir pointed at the root's "windows" folder, and each test then
 * inspects what the process left in that folder and in the site folder. The build output paths
 * come from assembly metadata, and since xUnit makes a new instance per test, each test gets its
 * own root, which Dispose deletes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;

namespace Weldemex.Dashboard.Setup.Tests
{
    // Runs the built installer under Mono and Xvfb as a user would, each test in its own folders: the program's
    // (with Publish.zip beside it), the site's and %windir%, where the IIS and DISM stand-ins keep their files.
    public class InstallerTests : IDisposable
    {
        /// <summary>
        /// A new, uniquely named folder under the system temp path for this instance.
        /// </summary>
        readonly string root = Directory.CreateTempSubdirectory("weldemex-setup-").FullName;

        string App => Path.Combine(root, "app");

        string Site => Path.Combine(root, "site");

        string Windows => Path.Combine(root, "windows");

        /// <summary>
        /// The file is loaded again on every access, so it shows the state after the last Run.
        /// </summary>
        XElement Iis => XDocument.Load(Path.Combine(Windows, "System32", "inetsrv", "config", "applicationHost.config")).Root.Element("system.applicationHost");

        public InstallerTests()
        {
            string built = Built("InstallerDir");
            Directory.CreateDirectory(App);
            foreach (string file in Directory.GetFiles(built))
            {
                File.Copy(file, Path.Combine(App, Path.GetFileName(file)));
            }
            using ZipArchive zip = ZipFile.Open(Path.Combine(App, "Publish.zip"), ZipArchiveMode.Create);
            // Only the settings file and an empty wwwroot/index.html are packed; the Default test
            // checks that index.html is unpacked.
            zip.CreateEntryFromFile(Path.Combine(Built("DashboardDir"), "appsettings.Production.json"), "appsettings.Production.json");
            // Opening and disposing the entry at once leaves an empty file.
            zip.CreateEntry("wwwroot/index.html").Open().Dispose();
        }

        public void Dispose() => Directory.Delete(root, true);

        /// <summary>
        /// Throws unless the assembly carries exactly one metadata entry with this key.
        /// </summary>
        static string Built(string key) => typeof(InstallerTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == key).Value;

        string Run(params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("xvfb-run") { RedirectStandardOutput = true, RedirectStandardError = true };
            // -a lets xvfb-run pick a free display; ArgumentList keeps each argument whole, so
            // none need quoting.
            foreach (string arg in new[] { "-a", "mono", Path.Combine(App, "Weldemex.Dashboard.Setup.exe") }.Concat(args))
            {
                start.ArgumentList.Add(arg);
            }
            // The installer resolves its Windows folder from this variable, so its files land
            // under the test root.
            start.Environment["windir"] = Windows;
            using Process process = Process.Start(start);
            // Both streams are read asynchronously before waiting, so a full pipe can't stall the
            // process.
            Task<string> output = process.StandardOutput.ReadToEndAsync();
            Task<string> errors = process.StandardError.ReadToEndAsync();
            // After 60 seconds the process and its children are killed.
            if (!process.WaitForExit(60_000))
            {
                process.Kill(true);
            }
            // Fails on a non-zero exit or a timeout, and shows both outputs in the message.
            Assert.True(process.HasExited && process.ExitCode == 0, $"exit: {(process.HasExited ? process.ExitCode : "timeout")}\n{output.Result}\n{errors.Result}");
            return output.Result;
        }

        [Fact]
        public void H_lists_the_switches_with_their_descriptions()
        {
            string output = Run("-Passive", "-H");

            Assert.Contains("-WizardUninstall - Run default unistallation process for Setup Wizard.", output);
            Assert.Contains("-Debug           - Run installer on debug level.", output);
        }

        [Fact]
        public void Default_enables_iis_unpacks_the_site_and_adds_the_pool_and_the_site()
        {
            Run("-Passive", "-TargetPath", Site, "-HttpPort", "8080", "-Default");

            string[] features = File.ReadAllLines(Path.Combine(Windows, "OptionalFeatures.txt"));
            Assert.Equal(14, features.Count(f => f.StartsWith("IIS-") && f.EndsWith("=Enabled")));
            Assert.True(File.Exists(Path.Combine(Site, "wwwroot", "index.html")));
            XElement pool = Iis.Element("applicationPools").Elements("add").Single();
            Assert.Equal(("WeldemexAppPool", "LocalSystem"), ((string)pool.Attribute("name"), (string)pool.Element("processModel").Attribute("identityType")));
            XElement site = Iis.Element("sites").Elements("site").Single();
            Assert.Equal("ELLATRO_BI_Web", (string)site.Attribute("name"));
            Assert.Equal(Site, (string)site.Descendants("virtualDirectory").Single().Attribute("physicalPath"));
            Assert.Equal("WeldemexAppPool", (string)site.Element("applicationDefaults").Attribute("applicationPool"));
            // The HTTP binding uses the port given on the command line; the HTTPS binding is
            // expected on 5001.
            Assert.Equal(new[] { "http *:8080:", "https *:5001:" }, site.Descendants("binding").Select(b => b.Attribute("protocol").Value + " " + b.Attribute("bindingInformation").Value));
        }

        [Fact]
        public void SetConStr_writes_the_rest_of_the_line_into_appsettings_Production()
        {
            // Copies the site first, so appsettings.Production.json exists before it is edited.
            Run("-Passive", "-TargetPath", Site, "-CopySite");
            // The connection string is split at its space across two arguments; the installer is
            // expected to join the rest of the line with a space.
            Run("-Passive", "-TargetPath", Site, "-SetConStr", "Server=db\\sql;Database=Bi;User", "Id=bi;Password=x");

            using JsonDocument settings = JsonDocument.Parse(File.ReadAllText(Path.Combine(Site, "appsettings.Production.json")));
            Assert.Equal("Server=db\\sql;Database=Bi;User Id=bi;Password=x", settings.RootElement.GetProperty("ConnectionStrings").GetProperty("DefaultConnection").GetString());

            // Run still requires exit code 0, so the invalid string is reported in the output, not
            // by the exit code.
            Assert.Contains("The arguments after -SetConStr must form a valid connection string.", Run("-Passive", "-TargetPath", Site, "-SetConStr", "Server=db;Bogus=1"));
        }

        [Fact]
        public void WizardUninstall_removes_the_site_and_then_the_pool_of_a_WizardSetup()
        {
            // Run without -Passive, as the wizard would be.
            Run("-TargetPath", Site, "-WizardSetup");
            Assert.Single(Iis.Element("sites").Elements("site"));

            Run("-WizardUninstall");

            Assert.Empty(Iis.Element("sites").Elements());
            Assert.Empty(Iis.Element("applicationPools").Elements());
        }

        [Fact]
        public void An_unknown_switch_is_reported()
        {
            string output = Run("-Passive", "-Bogus");

            Assert.Contains("Argument \"-Bogus\" is invalid. Use argument \"-h\" to view available options.", output);
            // The unknown switch stops the run before any IIS step starts.
            Assert.DoesNotContain(">>> Enabling IIS", output);
        }
    }
}
