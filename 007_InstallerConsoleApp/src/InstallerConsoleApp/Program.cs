/*
 * Installs, upgrades or removes a web site on the local IIS server, driven by command-line
 * switches, while a Windows Forms window shows progress. Main starts that window on a background
 * task and waits until it reports itself initialized. PrepareProcess then turns the arguments into
 * an ordered list of async steps and sets the shared static log, pause, port and path settings.
 * Main runs the steps one after another. The steps use ServerManager for IIS pools and sites and a
 * PowerShell runspace for Windows features and archive extraction. Log and PowerShell stream
 * events both feed the ProgressChanged event, which the window was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Management.Automation;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Microsoft.Web.Administration;
using Newtonsoft.Json;
using System.Data.SqlClient;

namespace Weldemex.Dashboard.Setup
{
    public class Program
    {
        /// <summary>
        /// Kept as strings because they are only interpolated into IIS binding text such as
        /// "*:5000:", meaning all addresses, port 5000, no host name.
        /// </summary>
        static string httpPort = "5000";
        static string httpsPort = "5001";
        /// <summary>
        /// Replaced by -TargetPath with a full path. Used as the zip extraction target, the IIS
        /// physical path, and the folder holding appsettings.Production.json.
        /// </summary>
        static string siteTargetDir = "C:\\Weldemex.Dashboard\\";

        /// <summary>
        /// Shared by every step through Pause, which reads it when the step runs. A switch anywhere
        /// in the argument list therefore affects steps queued before it.
        /// </summary>
        static PauseLevel pauseLevel = PauseLevel.OnStartEnd;
        static LogLevel logLevel = LogLevel.Default;

        const string poolName = "WeldemexAppPool";
        const string siteName = "ELLATRO_BI_Web";

        static Display progressWindow;
        /// <summary>
        /// Raised with either a message string and null, from Log, or null and a 0–1 fraction, from
        /// ae for PowerShell progress.
        /// </summary>
        static event ProgressHandler ProgressChanged;

        [STAThread]
        static async Task Main(string[] args)
        {
            // The window runs its own message loop on a separate task. Closing the window ends the
            // whole process with exit code -10, even while installation steps are still running.
            _ = Task.Run(() =>
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                progressWindow = new Display(ref ProgressChanged);
                Application.Run(progressWindow);
                Environment.Exit(-10);
            });

            // Polls every 10 ms until the window object exists and reports Initialized. Until then
            // nothing is logged, so early messages are not lost.
            while (progressWindow?.Initialized != true)
            {
                await Task.Delay(10);
            }
            try
            {
                Log(">>> ELLATRO BI Serwer.", LogLevel.Brief);

                Log(">>> Initial arguments:", LogLevel.Verbose);
                args.ToList().ForEach(a => Log(a, LogLevel.Verbose));

                // An argument error gives an empty list here, not an exception. The loop then does
                // nothing and the finish message still prints.
                List<AsyncProcess> tasks = PrepareProcess(args);
                foreach (AsyncProcess task in tasks)
                {
                    await task();
                }

                Log(">>> Installer finished.", LogLevel.Brief);
                await Pause(PauseLevel.OnEnd);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                Log(">>> Unexpected Exception.\nReason: " + e.Message, LogLevel.Silent);
                Log(e.StackTrace, LogLevel.Debug);
                await Pause(PauseLevel.OnCritical);
            }
        }

        static List<AsyncProcess> PrepareProcess(string[] args)
        {
            List<AsyncProcess> asyncTasks = new List<AsyncProcess>();
            try
            {
                // Queued before validation, but the catch below clears it on any error. It delays
                // 3 s under the default OnStartEnd level and is skipped after -Passive, -Silent or
                // a Wizard switch.
                asyncTasks.Add(() => Pause(PauseLevel.OnStartEnd));

                if (args == null || args.Length == 0)
                {
                    throw new ArgumentException("Nie podano wymaganych parametrów.");
                }

                for (int i = 0; i < args.Length; i++)
                {
                    string itemName = args[i];

                    // Each argument must be "-" followed by an Argument name, matched
                    // case-insensitively. "-verbose" and "-Verbose" both parse.
                    if (!itemName.StartsWith("-") || !Enum.TryParse(itemName.Substring(1, itemName.Length - 1), true, out Argument a))
                    {
                        throw new ArgumentException($"Argument \"{itemName}\" is invalid. Use argument \"-h\" to view available options.");
                    }

                    switch (a)
                    {
                        case Argument.HttpPort:
                            // ++i consumes the next argument as the value. If none follows, the
                            // resulting IndexOutOfRangeException lands in the outer catch, which
                            // cancels all steps.
                            httpPort = args[++i];
                            break;
                        case Argument.HttpsPort:
                            httpsPort = args[++i];
                            break;
                        case Argument.H:
                            // -h only queues the listing. Any other steps given alongside it still
                            // run.
                            asyncTasks.Add(PrintArguments);
                            break;
                        case Argument.Passive:
                            pauseLevel = PauseLevel.OnCritical;
                            break;
                        case Argument.StepByStep:
                            pauseLevel = PauseLevel.OnEveryStep;
                            break;
                        case Argument.EnableIIS:
                            // The lambda is needed because EnableIIS has an optional parameter and
                            // does not match the parameterless AsyncProcess delegate directly.
                            asyncTasks.Add(() => EnableIIS());
                            break;
                        case Argument.CopySite:
                            asyncTasks.Add(CopySite);
                            break;
                        case Argument.AddSite:
                            asyncTasks.Add(AddSite);
                            break;
                        case Argument.TargetPath:
                            string targetDirRaw = null;
                            try
                            {
                                targetDirRaw = args[++i];
                                // GetFullPath resolves relative input against the current
                                // directory. For example, "Site" run from C:\Tools becomes
                                // C:\Tools\Site.
                                siteTargetDir = Path.GetFullPath(targetDirRaw);
                                Log("Selected target path: " + siteTargetDir, LogLevel.Verbose);
                            }
                            catch
                            {
                                throw new ArgumentException($"The argument \"{targetDirRaw}\" after -TargetPath must be valid folder path, like: \"c:\\Site\\\"");
                            }
                            break;
                        case Argument.Default:
                            asyncTasks.Add(DefaultInstallationProcess);
                            break;
                        case Argument.CheckIIS:
                            asyncTasks.Add(CheckIIS);
                            break;
                        case Argument.RemoveSite:
                            asyncTasks.Add(RemoveSite);
                            break;
                        case Argument.Silent:
                            logLevel = LogLevel.Silent;
                            pauseLevel = PauseLevel.OnCritical;
                            break;
                        case Argument.Brief:
                            logLevel = LogLevel.Brief;
                            break;
                        case Argument.Verbose:
                            logLevel = LogLevel.Verbose;
                            break;
                        case Argument.RepairIIS:
                            asyncTasks.Add(() => EnableIIS(false));
                            break;
                        case Argument.WizardSetup:
                            pauseLevel = PauseLevel.OnCritical;
                            asyncTasks.Add(DefaultInstallationProcess);
                            break;
                        // Upgrade stops the site, re-extracts the files and restarts it.
                        // RemoveAppPool then removes the pool only if no site still uses it.
                        case Argument.WizzardUpgrade:
                            pauseLevel = PauseLevel.OnCritical;
                            asyncTasks.Add(Upgrade);
                            asyncTasks.Add(RemoveAppPool);
                            break;
                        case Argument.Debug:
                            pauseLevel = PauseLevel.Debug;
                            logLevel = LogLevel.Debug;
                            break;
                        case Argument.SetConStr:
                            try
                            {
                                // Everything after -SetConStr is joined with spaces into one
                                // connection string. For example, "-SetConStr Server=a;
                                // Database=b" yields "Server=a; Database=b".
                                string connectionStr = string.Join(" ", args.Skip(i + 1));
                                // Built only to validate. SqlConnectionStringBuilder throws on
                                // malformed text, which becomes the ArgumentException below.
                                SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder(connectionStr);
                                asyncTasks.Add(async () => await SetConStr(connectionStr));
                                // Returns at once because all remaining arguments were consumed as
                                // the connection string. Any switch meant to follow must come
                                // before -SetConStr.
                                return asyncTasks;
                            }
                            catch (Exception)
                            {
                                throw new ArgumentException("The arguments after -SetConStr must form a valid connection string.");
                            }
                        case Argument.WizardUninstall:
                            pauseLevel = PauseLevel.OnCritical;
                            asyncTasks.Add(RemoveSite);
                            asyncTasks.Add(RemoveAppPool);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Resets to a state where the error stays visible: no steps, normal logging, and a
                // pause at the end.
                asyncTasks.Clear();
                pauseLevel = PauseLevel.OnEnd;
                logLevel = LogLevel.Default;

                Log(e.Message, LogLevel.Default);
                Log($"Provided arguments({args.Length}):", LogLevel.Default);
                args.ToList().ForEach(a => Log(a, LogLevel.Default));
            }
            return asyncTasks;
        }

        private async static Task Upgrade()
        {
            // Uses the same site name as the siteName constant. The file copy happens while the
            // site is stopped.
            ExecutePS("Stop-IISSite -Name \"ELLATRO_BI_Web\"", false, true);
            await CopySite();
            ExecutePS("Start-IISSite -Name \"ELLATRO_BI_Web\"", false, true);
        }

        /// <summary>
        /// The pool is created before AddSite because AddSite assigns poolName as the site's
        /// application pool.
        /// </summary>
        private static async Task DefaultInstallationProcess()
        {
            await EnableIIS();
            await CopySite();
            await CreateAppPool();
            await AddSite();
        }

        private static Task PrintArguments()
        {
            Log("\nHere is a list of available arguments:\n", LogLevel.Default);
            foreach (Argument a in Enum.GetValues(typeof(Argument)))
            {
                // Reads the Description attribute of each enum member by reflection. Members
                // without one print an empty description.
                object[] attributes = a.GetType().GetMember(a.ToString())[0].GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
                string description = attributes.Length > 0 ? ((System.ComponentModel.DescriptionAttribute)attributes[0]).Description : null;
                // The ",-15" alignment left-pads the name to 15 characters so the descriptions
                // line up.
                Log($"-{a,-15} - {description}", LogLevel.Default);
            }
            Log(null, LogLevel.Default);
            return Task.CompletedTask;
        }

        static async Task CopySite()
        {
            Log(">>> Copying site...", LogLevel.Brief);
            // Searches the program's folder and all its subfolders and takes the first match.
            string publishPath = GetPath("Publish.zip");
            // Extract zip archive with PowerShell
            ExecutePS($"Expand-Archive -LiteralPath '{publishPath.Replace("'", "''")}' -DestinationPath '{siteTargetDir.Replace("'", "''")}' -Force", false, true);
            await Pause(PauseLevel.OnEveryStep);
        }

        static async Task CheckIIS()
        {
            Log(">>> Reviewing configuration...", LogLevel.Brief);
            // With resultToConsole set, output goes through Out-String and is logged at Verbose.
            // It is visible only with -Verbose or -Debug.
            ExecutePS("Get-WindowsOptionalFeature -Online | where FeatureName -like 'IIS-*'", true, true);
            await Pause(PauseLevel.OnEveryStep);
        }

        static async Task EnableIIS(bool onlyDisabledFeatures = true)
        {
            Log(">>> Enabling IIS...", LogLevel.Brief);
            List<string> requiredFeatures = new List<string> {
                "IIS-WebServerRole",
                "IIS-WebServer",
                "IIS-CommonHttpFeatures",
                "IIS-HttpErrors",
                "IIS-HealthAndDiagnostics",
                "IIS-HttpLogging",
                "IIS-Security",
                "IIS-RequestFiltering",
                "IIS-Performance",
                "IIS-WebServerManagementTools",
                "IIS-ManagementConsole",
                "IIS-StaticContent",
                "IIS-DefaultDocument",
                "IIS-HttpCompressionStatic"
            };
            int requiredFeaturesCount = requiredFeatures.Count;
            Log($"Required Windows Optional Features:", LogLevel.Verbose);
            Log(requiredFeatures.Aggregate((a, b) => a + "\n" + b), LogLevel.Verbose);

            if (onlyDisabledFeatures)
            {
                // Only needed when skipping enabled features. RepairIIS passes false, so all
                // fourteen features are enabled again.
                var optionalFeatures = ExecutePS("Get-WindowsOptionalFeature -Online | where FeatureName -like 'IIS-*'", false, true);
                foreach (var f in optionalFeatures)
                {
                    // The type-name check keeps only feature objects. Formatted or other output
                    // objects lack the State and FeatureName properties.
                    if (f.ToString() == "Microsoft.Dism.Commands.BasicFeatureObject" && f.Properties["State"].Value.ToString() == "Enabled")
                    {
                        // For example, if 10 of the 14 features are already enabled, 4 remain and
                        // the message below reads "4 out of 14".
                        requiredFeatures.Remove(f.Properties["FeatureName"].Value.ToString());
                    }
                }
            }

            if (requiredFeatures.Count <= 0)
            {
                Log(">>> All required features are enabled.", LogLevel.Brief);
                return;
            }
            Log($">>> {requiredFeatures.Count} out of {requiredFeaturesCount} required features needs to be enabled (this can take few minutes)...", LogLevel.Default);

            // One Enable-WindowsOptionalFeature command per remaining feature, all run in a single
            // PowerShell session with their output logged.
            ExecutePS(requiredFeatures.Select(featureName => "Enable-WindowsOptionalFeature -Online -FeatureName " + featureName).ToArray(), true);
            await Pause(PauseLevel.OnEveryStep);
        }

        static async Task CreateAppPool()
        {
            Log(">>> Creating App Pool on IIS...", LogLevel.Brief);
            using (ServerManager serverManager = new ServerManager())
            {
                // Creating the pool only when absent lets the default process rerun without a
                // duplicate-name failure. A new pool runs as LocalSystem.
                if (serverManager.ApplicationPools.All(p => p.Name != poolName))
                {
                    serverManager.ApplicationPools.Add(poolName).ProcessModel.IdentityType = ProcessModelIdentityType.LocalSystem;
                    serverManager.CommitChanges();
                }
                else
                {
                    Log(">>> Application Pool with name WeldemexAppPool already exists.", LogLevel.Default);
                }
            }
            await Pause(PauseLevel.OnEveryStep);
        }
        static async Task RemoveAppPool()
        {
            Log(">>> Removing App Pool from IIS...", LogLevel.Brief);
            using (ServerManager serverManager = new ServerManager())
            {
                // Skips removal while any site's application defaults still name this pool. In
                // WizardUninstall, RemoveSite runs first, so the pool is normally free by then.
                if (serverManager.Sites.All(s => s.ApplicationDefaults.ApplicationPoolName != poolName))
                {
                    ApplicationPool pool = serverManager.ApplicationPools.FirstOrDefault(p => p.Name == poolName);
                    serverManager.ApplicationPools.Remove(pool);
                    serverManager.CommitChanges();
                }
            }
            await Pause(PauseLevel.OnEveryStep);
        }
        static async Task AddSite()
        {
            Log(">>> Adding site to IIS...", LogLevel.Brief);
            using (ServerManager serverManager = new ServerManager())
            {
                // The site gets an HTTP binding on httpPort and, below, an HTTPS binding on
                // httpsPort, both for all addresses, served from siteTargetDir.
                Site site = serverManager.Sites.Add(siteName, "http", $"*:{httpPort}:", siteTargetDir);
                site.Bindings.Add($"*:{httpsPort}:", "https");
                site.ApplicationDefaults.ApplicationPoolName = poolName;
                // Nothing reaches the IIS configuration until CommitChanges, including the pool
                // assignment.
                serverManager.CommitChanges();
            }
            await Pause(PauseLevel.OnEveryStep);
        }

        static async Task RemoveSite()
        {
            Log(">>> Removing site from IIS...", LogLevel.Brief);
            using (ServerManager serverManager = new ServerManager())
            {
                // Looked up by name, so a missing site is only logged and the step does not fail.
                var site = serverManager.Sites.FirstOrDefault(s => s.Name == siteName);
                if (site != null)
                {
                    serverManager.Sites.Remove(site);
                    serverManager.CommitChanges();
                }
                else
                {
                    Log(">>> Site with name \"ELLATRO_BI_Web\" was not found on local IIS.", LogLevel.Brief);
                }
            }
            await Pause(PauseLevel.OnEveryStep);
        }

        static async Task SetConStr(string connectionString)
        {
            Log(">>> Changing Connection String...", LogLevel.Default);
            // The file is read from siteTargetDir, so -TargetPath must come before -SetConStr when
            // the site is not in the default folder.
            string appSettingsPath = Path.Combine(siteTargetDir, "appsettings.Production.json");
            string json = File.ReadAllText(appSettingsPath);

            dynamic appsettings = JsonConvert.DeserializeObject(json);
            // A second builder is used only for the log line, with the password masked. The file
            // receives the unmasked string.
            SqlConnectionStringBuilder logBuilder = new SqlConnectionStringBuilder(connectionString);
            if (!string.IsNullOrEmpty(logBuilder.Password))
            {
                logBuilder.Password = "*****";
            }
            Log("New Connection String: " + logBuilder.ConnectionString, LogLevel.Verbose);

            // Overwrites ConnectionStrings.DefaultConnection in the parsed JSON. Re-serializing
            // rewrites the whole file with indented formatting.
            appsettings.ConnectionStrings.DefaultConnection = connectionString;
            json = JsonConvert.SerializeObject(appsettings, Newtonsoft.Json.Formatting.Indented);
            File.WriteAllText(appSettingsPath, json);
            await Pause(PauseLevel.OnEveryStep);
        }

        /// <summary>
        /// Signature shared by every queued step, so plain methods and lambdas can sit in one list.
        /// </summary>
        delegate Task AsyncProcess();

        static async Task Pause(PauseLevel level = PauseLevel.OnEveryStep)
        {
            // PauseLevel values grow with how often pausing is wanted, so a call pauses only when
            // its level is at or below the chosen one. For example, under OnCritical (1),
            // Pause(OnEnd=2) returns at once and Pause(OnCritical) waits. Under OnEveryStep (4),
            // every call up to OnEveryStep waits.
            if (level > pauseLevel)
            {
                return;
            }
            // A fixed 3-second delay, giving time to read the output, rather than waiting for a
            // key press.
            await Task.Delay(3000);
        }

        static void Log(object msg = null, LogLevel level = LogLevel.Default)
        {
            // Lower LogLevel means more important. For example, with logLevel Brief (1), Silent
            // and Brief messages print but Default (2) ones do not. Silent messages always print.
            if (logLevel >= level)
            {
                // Null becomes an empty line, which PrintArguments uses as a separator.
                string message = msg?.ToString() ?? "";
                Console.WriteLine(message);
                ProgressChanged?.Invoke(message, null);
            }
        }

        private static string GetPath(string fileName)
        {
            Log("Searching for file \"" + fileName + "\"...", LogLevel.Verbose);
            DirectoryInfo directory = new DirectoryInfo(AppContext.BaseDirectory);
            FileInfo[] files = directory.GetFiles(fileName, SearchOption.AllDirectories);
            // First throws InvalidOperationException when nothing matches. The exception ends the
            // run through Main's catch.
            string filePath = files.First().FullName;
            Log("Found file \"" + filePath + "\"", LogLevel.Verbose);
            return filePath;
        }

        private static Collection<PSObject> ExecutePS(string script, bool resulToConsole = false, bool splitLines = true)
        {
            if (splitLines)
            {
                // Splitting on both CR and LF and dropping empty entries turns a CRLF-separated
                // script into one command per line, with no blank commands.
                return ExecutePS(script.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).ToArray(), resulToConsole);
            }
            else
            {
                return ExecutePS(new string[] { script }, resulToConsole);
            }
        }

        private static Collection<PSObject> ExecutePS(string[] scripts, bool resultToConsole = false)
        {
            Log(">>> Executing PowerShell script...", LogLevel.Verbose);

            // One instance runs every command in this call, so the execution policy changes and
            // all scripts share a session.
            PowerShell _powerShell = PowerShell.Create();

            Collection<PSObject> Execute(Action<PowerShell> action)
            {
                action(_powerShell);
                Collection<PSObject> ret = _powerShell.Invoke();
                // Clearing the commands after each Invoke keeps them from piling up, so the next
                // Execute starts with an empty pipeline.
                _powerShell.Commands.Clear();
                return ret;
            }

            try
            {
                if (_powerShell is null)
                {
                    throw new Exception("PowerShell.Create() returned null. Possibly referenced wrong PowerShell package.");
                }

                // Each non-output stream reports new records to ae, tagged with a prefix. Errors
                // and warnings are therefore logged as they happen, not when Invoke returns.
                _powerShell.Streams.Error.DataAdded += (object s, DataAddedEventArgs e) => { ae("ERROR", s, e); };
                _powerShell.Streams.Debug.DataAdded += (object s, DataAddedEventArgs e) => { ae("DEBUG", s, e); };
                _powerShell.Streams.Information.DataAdded += (object s, DataAddedEventArgs e) => { ae("INFORMATION", s, e); };
                _powerShell.Streams.Progress.DataAdded += (object s, DataAddedEventArgs e) => { ae("PROGRESS", s, e); };
                _powerShell.Streams.Verbose.DataAdded += (object s, DataAddedEventArgs e) => { ae("VERBOSE", s, e); };
                _powerShell.Streams.Warning.DataAdded += (object s, DataAddedEventArgs e) => { ae("WARNING", s, e); };

                // The process-scope policy is saved so it can be restored after the scripts run
                // with Bypass.
                string processExecutionPolicyBefore = Execute(ps =>
                {
                    ps.AddCommand("Get-ExecutionPolicy")
                        .AddParameter("Scope", "Process");
                }).First().ToString();


                Execute(ps =>
                {
                    ps.AddCommand("Set-ExecutionPolicy")
                        .AddParameter("Scope", "Process")
                        .AddParameter("ExecutionPolicy", "Bypass");
                });

                Collection<PSObject> results = new Collection<PSObject>();
                foreach (string script in scripts)
                {
                    Log(script, LogLevel.Verbose);
                    Execute(ps =>
                    {
                        // Piping through Out-String turns the objects into text for logging.
                        // Without it, callers such as EnableIIS get the raw objects and can read
                        // their properties.
                        ps.AddScript(script + (resultToConsole ? " | Out-String" : ""));
                    }).ToList().ForEach(r =>
                    {
                        results.Add(r);
                        if (resultToConsole)
                        {
                            Log(r, LogLevel.Verbose);
                        }
                    });
                };

                // Restores the saved policy. This is reached only when every script completed
                // without throwing. The finally block still disposes the instance in every case.
                Execute(ps =>
                {
                    ps.AddCommand("Set-ExecutionPolicy")
                        .AddParameter("Scope", "Process")
                        .AddParameter("ExecutionPolicy", processExecutionPolicyBefore);
                });
                return results;
            }
            finally
            {
                if (_powerShell != null)
                {
                    _powerShell.Dispose();
                }
            }
        }

        private static void Copy(string sourceDirectory, string targetDirectory)
        {
            DirectoryInfo source = new DirectoryInfo(sourceDirectory);
            DirectoryInfo target = new DirectoryInfo(targetDirectory);
            Copy(source, target);
        }

        /// <summary>
        /// Recursive copy that overwrites existing files. Each subfolder is created under the
        /// target before its contents are copied into it.
        /// </summary>
        private static void Copy(DirectoryInfo source, DirectoryInfo target)
        {
            Directory.CreateDirectory(target.FullName);
            foreach (FileInfo file in source.GetFiles())
            {
                Log("Copying " + target.FullName + "\\" + file.Name, LogLevel.Verbose);
                file.CopyTo(Path.Combine(target.FullName, file.Name), true);
            }
            foreach (DirectoryInfo sourceSubDir in source.GetDirectories())
            {
                DirectoryInfo targetSubDir = target.CreateSubdirectory(sourceSubDir.Name);
                Copy(sourceSubDir, targetSubDir);
            }
        }

        internal static void ae(string prefix, object s, DataAddedEventArgs e)
        {
            // Dispatches on the collection that raised the event. e.Index is the position of the
            // record just added.
            if (s is IList<ErrorRecord> errorList)
            {
                // Errors are logged at Silent level, so they print even under -Silent, along with
                // the underlying exception.
                Log($"{prefix}: {errorList[e.Index]}", LogLevel.Silent);
                Log($"{prefix}: {errorList[e.Index].Exception}", LogLevel.Silent);
            }
            else if (s is IList<ProgressRecord> progressList)
            {
                int p = progressList[e.Index].PercentComplete;
                // PercentComplete is scaled to a fraction. For example, 45 becomes 0.45 and is
                // passed as the second event argument with no message.
                ProgressChanged(null, p / 100f);
            }
            else
            {
                // Debug, information, verbose and warning records are shown by their ToString text
                // at Default level.
                string info = ((System.Collections.IList)s)[e.Index].ToString();
                Log(prefix + ": " + info, LogLevel.Default);
            }
        }


        /// <summary>
        /// The declared order is significant because Pause compares the values numerically. Later
        /// members pause more often.
        /// </summary>
        enum PauseLevel
        {
            NoPause,
            OnCritical,
            OnEnd,
            OnStartEnd,
            OnEveryStep,
            Debug
        }

        /// <summary>
        /// Ordered from most to least important. Log prints a message when its level is at or below
        /// the chosen one.
        /// </summary>
        enum LogLevel
        {
            Silent,
            Brief,
            Default,
            Verbose,
            Debug
        }

        /// <summary>
        /// Member names are the accepted switches, parsed without regard to case. Descriptions are
        /// what -h prints.
        /// </summary>
        enum Argument
        {
            [System.ComponentModel.Description("Get list of available arguments.")]
            H,
            [System.ComponentModel.Description("Run installer in passive mode, without any prompts.")]
            Passive,
            [System.ComponentModel.Description("Run installer in step by step mode, with breaks every major installation process step.")]
            StepByStep,
            [System.ComponentModel.Description("Run default installation process: EnableIIS -> InstallRedists -> CopySite -> AddSite")]
            Default,
            [System.ComponentModel.Description("Check state of IIS related windows optional features.")]
            CheckIIS,
            [System.ComponentModel.Description("Execute step to enable IIS on this machine.")]
            EnableIIS,
            [System.ComponentModel.Description("Execute step to enable IIS disregarding current state.")]
            RepairIIS,
            [System.ComponentModel.Description("Copy app folder to default location.")]
            CopySite,
            [System.ComponentModel.Description("Add app from default or specified target location to IIS.")]
            AddSite,
            [System.ComponentModel.Description("Remove site from IIS, if exists.")]
            RemoveSite,
            [System.ComponentModel.Description("Target path for application installation. Example: \"-TargetPath c:\\Site\\\"")]
            TargetPath,
            [System.ComponentModel.Description("Run program in silent and passice mode.")]
            Silent,
            [System.ComponentModel.Description("Output only most important information.")]
            Brief,
            [System.ComponentModel.Description("Output detailed information.")]
            Verbose,
            [System.ComponentModel.Description("Run installer process predefined for Setup Wizard.")]
            WizardSetup,
            [System.ComponentModel.Description("Run default unistallation process for Setup Wizard.")]
            WizardUninstall,
            WizzardUpgrade,
            [System.ComponentModel.Description("Run installer on debug level.")]
            Debug,
            /// <summary>
            /// Despite the count given in the description, PrepareProcess joins every argument
            /// after -SetConStr into one connection string.
            /// </summary>
            [System.ComponentModel.Description("Modifies file appsettings.json in instalation folder. The next 4 arguments will be used to change the connection string. Example: \"-SetConStr <server>\\<instance> <database> <login> <password>\"")]
            SetConStr,
            HttpPort,
            HttpsPort
        }
    }
}
