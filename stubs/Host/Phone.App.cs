// Stand-in for the product's Android start (MainActivity): the app's services, Config.RestRpcUrl, the App, and the
// video player's renderer.
using System.Collections.Generic;
using Rg.Forms.Interfaces.Contracts.Services.Device;
using Rg.Forms.Utils.App;
using Rg.Forms.Utils.Location;
using Valtevel;
using Valtevel.Abstractions.Contracts;
using Valtevel.Views.Controls.Players.StreamVideoPlayer;
using Xamarin.Forms;

namespace Host
{
    public sealed partial class Phone
    {
        static partial void RegisterServices()
        {
            DependencyService.Register<IDeviceInfo, HostDeviceInfo>();
            DependencyService.Register<IEmailService, OutboxEmailService>();
            DependencyService.Register<IDeviceOrientationService, HostDeviceOrientationService>();
            DependencyService.Register<IStatusBarVisibilityHelper, StatusBarVisibilityHelper>();
            DependencyService.Register<IAppUtil, HostAppUtil>();
            DependencyService.Register<ILocationUtil, HostLocationUtil>();
        }

        partial void Launch() => Config.RestRpcUrl = Options.Server;

        partial void CreateProductApp(ref Application app) => app = new App();

        /// <summary>The video player's renderer: a source that is playing has loaded.</summary>
        partial void PlayersLoaded()
        {
            foreach (var node in Host.Screen.Walk())
                if (node.Element is StreamVideoPlayer player && player.IsLoading && player.IsPlaying && !string.IsNullOrEmpty(player.Source))
                    player.SetLoading(false);
        }
    }

    internal static partial class Screen
    {
        static partial void AppView(List<Node> nodes, Node node, ref bool handled)
        {
            switch (node.Element)
            {
                case StreamVideoPlayer player:
                    node.Text = "video";
                    node.Line = "video: " + (string.IsNullOrEmpty(player.Source) ? "(no source)" : player.Source)
                        + (player.IsPlaying ? " (playing" : " (paused") + (player.IsLoading ? ", loading)" : ")");
                    nodes.Add(node);
                    handled = true;
                    break;
            }
        }
    }
}
