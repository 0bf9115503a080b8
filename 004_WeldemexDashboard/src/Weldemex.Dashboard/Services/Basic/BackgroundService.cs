namespace Weldemex.Dashboard.Services.Basic
{
    using Microsoft.Extensions.Hosting;

    /// <summary>
    /// Base for hosted services whose work runs in ExecuteAsync until the stopping token is
    /// cancelled. A result that has already completed, including a fault, is returned from
    /// StartAsync.
    /// </summary>
    public abstract class BackgroundService : IHostedService, IDisposable
    {
        private Task _executingTask;
        private readonly CancellationTokenSource _stoppingCts = new CancellationTokenSource();

        protected abstract Task ExecuteAsync(CancellationToken stoppingToken);

        public virtual Task StartAsync(CancellationToken cancellationToken)
        {
            // Store the task we're executing
            _executingTask = this.ExecuteAsync(_stoppingCts.Token);

            // If the task is completed then return it,
            // this will bubble cancellation and failure to the caller
            if (_executingTask.IsCompleted)
            {
                return _executingTask;
            }

            // Otherwise it's running
            return Task.CompletedTask;
        }

        public virtual async Task StopAsync(CancellationToken cancellationToken)
        {
            // Stop called without start
            if (_executingTask == null)
            {
                return;
            }

            try
            {
                // Signal cancellation to the executing method
                _stoppingCts.Cancel();
            }
            finally
            {
                // Waits for the running task to end, but gives up once the host's stop token is
                // cancelled. The infinite delay can only end through that token.
                await Task.WhenAny(_executingTask, Task.Delay(Timeout.Infinite, cancellationToken));
            }
        }

        public virtual void Dispose()
        {
            GC.SuppressFinalize(this);
            _stoppingCts.Cancel();
        }
    }
}
