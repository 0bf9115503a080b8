/*
 * Background watchdog. When ProcessId is non-zero, it checks once a minute whether a process with
 * that id still exists. If the process is gone, it stops the whole application through
 * IHostApplicationLifetime. When ProcessId is zero, the loop never runs.
 */
namespace Weldemex.Dashboard.Services
{

    public class DemoAppStatus : Basic.BackgroundService
    {
        private readonly IServiceProvider services;
        private readonly ILogger<DemoAppStatus> logger;
        private CancellationToken stoppingToken;
        /// <summary>
        /// 60000 ms, so one check per minute.
        /// </summary>
        private const int delay = 1000 * 60 * 1;


        public static int ProcessId { get; set; }
        public DemoAppStatus(IServiceProvider services, ILogger<DemoAppStatus> logger)
        {
            this.services = services;
            this.logger = logger;

        }
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            this.stoppingToken = stoppingToken;
            logger.LogDebug(@"DemoAppStatus is starting.");

            stoppingToken.Register(() =>
            logger.LogDebug($"DemoAppStatus background task is stopping."));
            if (ProcessId != 0) await Loop();
            logger.LogDebug($"DemoAppStatus background task is stopping.");

        }
        private async Task Loop()
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                try
                {
                    // Resolves the lifetime service from a new scope, because the service only
                    // holds the root provider.
                    var process = System.Diagnostics.Process.GetProcesses().FirstOrDefault(p => p.Id == ProcessId);
                    if (process == null)
                    {
                        using var scope = services.CreateScope();
                        var lifetime = scope.ServiceProvider.GetRequiredService<IHostApplicationLifetime>();
                        lifetime.StopApplication();
                    }
                }
                catch (Exception exc)
                {

                    // Errors are logged and the loop continues.
                    logger.LogError(exc, $"Wystąpił błąd podczas odświeżania aktywnych sesji na serwerze licencji.");
                }
                // The delay is not given the token, so a stop request is seen at the next loop
                // check, up to a minute later.
                await Task.Delay(delay);

            }
        }
    }
}
