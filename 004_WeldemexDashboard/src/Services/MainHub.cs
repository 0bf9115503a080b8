/*
 * Hub for dashboard-list broadcasts to all clients and session-kill messages to one user's
 * connections.
 */
using Microsoft.AspNetCore.SignalR;

namespace Weldemex.Dashboard.Services
{
    public class MainHub : Hub<IMainHubClient>
    {
        public Task SendMessage(string user, string message)
            => Clients.All.DashboardListChanged(user, message);

        public Task SessionKill(string userId, string message)
           => Clients.User(userId).SessionKill(message);
    }
}
