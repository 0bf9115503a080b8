/*
 * Keeps one lazily created SignalR hub connection to the server's mainhub endpoint, authenticated
 * by the identity cookie, and turns hub messages into UI-thread actions. Start builds and starts
 * the connection, then subscribes to cookie changes. A cookie change stops the current hub and
 * builds a new one, because the cookie is fixed when the connection is built. A dropped connection
 * is first handled by automatic reconnect. Once Closed fires, a loop retries every five seconds
 * until it succeeds or the connection has been replaced.
 */
namespace Weldemex.BI.Data.Service
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using Microsoft.AspNetCore.Http.Connections.Client;
    using Microsoft.AspNetCore.SignalR.Client;
    using Weldemex.BI.Data.Helper;
    using Weldemex.BI.Framework;
    using Weldemex.BI.UserControls;

    public class SignalRClient
    {
        private static SignalRClient instance;

        private HubConnection connection;

        private SignalRClient()
        {

        }

        public static SignalRClient Instance
        {
            get
            {
                if (instance == null)
                    instance = new SignalRClient();

                return instance;
            }
        }
        public async void Start()
        {
            await StartCore();
            // The handler is subscribed after the first start, so a cookie change during that
            // start does not trigger a rebuild.
            AuthenticateService.IdentityCookieChanged += AuthenticateService_IdentityCookieChanged;

        }

        private async void AuthenticateService_IdentityCookieChanged()
        {
            await this.connection.StopAsync();
            await this.StartCore();
        }

        private async Task StartCore()
        {
            try
            {
                this.connection = new HubConnectionBuilder()
                    .WithUrl(LocalInfo.ServerApp + "mainhub", options =>
                    {
                        options.Cookies.Add(AuthenticateService.IdentityCookie);
                    }
                    )
                    .WithAutomaticReconnect()
                    .Build();

                connection.Reconnecting += error =>
                {
                    return Task.CompletedTask;
                };

                this.connection.On<string, string>("DashboardListChanged", (user, message) =>
                {
                    // Hub callbacks arrive off the UI thread, so subscribers are invoked through
                    // the dispatcher.
                    Application.Current.Dispatcher.Invoke(() => this.DashboardListChanged?.Invoke());
                });

                this.connection.On<string>("SessionKill", (message) =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        AuthenticateService.Cancel();
                        InfoView.Show(message);
                        Application.Current.Shutdown();
                    });
                });

                var hub = this.connection;
                // The closed hub is captured so the loop can stop once StartCore has swapped in a
                // new connection. StopAsync in the cookie handler also raises Closed, and the
                // identity check ends that old loop.
                this.connection.Closed += async (error) =>
                {
                    while (true)
                    {
                        await Task.Delay(5000);
                        if (hub != this.connection)
                            return;
                        try
                        {
                            await hub.StartAsync();
                            return;
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex);
                        }
                    }
                };

                await this.connection.StartAsync();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public event Action DashboardListChanged;
    }
}
