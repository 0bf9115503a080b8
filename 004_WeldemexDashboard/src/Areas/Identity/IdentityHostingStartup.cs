/*
 * Registers an Identity hosting startup through an assembly attribute, and its Configure hook adds
 * a service-configuration callback that registers nothing.
 */
using Microsoft.AspNetCore.Hosting;
using Weldemex.Dashboard.Areas.Identity;

[assembly: HostingStartup(typeof(IdentityHostingStartup))]
namespace Weldemex.Dashboard.Areas.Identity {
    public class IdentityHostingStartup : IHostingStartup {
        public void Configure(IWebHostBuilder builder) {
            builder.ConfigureServices((context, services) => {
            });
        }
    }
}
